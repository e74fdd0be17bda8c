/*
 * Tile map node that, when given a map, clears its tiles, registers itself as the map's base tile
 * map and generates a new world.
 */
using Godot;
using HexagonGameProject.Data.Code;


public class MapTiles : TileMap
{
    private GameMapInformation _map;

    internal GameMapInformation Map
    {
        get => _map;
        set
        {
            _map = value;
            Clear();
            Map.BaseTileMap = this;
            GameWorldCreationHelper.InitialiseWorld(this, Map, Settings.Get().NewGameSettings);
        }
    }
}
