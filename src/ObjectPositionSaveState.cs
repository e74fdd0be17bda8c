/*
 * Holds one object's saved map position, name, count and optional nation, plus a list type for
 * saving many of them.
 */
using System;

namespace HexagonGameProject.Data.Code
{
    public class ObjectPositionListSaveState : System.Collections.Generic.List<ObjectPositionSaveState>, ISaveState
    {
    }

    public class ObjectPositionSaveState : ISaveState, IEquatable<ObjectPositionSaveState>
    {
        public int? NationId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// Count is left out, so two entries differing only in Count compare equal; a null argument
        /// gives false.
        /// </summary>
        public bool Equals(ObjectPositionSaveState inOther)
        {
            if (inOther == null) return false;

            return (inOther.X == this.X && inOther.Y == this.Y && inOther.Name == this.Name && inOther.NationId == this.NationId);
        }
    }
}
