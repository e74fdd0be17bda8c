using System;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class ItemPositionHelper : PositionHelper<Item>
    {
        /// <summary>
        /// Also saves the stack count, so item amounts survive a reload.
        /// </summary>
        protected override ObjectPositionSaveState CreateObjectPositionSaveState(
            ObjectWithPosition<Item> tmpEntry)
        {
            var tmpSaveObject = base.CreateObjectPositionSaveState(tmpEntry);

            tmpSaveObject.Count = tmpEntry.Object.Count;

            return tmpSaveObject;
        }
    }
}
