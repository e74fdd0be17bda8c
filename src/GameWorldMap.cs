/*
 * Scene node that owns the game map, hands the map its tile map and advances it every frame.
 */
using Godot;
using HexagonGameProject.Data.Code;

public class GameWorldMap : Node2D
{
    private GameMapInformation _map;

    internal GameMapInformation Map
    {
        get => _map;
        // Clears the tile map and registers it as the map's base tile map, so a new map starts
        // without old tiles.
        set
        {
            _map = value;
            _tileMap.Clear();
            Map.BaseTileMap = _tileMap;
        }
    }
    /// <summary>
    /// Looked up on each access as the second child of the first child node.
    /// </summary>
    private TileMap _tileMap => GetChild(0).GetChild<TileMap>(1);
    public override void _Process(float inDelta)
    {
        Map?.Process(inDelta);
    }

    public void SizeChanged()
    {
        _map?.Menu?.Resize(GetViewportRect().Size);
    }


}
