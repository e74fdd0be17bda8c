/*
 * GameObject holds the name, offsets, drop, texture, scale and nation shared by placed objects.
 * GrowingWorldObject shows each GrowStage on its tile in turn, timed by the map's in-game timer,
 * and then puts back the object the tile held when Initialize ran. Each swap builds the new sprite
 * under the old sprite's parent and only then frees the old node. Initialize must run after the
 * tile holds the finished object.
 */
using System.Collections.Generic;
using Godot;

namespace HexagonGameProject.Data.Code
{
	public class GameObject : IName, INation
	{
		public string Name { get; set; }
		public int OffsetX { get; set; }
		public int OffsetY { get; set; }
		public string ItemDrop { get; set; }

		public Texture BaseTexture;
		public float Scale = 1;

		public Nation Nation { get; set; }

		public override string ToString()
		{
			return Name + " -> Drop:" + ItemDrop;
		}
	}

	public class GrowingWorldObject : GameObject
	{
		GameTileInformation _tile;
		WorldObject _finishedObject;
		List<GrowStage> _growingStage;
		private int _currentStage;

		public GrowingWorldObject(GameTileInformation inTileForGrow, List<GrowStage> inGrowingStageList)
		{
			_tile = inTileForGrow;
			_growingStage = inGrowingStageList;
		}

		ITimerSupport _timer => _tile.Map.IngameTimer;

		public void Initialize()
		{
			_finishedObject = _tile.GameObject;
			_setNextStage(0);
		}


		/// <summary>
		/// inRemaining is the time the last timer overshot, and it is taken off the next stage so
		/// stages do not drift; e.g. Duration 5 and an overshoot of 0.2 start a 4.8 timer. Returns
		/// false once every stage has been shown.
		/// </summary>
		private bool _setNextStage(float inRemaining)
		{
			if (_growingStage.Count == _currentStage)
			{
				return false;
			}

			var tmpStage = _growingStage[_currentStage];
			_currentStage++;

			var tmpToDelete = _tile.ObjectNode;
			_tile.GameObject = null;
			_tile.GameObject = tmpStage;
			_updateSprite();

			tmpToDelete?.QueueFree();
			_timer.StartNewTimer(tmpStage.Duration - inRemaining, _grow);
			return true;
		}

		private void _grow(GameTimer inTimer)
		{
			_timer.StopTimer(inTimer);

			if (_setNextStage(inTimer.TimeAccumulatedSinceLastTick))
				return;

			_tile.GameObject = null;
			_tile.GameObject = _finishedObject;
			// The node is read before _updateSprite replaces it, so the stage sprite is the one
			// freed.
			var tmpToDelete = _tile.ObjectNode;
			_updateSprite();

			tmpToDelete?.QueueFree();
		}

		void _updateSprite()
		{
			var tmpPosition = _tile.Map.TileToPixel(new Vector2(_tile.x, _tile.y));
			var tmpParent = _tile.ObjectNode?.GetParent();
			var tmpSprite = SpriteHelper.CreateSprite((int) tmpPosition.x, (int) tmpPosition.y, _tile.GameObject, tmpParent);
			_tile.ObjectNode = tmpSprite;
		}

	}

	public class GrowStage : WorldObject
	{
		public float Duration { get; set; }

		public GrowStage()
		{
			Name = "Growing";
		}
	}
}
