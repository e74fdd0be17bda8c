/*
 * A GameObject with a count that defaults to 1, and a Clone that copies the count and the listed
 * base fields into a new WorldObject.
 */
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class WorldObject: GameObject
    {
        public int Count = 1;

        /// <summary>
        /// The copy keeps its WorldObject type and Count.
        /// </summary>
        public WorldObject Clone()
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
