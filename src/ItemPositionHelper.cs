/*
 * Extends the base position save state for items so each stored entry also records the stack's
 * current count.
 */
using System;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class ItemPositionHelper : PositionHelper<Item>
    {
        protected override ObjectPositionSaveState CreateObjectPositionSaveState(
            ObjectWithPosition<Item> inEntry)
        {
            var tmpSaveObject = base.CreateObjectPositionSaveState(inEntry);

            tmpSaveObject.Count = inEntry.Object.Count;

            return tmpSaveObject;
        }
    }
}
