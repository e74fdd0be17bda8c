/*
 * Holds one map cell's state: base tile, optional display override, sprite node, building, world
 * object and item pile. The GameObject and ItemStack setters keep the map's position helpers in
 * step with the cell, so these should be changed through the properties.
 */
using System.Diagnostics;
using Godot;

namespace HexagonGameProject.Data.Code
{
	[DebuggerDisplay("X: {x}, Y: {y}, BaseTile: {BaseTile}, ")]
	public class GameTileInformation
	{
		public readonly int x, y;
		internal GameMapInformation Map;
		public TileEnum BaseTile;
		private int? _displayTile;
		
		public Sprite ObjectNode;

		public Building BuildingObject;

		WorldObject _gameObject;

		Item _itemStack;


		public GameTileInformation(GameMapInformation inMap, int inX, int inY)
		{
			Map = inMap;
			x = inX;
			y = inY;
		}

		public int DisplayTile
		{
			get => _displayTile ?? (int) BaseTile;
			set => _displayTile = value;
		}

		public WorldObject GameObject
		{
			get => _gameObject;
			set
			{
				_gameObject = value;
				if (_gameObject != null)
					Map.WorldObjectPositionHelper.AddPositionedItem(x, y, value);
				else
					Map.WorldObjectPositionHelper.RemovePositionedItem(x,y);
			}
		}

		public Item ItemStack
		{
			get => _itemStack;
			set
			{
				// Clearing a pile frees its sprite, but setting a pile creates none.
				if (value == null)
				{
					_itemStack?.DisplaySprite?.QueueFree();
					Map.ItemPositionHelper.RemovePositionedItem(x, y);
				}
				else 
					Map.ItemPositionHelper.AddPositionedItem(x, y, value);

				_itemStack = value;
			}
		}

		public bool CanTraverse()
		{
			// A cell is walkable only when it is land with nothing at all on it.
			return ObjectNode == null && _gameObject == null && BuildingObject == null && _itemStack == null
				&& BaseTile != TileEnum.None;
		}
	}
}
