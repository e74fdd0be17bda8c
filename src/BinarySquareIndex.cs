/*
 * Pairs a tile type with a map position as a value key, so two separately built instances with the
 * same tile and position compare equal and hash alike.
 */
using System;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class BinarySquareIndex
    {
        private TileEnum TileType;
        private Vector2 Position;

        public BinarySquareIndex(TileEnum inTile, Vector2 inPosition)
        {
            Position = inPosition;
            TileType = inTile;
        }

        public override bool Equals(object inOther)
        {
            if (inOther == null || GetType() != inOther.GetType())
            {
                return false;
            }

            BinarySquareIndex tmpOther = (BinarySquareIndex)inOther;
            return TileType == tmpOther.TileType && this.Position.Equals(tmpOther.Position);
        }

        public override int GetHashCode()
        {
            // Equal instances share tile and position, so they always produce the same difference;
            // collisions between unequal pairs are allowed.
            return Position.GetHashCode() - TileType.GetHashCode();
        }
    }
}
