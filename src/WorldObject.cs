using Godot;

namespace HexagonGameProject.Data.Code
{
    public class WorldObject: GameObject
    {
        public int Count = 1;

        /// <summary>
        /// Hides the base Clone so the copy keeps its WorldObject type and Count.
        /// </summary>
        public new WorldObject Clone()
        {
            return new WorldObject()
            {
                Count = Count,
                BaseTexture = BaseTexture,
                ItemDrop = ItemDrop,
                Name = Name,
                Nation = Nation,
                OffsetX = OffsetX,
                OffsetY = OffsetY
            };
        }
    }
}
