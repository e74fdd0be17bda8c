/*
 * Finds this nation's boulder-searching buildings that have no boulder in range and flags them for
 * removal. A building is flagged only after failing two checks in a row, with a five-unit wait
 * between checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code
{
	public class TearDownBuildingAI : AIAction
	{
		private List<Building> _buildingsWithoutWork = new List<Building>();
		private GameMapInformation _map;

		public TearDownBuildingAI(Nation inNation, GameMapInformation inMap) : base(inNation)
		{
			_map = inMap;
		}

		public override GameAction Process(float inDelta)
		{
			_tearDownBuildingsWithoutMaterialInRange();

			return new WaitAction(5).Then(this);
		}

		private void _tearDownBuildingsWithoutMaterialInRange()
		{
			foreach (var tmpBuilding in nation.BuildingList)
			{
				if (tmpBuilding.Type == BuildingTypeEnum.SearchOnMap &&
				tmpBuilding.SearchType == "Boulder")
				{
					_handleBuildingHasNothingToDo(tmpBuilding);
				}
			}
		}

		/// <summary>
		/// First failed search records the building; a second consecutive failure removes it from
		/// the record and sets IsMarkedToDelete. A successful search clears the record so the count
		/// starts again.
		/// </summary>
		private void _handleBuildingHasNothingToDo(Building inBuilding)
		{
			if (PathHelper.FindNearestTileWithObject(inBuilding.Position, _map, inBuilding.SearchType, nation, Settings.Get().SearchDistance(inBuilding)) == null)
			{
				if (_buildingsWithoutWork.Contains(inBuilding))
				{
					_buildingsWithoutWork.Remove(inBuilding);
					inBuilding.IsMarkedToDelete = true;
				}
				else
				{
					_buildingsWithoutWork.Add(inBuilding);
				}
			}
			else
			{
				if (_buildingsWithoutWork.Count > 0)
				{
					_buildingsWithoutWork.Remove(inBuilding);
				}
			}
		}
	}
}
