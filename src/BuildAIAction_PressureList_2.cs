/*
 * Same construction AI with a different pressure table; only the list of building rules is
 * replaced, so selection, placement and the in-progress limit work as in the base class.
 */
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code
{
	public class BuildAIAction_PressureList_2 : BuildAIAction_PressureList
	{
		/// <summary>
		/// The quarry comes first here, so it gets the first roll while the lumberjack has had its
		/// turn only after ten other types. The temple also needs a finished weaponsmith.
		/// Residence, wheat farm, toolsmith, temple and weaponsmith keep the default cap of three,
		/// and the forester has no cap of four.
		/// </summary>
		protected override List<BuildPressureHelper> _buildMaterialBuildingList { get; } = new List<BuildPressureHelper>()
		{
			new BuildPressureHelper(_quarryKey, 40) {ExistingMultiplier = 35, MaxBuildingCount = 4},
			new BuildPressureHelper(_smallResidenceKey, 0),
			new BuildPressureHelper(_wheatfarmKey, -15, _ironMineKey) {ExistingMultiplier = 30},
			new BuildPressureHelper(_bakeryKey, -15, _ironMineKey) {ExistingMultiplier = 70, MaxBuildingCount = 2},
			new BuildPressureHelper(_ironMineKey, 10, _sawmillKey, _lumberjackKey) {MinDistToSameBuilding = 9, MaxBuildingCount = 4},
			new BuildPressureHelper(_smelterKey, 35, _ironMineKey, _quarryKey, _foresterKey) {OtherBuildingsMultiplier = 2, ExistingMultiplier = 12, MaxBuildingCount = 2},
			new BuildPressureHelper(_toolSmithKey, -25, _ironMineKey) {ExistingMultiplier = 90},
			new BuildPressureHelper(_templeSmallKey, 15, _ironMineKey, _quarryKey, _foresterKey, _weaponSmithKey) {OtherBuildingsMultiplier = 1, ExistingMultiplier = 20},
			new BuildPressureHelper(_weaponSmithKey, -35, _smelterKey) {ExistingMultiplier = 40},
			new BuildPressureHelper(_lumberjackKey, 40) {MaxBuildingCount = 4},
			new BuildPressureHelper(_sawmillKey, 30) {ExistingMultiplier = 35, MaxBuildingCount = 3},
			new BuildPressureHelper(_foresterKey, 10) {OtherBuildingsMultiplier = 3}
		};

		public BuildAIAction_PressureList_2(Nation inNation, GameMapInformation inMap) : base(inNation, inMap)
		{
		}
	}
}
