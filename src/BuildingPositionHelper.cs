/*
 * Queries the inherited position list of buildings for one nation.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code {
    public class BuildingPositionHelper : PositionHelper<Building> {
        /// <summary>
        /// Returns the nation's active, unpaused buildings that still miss items, with construction
        /// sites first. OrderBy puts false before true and is stable, so the remaining order is
        /// kept.
        /// </summary>
        public IEnumerable<Building> GetBuildingsWithItemRequest(Nation inNation) {
            return _dataList.Where(inItem => inItem.Object.Nation == inNation)
                            .Select(inItem => inItem.Object)
                            .Where(inItem => !inItem.IsMarkedToDelete && !inItem.IsPaused)
                            .Where(inItem => inItem.MissingItemList().Count > 0)
                            .OrderBy(inItem => inItem.Type != BuildingTypeEnum.BeeingBuild);
        }
        
        /// <summary>
        /// Returns the nation's unpaused construction sites, nearest first, with the position
        /// truncated to whole cells.
        /// </summary>
        public IEnumerable<Building> GetBuildingsInConstruction(Nation inNation, Vector2 inPosition) {
            return GetItemsOrderedByDistance((int) inPosition.x, (int) inPosition.y, inNation).Where(inItem => inItem.Object.Type == BuildingTypeEnum.BeeingBuild).Select(inItem => inItem.Object).Where(inItem => !inItem.IsPaused);
        }
    }
}
