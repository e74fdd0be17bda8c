/*
 * Turns a named config into a Building and answers placement questions about it. FromConfig reads
 * a sectioned string dictionary, taken from the map's asset library when one is set and from
 * GameObjectHelper's static cache otherwise. It fills the building's position, action, visual and
 * production fields, its construction state, its item placement slots and its blocked footprint
 * cells. CanAddBuildingAtPosition moves the building to a candidate position and tests map cells
 * around it. CalculateBuildingBorderCellList derives the ring around the footprint that FromConfig
 * loaded, and CalculatePossibleItemPositions picks spaced, usable cells from that ring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code {
    public static class BuildingHelper {
        public const string
            Build = "Build";

        /// <summary>
        /// Missing keys fall back to each getter's default: a config with no action section gives a
        /// SearchOnMap building searching for Tree with work range 12. The Build section with a
        /// numeric BuildTime must exist, because the material list and float.Parse read it
        /// unconditionally. inState only changes anything when it is New, and then only with a
        /// positive build time.
        /// </summary>
        public static Building FromConfig(string inConfig, GameMapInformation inMap, NewBuildingState inState = NewBuildingState.New) {
            var tmpBuilding = new Building(inMap);
            var tmpConfig = inMap.AssetLibrary?.GetDictionaryFromConfig(inConfig) ?? GameObjectHelper.GetDictionaryFromConfig(inConfig);

            tmpBuilding.OffsetX = tmpConfig.GetIntFromConfig("position", "OffsetX");
            tmpBuilding.OffsetY = tmpConfig.GetIntFromConfig("position", "OffsetY");
            tmpBuilding.BuildTile = tmpConfig.GetEnumFromConfig("position", "TileType", TileEnum.Grass);

            tmpBuilding.Type = tmpConfig.GetEnumFromConfig("action", "Type", BuildingTypeEnum.SearchOnMap);
            tmpBuilding.SearchType = tmpConfig.GetStringFromConfig("action", "SearchType", "Tree");
            tmpBuilding.CreateType = tmpConfig.GetStringFromConfig("action", "CreateType");
            tmpBuilding.WorkRange = tmpConfig.GetIntFromConfig("action", "WorkRange", 12);

            // Scale is stored as the reciprocal of the config value: Scale 2 gives 0.5, and the
            // default 1 stays 1.
            tmpBuilding.Scale = 1f / tmpConfig.GetFloatFromConfig("visuals", "Scale", 1f);
            var baseTexture = tmpConfig.GetStringFromConfig("visuals", "BaseTexture");

            tmpBuilding.FlagOffsetX = tmpConfig.GetIntFromConfig("visuals", "FlagOffsetX", 10);
            tmpBuilding.FlagOffsetY = tmpConfig.GetIntFromConfig("visuals", "FlagOffsetY", 30);

            if (!string.IsNullOrEmpty(baseTexture)) {
                tmpBuilding.BaseTexture = ResourceLoader.Load("res://Data/" + baseTexture) as Texture;
            }

            tmpBuilding.Name = inConfig;
            if (!string.IsNullOrEmpty(tmpConfig.GetStringFromConfig("action", "Production"))) {
                tmpBuilding.Production = new ProductionProcessList(tmpConfig.GetStringFromConfig("action", "Production"));
            }

            _loadBuildingState(tmpBuilding, tmpConfig, inState);
            _loadBuildingItemPlacementPositions(tmpBuilding, tmpConfig);

            _loadBuildingTileSize(tmpBuilding, tmpConfig);

            return tmpBuilding;
        }

        /// <summary>
        /// Each position key starting with Size holds "row,a,b" and adds the cells (i, row) for
        /// every i from max(a,b) down to min(a,b). For example, "2,-1,1" adds (1,2), (0,2) and
        /// (-1,2). Several Size keys build a multi-row footprint, and a missing position section
        /// adds nothing. A value with fewer than three numbers makes the indexing throw.
        /// </summary>
        private static void _loadBuildingTileSize(Building inBuilding, Dictionary<string, Dictionary<string, string>> inConfig) {
            if (inConfig.TryGetValue("position", out var positionSection)) {
                foreach (var keyValuePair in positionSection.Where(inItem => inItem.Key.StartsWith("Size"))) {
                    var sizeList = keyValuePair.Value.Split(',').Select(inItem => int.Parse(inItem)).ToList();

                    for (var i = Math.Max(sizeList[1], sizeList[2]); i >= Math.Min(sizeList[1], sizeList[2]); i--) {
                        inBuilding.BlockedPositionVectorList.Add(new Vector2(i, sizeList[0]));
                    }
                }
            }
        }

        /// <summary>
        /// The material list is parsed even when no state is created. Only a New building with a
        /// BuildTime above zero gets a BeeingBuildState holding those materials and that time;
        /// otherwise its state is left as it is.
        /// </summary>
        private static void _loadBuildingState(Building inBuilding, Dictionary<string, Dictionary<string, string>> inConfig, NewBuildingState inState) {
            var materialList = LoadBuildingMaterialList(inBuilding, inConfig);
            var tmpBuildTime = float.Parse(inConfig.GetStringFromConfig(Build, "BuildTime"));

            if (tmpBuildTime > 0 && inState == NewBuildingState.New) {
                var buildState = new BeeingBuildState(inBuilding, materialList, tmpBuildTime);
                inBuilding.SetCurrentState(buildState);
            }
        }

        /// <summary>
        /// Every Build key starting with Require holds a production-process string, and only its
        /// first resource is used. The resource name selects the item for the building's nation,
        /// from the asset library or ObjectLoadHelper. The resource amount becomes that item's
        /// MaxCount, so the list records how many of each item construction needs.
        /// </summary>
        public static List<Item> LoadBuildingMaterialList(Building inBuilding, Dictionary<string, Dictionary<string, string>> inConfig) {
            var materialList = new List<Item>();
            // A missing Build section leaves buildSection null and the next line throws, so every
            // building config needs one.
            inConfig.TryGetValue(Build, out var buildSection);
            var tmpResourceList = buildSection.Keys.Where(inItem => inItem.StartsWith("Require")).ToList();

            foreach (var tmpRequireKeyString in tmpResourceList) {
                var tmpProductionProcess = new ProductionProcess(inConfig.GetStringFromConfig(Build, tmpRequireKeyString));
                var tmpRequiredItem = inBuilding.Map.AssetLibrary?.GetItem(tmpProductionProcess.RequiredResources()[0].Item1, inBuilding.Nation) ?? ObjectLoadHelper.GetItem(tmpProductionProcess.RequiredResources()[0].Item1, inBuilding.Nation);
                tmpRequiredItem.MaxCount = tmpProductionProcess.RequiredResources()[0].Item2;
                materialList.Add(tmpRequiredItem);
            }

            return materialList;
        }

        /// <summary>
        /// Each top-level section whose name starts with ItemPlacement becomes one slot. The
        /// offsets default to 0 and must fit in a short. Access falls back to the enum default when
        /// Type is empty. The slot's capacity is copied from the item's MaxCount.
        /// </summary>
        private static void _loadBuildingItemPlacementPositions(Building inBuilding, Dictionary<string, Dictionary<string, string>> inConfig) {
            var tmpItemPlacementList = inConfig.Keys.Where(inItem => inItem.StartsWith("ItemPlacement")).ToList();

            foreach (var tmpItemPlacement in tmpItemPlacementList) {
                var tmpBuildingItemPosition = new BuildingItemPosition {
                    ItemType = inConfig.GetStringFromConfig(tmpItemPlacement, "Item"),
                    OffsetX = short.Parse(inConfig.GetStringFromConfig(tmpItemPlacement, "OffsetX", "0")),
                    OffsetY = short.Parse(inConfig.GetStringFromConfig(tmpItemPlacement, "OffsetY", "0")),
                    Access = inConfig.GetEnumFromConfig<InOutEnum>(tmpItemPlacement, "Type")
                };
                tmpBuildingItemPosition.MaxRequiredItemCount = inBuilding.Map.AssetLibrary?.GetItem(tmpBuildingItemPosition.ItemType, inBuilding.Nation).MaxCount
                                                               ?? ObjectLoadHelper.GetItem(tmpBuildingItemPosition.ItemType, inBuilding.Nation).MaxCount;

                inBuilding.ItemPlacementList.Add(tmpBuildingItemPosition);
            }
        }

        /// <summary>
        /// Position is assigned first because the cell lookup resolves offsets relative to it, and
        /// it stays set even when the result is false. Footprint cells must exist, match BuildTile
        /// and be traversable. With inCheckFullPosition, the surrounding cells only need to exist
        /// and be traversable. The first failing cell returns false.
        /// </summary>
        public static bool CanAddBuildingAtPosition(Building inBuildingType, Vector2 inPosition, bool inCheckFullPosition = true) {
            inBuildingType.Position = inPosition;

            var tmpNeededPositions = inBuildingType.Map.Cache.GetBuildingBlockedPositionVectorList(inBuildingType);
            for (var i = tmpNeededPositions.Count - 1; i >= 0; i--) {
                var tmpTile = _getCellForPosition(inBuildingType, tmpNeededPositions[i]);

                if (tmpTile == null || tmpTile.BaseTile != inBuildingType.BuildTile || !tmpTile.CanTraverse()) {
                    return false;
                }
            }

            if (inCheckFullPosition) {
                var tmpEmptyNeededPositions = inBuildingType.Map.Cache.GetBuildingSurroundingBlockListForEmptySpace(inBuildingType);

                for (var i = tmpEmptyNeededPositions.Count - 1; i >= 0; i--) {
                    var tmpTile = _getCellForPosition(inBuildingType, tmpEmptyNeededPositions[i]);

                    if (tmpTile == null || !tmpTile.CanTraverse()) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for offsets that land outside the map, which both checks in
        /// CanAddBuildingAtPosition treat as a failure.
        /// </summary>
        private static GameTileInformation _getCellForPosition(Building inBuildingType, Vector2 inVector) {
            var tmpLookupVector = inBuildingType.GetRelativePositionToBuilding(inVector);
            
            if (!inBuildingType.Map.IsPositionValidCell(tmpLookupVector.x, tmpLookupVector.y)) {
                return null;
            }

            return inBuildingType.Map.GetCell(tmpLookupVector);
        }

        /// <summary>
        /// The sequence is lazy: the map and the item locks are read only while the caller
        /// enumerates. Border cells are visited from the highest y row down, left to right within a
        /// row. A cell is yielded if it is traversable, not locked for adding to a pile, and not a
        /// neighbour of an earlier yielded cell, since each yielded cell puts its neighbours on the
        /// spacing list.
        /// </summary>
        public static IEnumerable<Vector2> CalculatePossibleItemPositions(Building inBuilding) {
            var tmpBorderList = CalculateBuildingBorderCellList(inBuilding).OrderByDescending(inItem => inItem.y).ThenBy(inItem => inItem.x).ToList();
            var tmpBorderSpacing = new List<Vector2>();

            foreach (var tmpBorder in tmpBorderList) {
                if (!tmpBorderSpacing.Contains(tmpBorder) && inBuilding.Map.GetCell(tmpBorder).CanTraverse() && !inBuilding.Map.ItemLockHelper.IsItemLocked(tmpBorder, ItemLockEnum.AddItemToPile)) {
                    yield return tmpBorder;

                    tmpBorderSpacing.AddRange(tmpBorder.NeighbourCellList_NoMapBoundary());
                }
            }
        }

        /// <summary>
        /// Collects, in map coordinates, the direct neighbours of each footprint cell that are
        /// neither footprint cells nor already collected. The result is the one-cell ring around
        /// the building, with no duplicates.
        /// </summary>
        public static List<Vector2> CalculateBuildingBorderCellList(Building inBuilding) {
            List<Vector2> tmpBuildingBorderCellList = new List<Vector2>();
            List<Vector2> tmpBuildingPositionCellList = inBuilding.BlockedPositionVectorList.Select(inItem => inBuilding.GetRelativePositionToBuilding(inItem)).ToList();

            foreach (Vector2 tmpBuildingPositionCell in tmpBuildingPositionCellList) {
                Vector2[] tmpNeighbourCellArray = tmpBuildingPositionCell.NeighbourCellList_NoMapBoundary();

                // only the first 6 cell around are relevant
                for (int i = 5; i >= 0; i--) {
                    if (!tmpBuildingBorderCellList.Contains(tmpNeighbourCellArray[i]) && !tmpBuildingPositionCellList.Contains(tmpNeighbourCellArray[i])) {
                        tmpBuildingBorderCellList.Add(tmpNeighbourCellArray[i]);
                    }
                }
            }

            return tmpBuildingBorderCellList;
        }
    }
}
