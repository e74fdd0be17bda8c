/*
 * Keeps one global stack of escapeable objects. Escape pops the top object and pushes back
 * whatever its Escape returns, so an object can replace itself with a follow-up. After Escape,
 * Clear or SetEmptyAction, an empty stack receives the registered empty action, so it only stays
 * empty while none is set.
 */
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code {
    public static class EscapeEventHandler {
        private static Stack<IEscapeableObject> _escapeList = new Stack<IEscapeableObject>();
        private static IEscapeableObject        _emptyAction;
        
        public static void Push(IEscapeableObject inObject) {
            _escapeList.Push(inObject);
        }

        public static void Escape() {
            if (_escapeList.Count == 0) {
                return;
            }
            var tmpEscapeResult = _escapeList.Pop().Escape();

            if (tmpEscapeResult != null) {
                Push(tmpEscapeResult);
            }

            _checkEmptyAction();
        }

        public static void Clear() {
            _escapeList.Clear();
            _checkEmptyAction();
        }

        /// <summary>
        /// Passing null stops the refilling but leaves an already pushed empty action on the stack.
        /// </summary>
        public static void SetEmptyAction(IEscapeableObject inObject = null) {
            _emptyAction = inObject;
            _checkEmptyAction();
        }

        public static bool IsEmpty() {
            return _escapeList.Count == 0;
        }

        private static void _checkEmptyAction() {
            if (IsEmpty() && _emptyAction != null) {
                Push(_emptyAction);
            }
        }
    }
}
