// Stand-in for the Godot 3 engine's C# API: TileMap and TileSet. Cells are stored; the grid has
// odd rows shifted right by half a cell, as the game draws its maps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class TileSet : Resource
    {
        internal readonly Dictionary<int, Texture> Tiles = new Dictionary<int, Texture>();

        public int GetLastUnusedTileId()
        {
            return Tiles.Count == 0 ? 0 : Tiles.Keys.Max() + 1;
        }

        public void CreateTile(int id)
        {
            Tiles[id] = null;
        }

        public void TileSetTexture(int tileId, Texture texture)
        {
            Tiles[tileId] = texture;
        }

        /// <summary>
        /// Empty: Godot keeps this region as the part of the texture that the tile draws, but this
        /// stub drops it.
        /// </summary>
        public void TileSetRegion(int tileId, Rect2 region)
        {
        }
    }

    public class TileMap : Node2D
    {
        internal readonly Dictionary<(int, int), int> Cells = new Dictionary<(int, int), int>();

        public TileSet TileSet { get; set; }
        public Vector2 CellSize { get; set; } = new Vector2(64, 64);

        /// <summary>
        /// Flip, transpose and the autotile coordinate are ignored here, while Godot stores them
        /// with the cell.
        /// </summary>
        public void SetCell(int x, int y, int tile, bool flipX = false, bool flipY = false, bool transpose = false, Vector2? autotileCoord = null)
        {
            if (tile < 0)
                Cells.Remove((x, y));
            else
                Cells[(x, y)] = tile;
        }

        public int GetCell(int x, int y)
        {
            return Cells.TryGetValue((x, y), out var tmpTile) ? tmpTile : -1;
        }

        public void Clear()
        {
            Cells.Clear();
        }

        public void UpdateBitmaskRegion(Vector2? start = null, Vector2? end = null)
        {
        }

        public Vector2 MapToWorld(Vector2 mapPosition, bool ignoreHalfOfs = false)
        {
            var tmpShift = !ignoreHalfOfs && Math.Abs((int)mapPosition.y) % 2 == 1 ? CellSize.x / 2 : 0;
            return new Vector2(mapPosition.x * CellSize.x + tmpShift, mapPosition.y * CellSize.y);
        }

        public Vector2 WorldToMap(Vector2 worldPosition)
        {
            var tmpY = (float)Math.Floor(worldPosition.y / CellSize.y);
            var tmpShift = Math.Abs((int)tmpY) % 2 == 1 ? CellSize.x / 2 : 0;
            return new Vector2((float)Math.Floor((worldPosition.x - tmpShift) / CellSize.x), tmpY);
        }
    }
}
