/*
 * Button that passes every input event it receives to the injected InputHelper for map movement
 * before the base handling.
 */
using Godot;
using HexagonGameProject.Data.Code.Helper;

namespace HexagonGameProject.Data.Code.UI
{
    public class MapHandleButton : Godot.Button
    {
        private InputHelper _inputHelper;

        public MapHandleButton(InputHelper inInputHelper)
        {
            _inputHelper = inInputHelper;
        }
        public override void _Input(InputEvent inEvent)
        {
            _inputHelper.HandleMapMovementInput(inEvent);
            base._Input(inEvent);
        }

    }
}
