/*
 * Nation models a faction that owns its buildings and slime NPCs, ticks them each frame, and hooks
 * a material inventory and an event handler into the global game events. Process advances the AI
 * action chain for AI nations, then buildings, then NPCs. It only afterwards drops buildings
 * queued by RemoveBuilding, so BuildingList never changes mid-loop. When a building reports build
 * material, idle builders are sent, and a spare porter may become a builder. Loading rebuilds
 * buildings first and links their NPCs only after the NPC list is restored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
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

			// The AI chain opens with a WaitAction before NationAI, and each Process call replaces
			// _aiAction with what the current action returns.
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

			// Events is recreated on each setup, so handlers attached to the previous
			// NationEventHandler get no more calls; only _searchForBuilders is wired here.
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

			// Every cell the building blocks is marked with it before its node is loaded and the
			// building is registered and announced.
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
			// The max includes the building just added, so the id it already had counts; e.g.
			// existing ids 1 and 3 with a new id of 0 give 4.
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

			// When fewer idle builders were found than the construction allows, a porter is
			// converted, but only while the builder share stays within the configured percentage
			// of porters.
			if (tmpMaxNPCCount > tmpNumAdded)
			{
				var tmpBuilderCount = NpcCount(inItem => inItem.Type == NpcTypeEnum.Builder);
				var tmpPorterCount = NpcCount(inItem => inItem.Type == NpcTypeEnum.Porter);

				if (_canCreateType(tmpPorterCount, tmpBuilderCount, Settings.Get().MaxAmountOfBuilders))
					_convertPorterToBuilder(inBuilding);
			}
		}

		private bool _canCreateType(int inPorterCount, int inTypeCount, int inMaxTypePercent)
		{
			// Integer math; e.g. 10 porters at 30 percent give 3, so conversion goes ahead with up
			// to 3 builders and stops at 4. With 3 porters it gives 0, so it works only while
			// there are no builders.
			return inPorterCount * inMaxTypePercent / 100 >= inTypeCount;
		}

		/// <summary>
		/// Don't take the first idle porter, cause the first porter is the one who deposits.
		/// </summary>
		private void _convertPorterToBuilder(Building inBuilding)
		{
			var tmpIdle = GetIdlePorterToTransport().Skip(1).FirstOrDefault();

			if (tmpIdle != null)
			{
				tmpIdle.Type = NpcTypeEnum.Builder;

				tmpIdle.SetNewAction(
					new NPCPickUpToolAction(Map, tmpIdle, ItemHelper.GetItem("Mallet", this))
						.Then(new EventActionDelayed(() =>
							{
								// Decided once the mallet is fetched: if construction has ended
								// meanwhile, the NPC gets the plain NPCBuilderAction instead.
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
			// Prefers a worker of that item type without a building, then idle porters except the
			// first. Union drops duplicates, and FirstOrDefault returns null if neither exists.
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

			// Building-to-NPC links wait in closures because _npcList is rebuilt only after the
			// buildings, and First throws if no NPC has the saved id.
			var tmpActionList = new List<Action>();
			foreach (var tmpBuildingSaveState in inState.BuildingList)
			{
				// AddBuilding places, registers and announces the building before its saved state
				// is applied.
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
			// Nations compare by id only; null or a non-Nation yields null, which matches no id,
			// so the result is false.
			return NationId == (obj as Nation)?.NationId;
		}

		public override int GetHashCode()
		{
			return NationId.GetHashCode();
		}
	}
}
