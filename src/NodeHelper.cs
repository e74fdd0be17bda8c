/*
 * Extension lookups for the first child node of a given type, searching either the direct children
 * or the whole subtree; both return null when nothing matches.
 */
using Godot;
using Object = Godot.Object;

namespace HexagonGameProject.Data.Code
{
    public static class NodeHelper
    {
        public static T GetChildByType<T>(this Node inParent) where T: Godot.Node
        {
            foreach (var tmpNode in inParent.GetChildren())

            {
                if (tmpNode is T tmpChildNode)

                {
                    return tmpChildNode;
                }
            }

            return null;
        }

        public static T GetChildByTypeRecursive<T>(this Node inParent) where T : Godot.Node
        {
            foreach (var tmpNode in inParent.GetChildren())

            {
                if (tmpNode is T tmpChildNode)

                {
                    return tmpChildNode;
                }
            }

            // All direct children are checked before descending, then each child's subtree is
            // searched in turn, so a match deep under an earlier child is found before a shallower
            // one under a later child.
            foreach (var tmpNode in inParent.GetChildren())

            {
                T tmpChildNode = GetChildByTypeRecursive<T>(tmpNode as Node);
                if (tmpChildNode != null)
                {
                    return tmpChildNode;
                }
            }

            return null;
        }
    }
}
