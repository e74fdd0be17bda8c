/*
 * One item slot of a building: its item type, cell offset, direction, and optional required count.
 */
namespace HexagonGameProject.Data.Code
{
    public class BuildingItemPosition
    {
        public int? MaxRequiredItemCount;
        public string ItemType;
        public short OffsetX;
        public short OffsetY;
        public InOutEnum Access;

        public override string ToString()
        {
            return string.Format("{0} MaxCount: {1}", ItemType, MaxRequiredItemCount);
        }
    }
}
