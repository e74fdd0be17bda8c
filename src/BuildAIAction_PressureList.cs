/*
 * Drives a nation's AI construction by rating how much each building type is wanted and placing
 * one building per attempt. Process turns the nation's current buildings into a pressure per type,
 * rolls over that list in order to pick a type, then searches outward from the nation's start
 * position for a free spot and asks the map to add the building there. Placed buildings go into an
 * in-progress list that the build-finished event empties again, which bounds how many
 * constructions run in parallel. After each attempt the action waits before it runs again.
 */
namespace HexagonGameProject.Data.Code
{
	using Godot;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class BuildAIAction_PressureList : AIAction
	{
		#region fields

		/// <summary>
		/// Buildings this AI placed that have not yet raised the nation's build-finished event; its
		/// size is compared with maxBuildingInProgressCount.
		/// </summary>
		protected List<Building> _beeingBuildList = new List<Building>();
		/// <summary>
		/// Prefix added to every building key so the selected type can be passed straight to the
		/// map and to BuildingHelper, for example "Buildings/Sawmill".
		/// </summary>
		protected string _buildingFolderKey = "Buildings/";
		/// <summary>
		/// Exclusive upper bound of the dice roll, so a pressure of 40 gives a 40 in 100 chance and
		/// 100 or more always wins.
		/// </summary>
		protected int _maxPressure = 100;

		/// <summary>
		/// Starts at 2 and grows by one for each finished small residence of this nation.
		/// </summary>
		protected int maxBuildingInProgressCount = 2;

		#endregion fields
		#region public-API

		/// <summary>
		/// When the in-progress limit is reached, returns itself so the check repeats on the next
		/// call. Otherwise it makes at most one build attempt and chains a three-unit wait before
		/// this action runs again, whether or not anything was built.
		/// </summary>
		public override GameAction Process(float inDelta)
		{
			if (_beeingBuildList.Count < maxBuildingInProgressCount)
			{
				List<Tuple<int, string>> tmpBuildingPressureList = _createBuildingPressureList();

				if (tmpBuildingPressureList.Count != 0)
				{
					var tmpBuildingType = _selectBuildingFromPressureList(tmpBuildingPressureList);

					if (!string.IsNullOrEmpty(tmpBuildingType))
					{
						var tmpPositionToBuild = _findPositionToBuild(tmpBuildingType);

						if (tmpPositionToBuild != null)
						{
							// The position is cast to int cells; the returned building is tracked
							// until its finished event removes it.
							_beeingBuildList.Add(_map.AddBuilding((int) tmpPositionToBuild.Value.x, (int) tmpPositionToBuild.Value.y, tmpBuildingType, nation));
						}
					}
				}

				return new WaitAction(3).Then(this);
			}

			return this;
		}

		#endregion public-API

		#region private/protected

		private GameMapInformation _map;

		public BuildAIAction_PressureList(Nation inNation, GameMapInformation inMap) : base(inNation)
		{
			_map = inMap;
			// Subscribing here is what shrinks _beeingBuildList; without it Process would stop
			// building once the limit is reached.
			inNation.Events.BuildingBuildEvent += BuildingBuild_Finished;
		}

		/// <summary>
		/// The order of entries matters: _selectBuildingFromPressureList rolls for them front to
		/// back, so earlier types get the first chance. Keys after the base pressure are required
		/// finished buildings. Overridden by subclasses to use a different table.
		/// </summary>
		protected virtual List<BuildPressureHelper> _buildMaterialBuildingList { get; } = new List<BuildPressureHelper>()
		{
			new BuildPressureHelper(_lumberjackKey, 40) {MaxBuildingCount = 4},
			new BuildPressureHelper(_quarryKey, 40) {ExistingMultiplier = 35},
			new BuildPressureHelper(_sawmillKey, 30) {ExistingMultiplier = 35},
			new BuildPressureHelper(_foresterKey, 10) {OtherBuildingsMultiplier = 4, MaxBuildingCount = 4},
			new BuildPressureHelper(_smallResidenceKey, 0) {MaxBuildingCount = 10},
			new BuildPressureHelper(_ironMineKey, 10, _sawmillKey, _lumberjackKey) {MinDistToSameBuilding = 9, MaxBuildingCount = 2},
			new BuildPressureHelper(_smelterKey, 35, _ironMineKey, _quarryKey, _foresterKey) {OtherBuildingsMultiplier = 2, ExistingMultiplier = 12, MaxBuildingCount = 2},
			new BuildPressureHelper(_templeSmallKey, 15, _ironMineKey, _quarryKey, _foresterKey) {OtherBuildingsMultiplier = 1, ExistingMultiplier = 20, MaxBuildingCount = 1},
			new BuildPressureHelper(_wheatfarmKey, -15, _ironMineKey) {ExistingMultiplier = 30, MaxBuildingCount = 3},
			new BuildPressureHelper(_bakeryKey, -15, _ironMineKey) {ExistingMultiplier = 70, MaxBuildingCount = 2},
			new BuildPressureHelper(_toolSmithKey, -25, _ironMineKey) {ExistingMultiplier = 90, MaxBuildingCount = 1},
			new BuildPressureHelper(_weaponSmithKey, -35, _smelterKey) {ExistingMultiplier = 40, MaxBuildingCount = 2}
		};

		/// <summary>
		/// Static so the instance list initialisers above can refer to them.
		/// </summary>
		protected static string _bakeryKey = "Bakery";
		/// <summary>
		/// Number of matching map objects that must lie within search range before a SearchOnMap
		/// building is placed.
		/// </summary>
		protected static int _minItemsToFindNearObject = 5;
		protected static string _lumberjackKey = "Lumberjack";
		protected static string _sawmillKey = "Sawmill";
		protected static string _quarryKey = "Quarry";
		protected static string _ironMineKey = "IronMine";
		protected static string _foresterKey = "Forester";
		protected static string _smallResidenceKey = "Residence_small";
		protected static string _wheatfarmKey = "Wheatfarm";
		protected static string _smelterKey = "Smelter";
		protected static string _toolSmithKey = "Toolsmith";
		protected static string _weaponSmithKey = "Weaponsmith";
		protected static string _templeSmallKey = "Temple_small";

		/// <summary>
		/// Breadth-first search from nation.StartPos over spaced neighbour cells, limited to 800
		/// dequeued positions. A position qualifies if no building of the same type is too close
		/// and the building fits there; then the forester or map-object check must not be false.
		/// The result is the first neighbour of that position where the building can also be added,
		/// not the position itself; null when nothing qualifies within the limit.
		/// </summary>
		protected Vector2? _findPositionToBuild(string inBuildingType)
		{
			var tmpBuildingToBuild = BuildingHelper.FromConfig(inBuildingType, _map, NewBuildingState.New);
			// Finds the table entry whose key occurs in the prefixed type; First throws if there
			// is none.
			BuildPressureHelper tmpHelper = _buildMaterialBuildingList.First(inItem => inBuildingType.Contains(inItem.BuildingKey));
			// Existing buildings whose name is the tail of the prefixed type, e.g. "Sawmill" for
			// "Buildings/Sawmill".
			var tmpOtherBuildingsList = nation.BuildingList.Where(inItem => inBuildingType.EndsWith(inItem.Name)).Select(inItem => inItem.Position).ToList();

			var tmpCheckedHashes = new HashSet<Vector2>();
			var tmpCheckedList = new Queue<Vector2>();

			// The start position is not put into the hash set, only the neighbours found from it.
			tmpCheckedList.Enqueue(nation.StartPos);
			var tmpMaxCheckCount = 800;

			while (tmpCheckedList.Count > 0 && tmpMaxCheckCount > 0)
			{
				tmpMaxCheckCount--;
				var tmpPositionToCheck = _getNodeAndUpdateQueue(tmpCheckedHashes, tmpCheckedList);

				// MinDistToSameBuilding is compared with a squared distance, so the default 300
				// means about 17.3 units and the iron mine's 9 means 3.
				if (_noBuildingOfSameTypeNear(tmpPositionToCheck, tmpOtherBuildingsList, tmpHelper.MinDistToSameBuilding) &&
					BuildingHelper.CanAddBuildingAtPosition(tmpBuildingToBuild, tmpPositionToCheck))
				{
					var tmpForesterSpecialChecked = _isForesterNearLumberjack(inBuildingType, tmpPositionToCheck);

					// Null from the forester check means the building is not a forester, so the
					// map-object rule applies instead; null from that means no rule, and the
					// neighbour loop runs.
					tmpForesterSpecialChecked = tmpForesterSpecialChecked ?? _isNearRequiredMapObjects(tmpBuildingToBuild, tmpPositionToCheck);

					foreach (var tmpNeighbourToCheck in PathHelper.NeighbourCellList(tmpPositionToCheck, _map))
					{
						// A false check rejects this position but the search goes on with the
						// queue.
						if (tmpForesterSpecialChecked == false)
							break;

						if (BuildingHelper.CanAddBuildingAtPosition(tmpBuildingToBuild, tmpNeighbourToCheck, true))
						{
							return tmpNeighbourToCheck;
						}
					}
				}
			}


			return null;
		}

		/// <summary>
		/// Returns null for buildings that do not search the map, true when at least
		/// _minItemsToFindNearObject matching objects lie within the configured search distance,
		/// else false.
		/// </summary>
		protected bool? _isNearRequiredMapObjects(Building inBuilding, Vector2 inPositionToCheck)
		{
			if (inBuilding.Type != BuildingTypeEnum.SearchOnMap)
				return null;

			if (_map.WorldObjectPositionHelper.GetItemsOrderedByDistance((int)inPositionToCheck.x,
																		 (int)inPositionToCheck.y,
																		 null,
																		 inBuilding.SearchType,
																		 Settings.Get().SearchDistance(inBuilding)).Take(_minItemsToFindNearObject).Count() == _minItemsToFindNearObject)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Null for any type that is not a forester. A forester needs a lumberjack of this nation
		/// within squared distance 120, about 10.95 units, e.g. offset (6,8) gives 100 and passes.
		/// </summary>
		protected bool? _isForesterNearLumberjack(string inBuildingType, Vector2 inPositionToCheck)
		{
			if (inBuildingType.Contains(_foresterKey))
			{
				var tmpLumberjackBuildingList = nation.BuildingList.Where(inItem => inItem.Name.Contains(_lumberjackKey));

				foreach (var tmpLumberjack in tmpLumberjackBuildingList)
				{
					if (_calculateDistance(tmpLumberjack.Position, inPositionToCheck) < 120)
					{
						return true;
					}
				}

				return false;
			}

			return null;
		}

		/// <summary>
		/// Positions are added to the hash set when enqueued, so each one joins the queue at most
		/// once. Only valid cells with a base tile other than None are expanded, but every dequeued
		/// position is returned and checked by the caller.
		/// </summary>
		protected Vector2 _getNodeAndUpdateQueue(HashSet<Vector2> inChecked, Queue<Vector2> inCheckQueue)
		{
			Vector2 tmpCheckedPosition = inCheckQueue.Dequeue();
			if (_map.IsPositionValidCell(tmpCheckedPosition.x, tmpCheckedPosition.y) && _map.GetCell(tmpCheckedPosition).BaseTile != TileEnum.None)
			{
				foreach (var tmpNewPosition in PathHelper.NeighbourCellList_Spaced(tmpCheckedPosition, _map))
				{
					if (inChecked.Contains(tmpNewPosition) == false)
					{
						inChecked.Add(tmpNewPosition);
						inCheckQueue.Enqueue(tmpNewPosition);
					}
				}
			}

			return tmpCheckedPosition;
		}

		/// <summary>
		/// True when no listed position is closer than inMinDist; an empty list always gives true.
		/// The comparison uses squared distance.
		/// </summary>
		protected bool _noBuildingOfSameTypeNear(Vector2 inPositionToCheck, List<Vector2> inOtherBuildingsPosition, int inMinDist)
		{
			foreach (var tmpBuildingPosition in inOtherBuildingsPosition)
			{
				if (_calculateDistance(inPositionToCheck, tmpBuildingPosition) < inMinDist)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Squared Euclidean distance with no square root: (0,0) to (3,4) gives 25, not 5.
		/// </summary>
		protected static double _calculateDistance(Vector2 inPositionToCheck, Vector2 inBuildingPosition)
		{
			return Math.Pow(inBuildingPosition.x - inPositionToCheck.x, 2) + Math.Pow(inBuildingPosition.y - inPositionToCheck.y, 2);
		}

		/// <summary>
		/// Returns the first entry whose roll below _maxPressure is smaller than its pressure, or
		/// an empty string when every roll fails. Entries with pressure 0 or less never win. With
		/// lumberjack at 40 first, it wins 40% of calls and the quarry gets its 40% only from the
		/// remaining 60%.
		/// </summary>
		protected string _selectBuildingFromPressureList(List<Tuple<int, string>> inBuildingPressureList)
		{
			string tmpBuildingResult = "";
			var tmpRandom = new Random();

			foreach (var tmpCurrentPressure in inBuildingPressureList)
			{
				if (tmpRandom.Next(_maxPressure) < tmpCurrentPressure.Item1)
				{
					tmpBuildingResult = tmpCurrentPressure.Item2;
					break;
				}
			}

			return tmpBuildingResult;
		}

		/// <summary>
		/// One entry per table row in table order, including rows whose pressure is 0.
		/// </summary>
		protected List<Tuple<int, string>> _createBuildingPressureList()
		{
			var tmpPressureList = new List<Tuple<int, string>>();
			var tmpCurrentBuildings = nation.BuildingList;

			foreach (var tmpHelper in _buildMaterialBuildingList)
			{
				var tmpPressure = tmpHelper.CalculatePressure(tmpCurrentBuildings);
				tmpPressureList.Add(new Tuple<int, string>(tmpPressure, _buildingFolderKey + tmpHelper.BuildingKey));
			}

			return tmpPressureList;
		}

		/// <summary>
		/// Ignores other nations' buildings; Remove does nothing for buildings this AI did not
		/// place.
		/// </summary>
		protected void BuildingBuild_Finished(Building inBuilding)
		{
			if (inBuilding.Nation == nation)
			{
				_beeingBuildList.Remove(inBuilding);

				if (inBuilding.Name.Contains(_smallResidenceKey))
				{
					maxBuildingInProgressCount++;
				}
			}
		}

		/// <summary>
		/// Holds one building type's pressure rule: required finished buildings, a base pressure
		/// and the adjustments for existing buildings.
		/// </summary>
		protected class BuildPressureHelper
		{
			internal string BuildingKey;
			internal int ExistingMultiplier = 25;
			internal int OtherBuildingsMultiplier = 5;
			internal int MaxBuildingCount = 3;

			/// <summary>
			/// Compared with squared distance by _noBuildingOfSameTypeNear.
			/// </summary>
			internal int MinDistToSameBuilding = 300;
			internal string ItemToSearchOnMap;

			internal List<string> RequiredBuildings = new List<string>();

			protected int _basePressure;

			public BuildPressureHelper(string inBuildingKey, int inBasePressure, params string[] inRequiredBuildings)
			{
				BuildingKey = inBuildingKey;
				_basePressure = inBasePressure;
				RequiredBuildings = inRequiredBuildings.ToList();
			}

			/// <summary>
			/// Gives 0 if a required building is missing or still under construction, or if the
			/// count of this type, unfinished ones included, reached MaxBuildingCount. Otherwise
			/// base minus count times ExistingMultiplier plus all other buildings times
			/// OtherBuildingsMultiplier. Lumberjack (40, defaults 25 and 5) with one lumberjack and
			/// two other buildings: 40 - 25 + 2 * 5 = 25.
			/// </summary>
			internal int CalculatePressure(List<Building> inExistingBuildingList)
			{
				foreach (var tmpRequirement in RequiredBuildings)
				{
					if (false == inExistingBuildingList.Any(inItem => inItem.BeeingBuild == false && inItem.Name.EndsWith(tmpRequirement)))
					{
						return 0;
					}
				}

				int tmpPressure = _basePressure;

				int tmpSpecialbuildingCount = inExistingBuildingList.Count(inItem => inItem.Name.EndsWith(BuildingKey));

				if (tmpSpecialbuildingCount >= MaxBuildingCount)
				{
					return 0;
				}

				tmpPressure -= tmpSpecialbuildingCount * ExistingMultiplier;
				tmpPressure += (inExistingBuildingList.Count() - tmpSpecialbuildingCount) * OtherBuildingsMultiplier;

				return tmpPressure;
			}
		}

		#endregion private/protected
	}
}
