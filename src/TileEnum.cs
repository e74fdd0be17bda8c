using Godot;
using HexagonGameProject.Data.Code;

namespace HexagonGameProject.Data.Code
{
    public enum TileEnum
    {
        /// <summary>
        /// Water is 0, so a default TileEnum is Water.
        /// </summary>
        Water = 0,
        /// <summary>
        /// The tile that cannot be walked, which is water.
        /// </summary>
        None = 0,
        Grass = 1,
        Dirt = 2,
        Ore = 3
    }
}
