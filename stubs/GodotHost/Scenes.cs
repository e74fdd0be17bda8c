// Stand-in for the engine's scene files: no .tscn is written, so each scene's node tree is built here
// in code, with just the nodes that the game's scripts look up (see shared/scenes.md).
using Godot;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.UI;

namespace GodotHost
{
    internal static class Scenes
    {
        internal const string MainMenu = "res://Menu/MainMenu.tscn";
        internal const string Game = "res://Menu/Game_SlimeVillage.tscn";

        internal static Node Build(string inPath)
        {
            switch (inPath)
            {
                case MainMenu:
                    return _node(new MainMenu(), _gameWorldMap(), new Control(), SceneLoaderHelper.LoadMenuButtonList());
                case Game:
                    return _node(new Node2D(),
                        _node(new Map(), _gameWorldMap(), new CanvasLayer()),
                        _node(new CanvasLayer(),
                            _node(new Panel(),
                                _node(new InGameLeftSelector(),
                                    new PanelContainer(),
                                    _node(new PanelContainer(), new GridContainer(), new GridContainer())),
                                new InGameRightSide())));
                case "res://Menu/MenuLongClickButton.tscn":
                    return _node(new MenuLongClickButton(), new TextureRect(), new TileMap(), new LongPressButton(),
                        new TextureRect { RectPosition = new Vector2(5, 5) }, new Label());
                case "res://Menu/MenuButtonList.tscn":
                    return _node(new MenuButtonList(), _node(new Control(), new VBoxContainer()));
                case "res://Menu/InfoDialog.tscn":
                    return _node(new InfoDialog(), new TextureRect(), new TileMap(), new Control(), new Control());
                case "res://Menu/BuildingControl.tscn":
                    return _node(new BuildingControl(), new Sprite(),
                        _node(new Sprite { Texture = _texture("UI/FlagPole.png") }, new Sprite { Texture = _texture("UI/Flag.png") }));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The map: a canvas layer (zoomed by InputHelper) with the grass background and the base
        /// tile map, whose child is the overlay for build positions and icons.
        /// </summary>
        private static Node _gameWorldMap()
        {
            var tmpTileSet = new TileSet();
            var tmpTiles = new[] { "Water", "Grass", "Dirt", "Ore", null, "BuildPosition" };
            for (int i = 0; i < tmpTiles.Length; i++)
            {
                if (tmpTiles[i] == null)
                    continue;
                tmpTileSet.CreateTile(i);
                tmpTileSet.TileSetTexture(i, _texture("Tiles/" + tmpTiles[i] + ".png"));
            }
            var tmpCellSize = new Vector2(35, 30);
            return _node(new GameWorldMap(),
                _node(new CanvasLayer(),
                    new GrassBackground(),
                    _node(new TileMap { TileSet = tmpTileSet, CellSize = tmpCellSize },
                        new TileMap { TileSet = tmpTileSet, CellSize = tmpCellSize })));
        }

        private static Texture _texture(string inPath)
        {
            return ResourceLoader.Load<Texture>("res://Data/" + inPath);
        }

        /// <summary>
        /// Children are added in order with no names or owner set, whereas a Godot scene file names
        /// each node and makes the scene root their owner.
        /// </summary>
        private static Node _node(Node inNode, params Node[] inChildren)
        {
            foreach (var tmpChild in inChildren)
                inNode.AddChild(tmpChild);
            return inNode;
        }
    }
}
