using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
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

	[DebuggerDisplay("X: {x}, Y: {y}, BaseTile: {BaseTile}, ")]
	public class GameTileInformation
	{
		public readonly int x, y;
		/// <summary>
		/// Write access to the tile's GameObject and ItemStack needs Map to be set, because the
		/// setters keep its position helpers in step.
		/// </summary>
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
			// Until a display tile is set, the base tile's value is shown.
			get => _displayTile ?? (int) BaseTile;
			set => _displayTile = value;
		}

		public WorldObject GameObject
		{
			get => _gameObject;
			// Every assignment updates the map's position index, and null removes the entry, so
			// setting null and then the new object re-registers it cleanly.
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
				// Clearing frees the old stack's sprite and removes the index entry. Replacing one
				// stack with another leaves the old sprite alive.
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
			// A tile blocks movement while it holds any sprite, object, building or item, or has
			// no base tile.
			return ObjectNode == null && _gameObject == null && BuildingObject == null && _itemStack == null
				&& BaseTile != TileEnum.None;
		}
	}

	/// <summary>
	/// Swaps the tile's object through each grow stage on timers and ends by restoring the object
	/// that was on the tile when Initialize ran.
	/// </summary>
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
			// This must run before the first stage replaces the tile's object, or the finished
			// object would be lost.
			_finishedObject = _tile.GameObject;
			_setNextStage(0);
		}


		private bool _setNextStage(float inRemaining)
		{
			if (_growingStage.Count == _currentStage)
			{
				return false;
			}

			var tmpStage = _growingStage[_currentStage];
			_currentStage++;

			// The old sprite is freed only after the new one is created under the same parent,
			// because _updateSprite reads the parent from the current ObjectNode.
			var tmpToDelete = _tile.ObjectNode;
			_tile.GameObject = null;
			_tile.GameObject = tmpStage;
			_updateSprite();

			tmpToDelete?.QueueFree();
			// Time left over from the previous tick is subtracted, so stages stay on schedule even
			// when a timer fires late.
			_timer.StartNewTimer(tmpStage.Duration - inRemaining, _grow);
			return true;
		}

		private void _grow(GameTimer inTimer)
		{
			_timer.StopTimer(inTimer);

			// Once the stages are used up, the finished object goes back on the tile.
			if (_setNextStage(inTimer.TimeAccumulatedSinceLastTick))
				return;

			_tile.GameObject = null;
			_tile.GameObject = _finishedObject;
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


	public class Item : GameObject
	{
		public string Path;
		public List<Texture> ItemPile = new List<Texture>();

		public ItemType Type = ItemType.Item;

		public int NpcOffsetX = 0;
		public int NpcOffsetY = 0;

		public int Count = 1;
		public int? MaxCount = null;

		public int AttackArea;
		public int AttackDamage;
		public string AttackRange;

		public Sprite DisplaySprite;

		/// <summary>
		/// The pile count is capped by the number of pile textures, because each count needs its
		/// own texture in UpdateDisplaySprite.
		/// </summary>
		public int MaxCountCalculated => !MaxCount.HasValue ? ItemPile.Count : Math.Min(MaxCount.Value, ItemPile.Count);

		public void UpdateDisplaySprite()
		{
			if (DisplaySprite == null)
				return;
			if (Count == 0)
			{
				DisplaySprite.Texture = null;
				return;
			}

			// The texture index is Count-1, so Count must stay between 1 and ItemPile.Count here.
			DisplaySprite.Texture = ItemPile[Count - 1];
		}

		public bool IsFull()
		{
			return Count >= MaxCountCalculated;
		}

		public int AmountToFull()
		{
			return MaxCountCalculated - Count;
		}

		public override string ToString()
		{
			return $"{Path}, MaxCount:{MaxCount}";
		}

		public Item Clone()
		{
			return new Item
			{
				Name = Name,
				Path = Path,
				Scale = Scale,
				BaseTexture = BaseTexture,
				ItemPile = ItemPile,
				NpcOffsetX = NpcOffsetX,
				NpcOffsetY = NpcOffsetY,
				OffsetX = OffsetX,
				OffsetY = OffsetY,
				MaxCount = MaxCount,
				AttackArea = AttackArea,
				AttackDamage = AttackDamage,
				AttackRange = AttackRange,
				Nation = Nation,
				Type = Type
			};
		}
	}


	/**
	 * Die Tiles im RemoveList merken sich welches Material abgeschickt wird und verhindert, dass der Platz doppelt gebucht wird.
	 * Es kann aber gut sein, dass weiteres Material benötigt wird. Dafür gibt es einen zusätzlichen Zähler,
	 * der bestimmt wie viel noch verfügbar ist.
	 */
	public class ItemStackLock : IEquatable<ItemStackLock>
	{
		internal List<RemoveLockToken> TokenList = new List<RemoveLockToken>(2);

		public readonly int X;
		public readonly int Y;
		public readonly bool AddToStack;


		private int _lockCount = 0;

		public int LockCount
		{
			get => _lockCount;
		}


		public ItemStackLock(int inX, int inY, bool inAddToStack)
		{
			X = inX;
			Y = inY;
			AddToStack = inAddToStack;
		}

		public ItemStackLock(int inX, int inY, ItemLockEnum inLockType)
			: this(inX, inY, inLockType == ItemLockEnum.AddItemToPile)
		{
		}

		/// <summary>
		/// A pending add counts upward and a pending removal counts downward, so the sign shows the
		/// direction of the lock.
		/// </summary>
		public void AddLock()
		{
			_lockCount += AddToStack ? 1 : -1;
		}

		/// <returns>true when the lock count is zero</returns>
		public bool RemoveLock()
		{
			if (_lockCount == 0)
				return true;
			// The step is the reverse of AddLock, moving the count back toward zero.
			_lockCount += AddToStack ? -1 : 1;
			return _lockCount == 0;
		}

		public bool CanAddLock(Item inItem)
		{
			if (AddToStack)
				return inItem == null ? _lockCount < 1 : inItem.AmountToFull() > _lockCount;
			// For a removal, the pile must hold more items than are already reserved for taking;
			// removal locks count downward, so the reservations are -_lockCount.
			return inItem != null && inItem.Count > -_lockCount;
		}


		public bool Equals(ItemStackLock inOther)
		{
			return X == inOther.X && Y == inOther.Y && AddToStack == inOther.AddToStack;
		}

		public override string ToString()
		{
			return
				$"{(AddToStack ? "Hinzufügen" : "Entfernen")}: {_lockCount}. TokenInfo: {string.Join(", ", TokenList.Select(inItem => inItem.Message))}";
		}
	}

	public class RemoveLockToken
	{
		private ItemStackLock _lock;
		private Func<ItemStackLock, bool> _removeFromListAction;

		private bool _lockRemoved = false;

		public bool LockRemoved => _lockRemoved;

		public string Message { get; set; }


		public RemoveLockToken(ItemStackLock inLock, Func<ItemStackLock, bool> inRemoveFromListAction)
		{
			_lock = inLock;
			_removeFromListAction = inRemoveFromListAction;
			inLock.TokenList.Add(this);
		}

		public void RemoveLock()
		{
			// A second call does nothing, so a token releases its lock only once.
			if (_lockRemoved)
				return;
			_lock.TokenList.Remove(this);
			if (_lock.RemoveLock())
				_removeFromListAction(_lock);
			_lockRemoved = true;
		}
	}

	[DebuggerDisplay("{NationId}: {NameText}")]
	public class Nation
	{
		public int NationId { get; private set; }
		public string Name { get; set; }
		public string NameText => Settings.Get().GetLanguageText("Nation_" + Name, Map.AssetLibrary);
		public NationType Type = NationType.Host;
		public Color NpcModulateColor = new Color(0.4f, 0.6f, 2.1f, 1f);
		public Vector2 StartPos = new Vector2(10, 10);

		public List<Building> BuildingList = new List<Building>();
		private List<Building> _removeBuildingList = new List<Building>();
		
		private List<NPCSlime> _npcList = new List<NPCSlime>();
		
		private GameAction _aiAction;
		public NationStatistics Statistic;
		public NationEventHandler Events;
		private NationMaterialInventar _inventar;
		public GameMapInformation Map;

		public Nation(int inNationId, GameMapInformation inMap)
		{
			NationId = inNationId;
			Map = inMap;
			_setUpNation();

			// The computer opponent starts after a one-second wait.
			_aiAction = new WaitAction(1).Then(new NationAI(this, inMap), true);
		}

		public bool IsHostNation()
		{
			return NationId == 1;
		}

		private void _setUpNation()
		{
			var tmpEvents = GameEventHandler.Get();

			// A loaded nation sets up again, so the inventory it replaces stops listening first.
			if (_inventar != null)
			{
				tmpEvents.ItemCreatedEvent -= _inventar.ItemCreated;
				tmpEvents.ItemUsedEvent -= _inventar.ItemRemoved;
				tmpEvents.ItemConsumedInTempleEvent -= _inventar.ItemRemoved;
			}
			_inventar = new NationMaterialInventar(this);
			tmpEvents.ItemCreatedEvent += _inventar.ItemCreated;
			tmpEvents.ItemUsedEvent += _inventar.ItemRemoved;
			tmpEvents.ItemConsumedInTempleEvent += _inventar.ItemRemoved;

			Events = new NationEventHandler();
			Events.BuildingHasBuildMaterial += _searchForBuilders;
		}

		public void StartNationStatistics()
		{
			if (Statistic == null)
			{
				var tmpEvents = GameEventHandler.Get();
				Statistic = new NationStatistics(this);

				tmpEvents.ItemCreatedEvent += Statistic.ItemCreated;
				tmpEvents.ItemConsumedInTempleEvent += Statistic.ItemConsumedInTemple;
			}
		}

		public List<Tuple<string, int>> GetCurrentInventar()
		{
			return _inventar.GetCurrentInventar();
		}

		public int GetIronCount()
		{
			return Statistic.TempleCount;
		}

		public void Process(float inDelta)
		{
			// The computer opponent only runs for AI nations.
			if (Type == NationType.AI && _aiAction != null)
				_aiAction = _aiAction.Process(inDelta);

			var tmpWatch = Map.Debug.NewStopwatch();
			foreach (var tmpItem in BuildingList)
			{
				tmpItem.Process(inDelta);
			}
			Map.Debug.AddTime(tmpWatch, "Building_Process");

			tmpWatch = Map.Debug.NewStopwatch();
			foreach (var tmpItem in _npcList)
			{
				tmpItem.Process(inDelta);
			}
			Map.Debug.AddTime(tmpWatch, "NPC List");

			// Removals are deferred until after the loops, so RemoveBuilding can be called while
			// BuildingList is being iterated.
			foreach (var tmpItem in _removeBuildingList)
			{
				BuildingList.Remove(tmpItem);
			}
			_removeBuildingList.Clear();
		}

		public Building AddBuilding(int inX, int inY, string inBuildingType)
		{
			var tmpBuilding = BuildingHelper.FromConfig(inBuildingType, Map);
			tmpBuilding.Nation = this;
			tmpBuilding.Position = new Vector2(inX, inY);

			foreach (var tmpRelativeVector in tmpBuilding.BlockedPositionVectorList)
			{
				Map.GetCell(tmpBuilding.GetRelativePositionToBuilding(tmpRelativeVector)).BuildingObject = tmpBuilding;
			}

			tmpBuilding.BuildingNode = Helper.SceneLoaderHelper.LoadBuildingControl(tmpBuilding, Map.BaseTileMap);
			RegisterBuilding(tmpBuilding);
			Events.BuildBuilding(tmpBuilding);

			return tmpBuilding;
		}

		public void RegisterBuilding(Building inBuilding)
		{
			Map.BuildingPositionHelper.AddPositionedItem((int)inBuilding.Position.x, (int)inBuilding.Position.y, inBuilding);
			BuildingList.Add(inBuilding);
			// Ids are one more than the current highest, counting the building just added. A
			// building list that starts empty therefore gives the first building its default id
			// plus one.
			inBuilding.BuildingId = BuildingList.Max(inItem => inItem.BuildingId) + 1;
		}

		public void RemoveBuilding(Building inBuilding)
		{
			_removeBuildingList.Add(inBuilding);
			Events.BuildingTornDown(inBuilding);
		}

		private void _searchForBuilders(Building inBuilding)
		{
			if (inBuilding.ConstructionState == null)
				return;
			
			var tmpIdleNpcList = _npcList.Where(inItem => inItem.Type == NpcTypeEnum.Builder).Where(inItem => inItem.IsIdle);

			var tmpMaxNPCCount = inBuilding.ConstructionState.MaxBuilderCount;
			var tmpNumAdded = tmpIdleNpcList.For(tmpMaxNPCCount,
				inItem => { inItem.SetNewAction(new NPCBuilderAction(inBuilding, inItem).GetStartBuildingAction()); });

			if (tmpMaxNPCCount > tmpNumAdded)
			{
				var tmpBuilderCount = NpcCount(inItem => inItem.Type == NpcTypeEnum.Builder);
				var tmpPorterCount = NpcCount(inItem => inItem.Type == NpcTypeEnum.Porter);

				// For example, with 10 porters and 30 percent, up to 3 builders are allowed before
				// conversion stops.
				if (_canCreateType(tmpPorterCount, tmpBuilderCount, Settings.Get().MaxAmountOfBuilders))
					_convertPorterToBuilder(inBuilding);
			}
		}

		private bool _canCreateType(int inPorterCount, int inTypeCount, int inMaxTypePercent)
		{
			return inPorterCount * inMaxTypePercent / 100 >= inTypeCount;
		}

		/// <summary>
		/// Don't take the first idle porter, cause the first porter is the one who deposits.
		/// </summary>
		private void _convertPorterToBuilder(Building inBuilding)
		{
			// Skip(1) is used here as in GetIdlePorterToTransport, keeping the first idle porter
			// free for depositing.
			var tmpIdle = GetIdlePorterToTransport().Skip(1).FirstOrDefault();

			if (tmpIdle != null)
			{
				tmpIdle.Type = NpcTypeEnum.Builder;

				tmpIdle.SetNewAction(
					new NPCPickUpToolAction(Map, tmpIdle, ItemHelper.GetItem("Mallet", this))
						.Then(new EventActionDelayed(() =>
							{
								// The building may be finished while the tool is fetched, so this
								// is chosen only after pickup. It falls back to a general builder
								// action.
								return inBuilding.ConstructionState != null 
									? new NPCBuilderAction(inBuilding, tmpIdle).GetStartBuildingAction()
									: new NPCBuilderAction(Map, tmpIdle);
							}), true)
						.Then(new NPCBuilderAction(Map, tmpIdle), true));
			}
		}

		public void AddNPC(NPCSlime inSlime)
		{
			_npcList.Add(inSlime);
		}

		public IEnumerable<NPCSlime> GetIdlePorterToTransport()
		{
			return _npcList.Where(inItem => inItem.IsIdlePorter());
		}

		public NPCSlime GetIdlePorterToConvertToWorker(string inWorkerItemType)
		{
			return _npcList
				.Where(inItem => inItem.Type == NpcTypeEnum.Worker && inItem.AssociatedBuilding == null &&
				                 inItem.WorkerItemString == inWorkerItemType).Union(
					GetIdlePorterToTransport().Skip(1)).FirstOrDefault();
		}

		public int NpcCount(Func<NPCSlime, bool> inFilter)
		{
			return _npcList.Count(inFilter);
		}

		#region SaveState

		public Model.NationSaveState GetSaveState()
		{
			return new Model.NationSaveState
			{
				NationId = NationId,
				Name = Name,
				StartPosition = StartPos,
				Type = Type,
				HtmlColor = NpcModulateColor.ToHtml(),
				NpcList = _npcList.Select(inItem => inItem.GetSaveState()).ToList(),
				BuildingList = BuildingList.Select(inItem => inItem.GetSaveState()).ToList()
			};
		}

		public void SetSaveState(Model.NationSaveState inState)
		{
			NationId = inState.NationId;
			Name = inState.Name;
			StartPos = inState.StartPosition;
			Type = inState.Type;
			NpcModulateColor = new Color(inState.HtmlColor);

			var tmpActionList = new List<Action>();
			foreach (var tmpBuildingSaveState in inState.BuildingList)
			{
				var tmpNewBuilding = AddBuilding(tmpBuildingSaveState.X, tmpBuildingSaveState.Y, tmpBuildingSaveState.Name);
				tmpNewBuilding.SetSaveState(tmpBuildingSaveState);

				if (tmpBuildingSaveState.AssociatedNpcId.HasValue)
					tmpActionList.Add(() => tmpNewBuilding.AssociatedSlime =
						_npcList.First(inNpc => inNpc.NpcId == tmpBuildingSaveState.AssociatedNpcId));
			}

			_npcList = inState.NpcList.Select(inItem =>
			{
				var tmpSlime = new NPCSlime(Map, Vector2.Zero, inItem.Type);
				tmpSlime.SetSaveState(inItem, this);
				return tmpSlime;
			}).ToList();

			foreach (var tmpAction in tmpActionList)
				tmpAction();
			
			// This runs again after loading: the old inventory is released and a fresh one takes
			// its place on the global events.
			_setUpNation();
		}

		#endregion

		public override bool Equals(object obj)
		{
			// Nations are equal when their ids match.
			return NationId == (obj as Nation)?.NationId;
		}

		public override int GetHashCode()
		{
			return NationId.GetHashCode();
		}
	}
}
