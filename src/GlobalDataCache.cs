/*
 * Memoizes per-building placement geometry, built from config and item placements, plus per-tile
 * bit arrays, so each one is computed once per key. Blocked cells come from config "Size" ranges
 * and item offsets. The surrounding empty-space cells are derived from those blocked cells, and
 * GetBuildingPositionData bundles both results. Nothing is ever evicted, and each call returns the
 * same cached list instance, so any change to a returned list is seen by every later caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class GlobalDataCache
    {
        /// <summary>
        /// Keyed by build tile and block index, not by building, so all buildings with the same
        /// BuildTile share one array.
        /// </summary>
        private Dictionary<BinarySquareIndex, long[]> _binarySquareDictionary = 
            new Dictionary<BinarySquareIndex, long[]>();
        
        private Dictionary<string, Model.BuildingBlockPositionData> _buildingBlockPositionDataDictionary = 
            new Dictionary<string, Model.BuildingBlockPositionData>();
        private Dictionary<string, List<Vector2>> _buildingSpaceDictionary = 
            new Dictionary<string, List<Vector2>>();
        private Dictionary<string, List<Vector2>> _buildingBlockedPositionDictionary = 
            new Dictionary<string, List<Vector2>>();
        
        public Model.BuildingBlockPositionData GetBuildingPositionData(Building inBuildingType)
        {
            if (_buildingBlockPositionDataDictionary.TryGetValue(inBuildingType.Name, out var tmpData))
                return tmpData;
            var tmpNewData = new Model.BuildingBlockPositionData(GetBuildingBlockedPositionVectorList(inBuildingType),
                GetBuildingSurroundingBlockListForEmptySpace(inBuildingType));
            _buildingBlockPositionDataDictionary.Add(inBuildingType.Name, tmpNewData);
            return tmpNewData;
        }

        public List<Vector2> GetBuildingBlockedPositionVectorList(Building inBuildingType, Dictionary<string, Dictionary<string, string>> inConfigDictionary = null)
        {
            // Once a name is cached, that list is returned even if a different inConfigDictionary
            // is passed, so the argument only matters on the first call.
            if (_buildingBlockedPositionDictionary.TryGetValue(inBuildingType.Name, out var tmpList)
            )
                return tmpList;
            tmpList = new List<Vector2>();
            // The config comes from the argument, then the map's asset library, then
            // GameObjectHelper. Only the "position" section is read.
            if ((inConfigDictionary 
                 ?? inBuildingType.Map.AssetLibrary?.GetDictionaryFromConfig(inBuildingType.Name) 
                 ?? GameObjectHelper.GetDictionaryFromConfig(inBuildingType.Name)
                ).TryGetValue("position", out var tmpConfigDictionary))
                foreach (var tmpItem in tmpConfigDictionary.Where(inItem => inItem.Key.StartsWith("Size")))
                {
                    // Each Size value is "y,a,b", and every x from the larger of a and b down to
                    // the smaller is blocked at that y. For example, "3,1,4" adds
                    // (4,3),(3,3),(2,3),(1,3). Non-integer parts make int.Parse throw, and fewer
                    // than three parts throw an index error.
                    var tmpValueList = tmpItem.Value.Split(new[] {','}).Select(inItem => int.Parse(inItem)).ToList();
                    for (var i = Math.Max(tmpValueList[1], tmpValueList[2]); i >= Math.Min(tmpValueList[1], tmpValueList[2]); i--)
                    {
                        tmpList.Add(new Vector2(i, tmpValueList[0]));
                    }
                }

            // Item placement offsets are appended unless they are already present.
            foreach (var tmpItem in inBuildingType.ItemPlacementList)
            {
                var tmpPosition = new Vector2(tmpItem.OffsetX, tmpItem.OffsetY);
                if(tmpList.Any(inItem => inItem == tmpPosition))
                    continue;
                tmpList.Add(tmpPosition);
            }
            _buildingBlockedPositionDictionary.Add(inBuildingType.Name, tmpList);
            
            return tmpList;
        }

        public List<Vector2> GetBuildingSurroundingBlockListForEmptySpace(Building inBuildingType)
        {
            if (_buildingSpaceDictionary.TryGetValue(inBuildingType.Name, out var tmpList)
            )
                return tmpList;
            tmpList = new List<Vector2>();
            var tmpBlockedList = GetBuildingBlockedPositionVectorList(inBuildingType);
            // Max throws on an empty sequence, so this needs at least one blocked cell.
            var tmpInfo = new GameMapInformation((int) tmpBlockedList.Max(inItem => inItem.x) + 7,
                (int) tmpBlockedList.Max(inItem => inItem.y) + 7, "");

            var tmpOffset = new Vector2(0, 0);
            // Walks the blocked cells in reverse, adding each neighbour once after translating it
            // back by the running offset.
            for (var i = tmpBlockedList.Count-1; i >= 0; i--)
            {
                var tmpItem = tmpBlockedList[i] + tmpOffset;
                
                // A negative cell shifts the offset by (2,2) and retries the same index, since i++
                // cancels the loop's i--. The offset stays in force for all remaining cells. For
                // example, (-3,0) becomes (-1,2), then (1,4), and its neighbours are stored minus
                // (4,4).
                if (tmpItem.x < 0 || tmpItem.y < 0)
                {
                    tmpOffset += new Vector2(2, 2);
                    i++;
                    continue;
                }
                
                foreach (var tmpNeighbor in PathHelper.NeighbourCellList_NoMapBoundary(tmpItem))
                {
                    if(tmpList.Any(inItem => tmpNeighbor - tmpOffset == inItem))
                        continue;
                    tmpList.Add(tmpNeighbor - tmpOffset);
                }
            }

            // Neighbours of item offsets are added without any shift.
            foreach (var tmpItem in inBuildingType.ItemPlacementList)
            {
                foreach (var tmpNeighbor in PathHelper.NeighbourCellList_NoMapBoundary(new Vector2(tmpItem.OffsetX, tmpItem.OffsetY)))
                {
                    if(tmpList.Any(inItem => tmpNeighbor == inItem))
                        continue;
                    tmpList.Add(tmpNeighbor);
                }
            }

            // Blocked cells are removed last, so only free surrounding cells remain. Because the
            // list holds no duplicates, one Remove per cell is enough.
            foreach (var tmpInfoItem in tmpBlockedList)
            {
                tmpList.Remove(tmpInfoItem);
            }
            _buildingSpaceDictionary.Add(inBuildingType.Name, tmpList);

            return tmpList;
        }

        public long[] GetTileTypedBinarySquare(Building inBuildingInfo, Vector2 inPosition)
        {
            // Floors the position to a block index. For example, with a block size of 8, (19,5)
            // gives index (2,0), and the array is built from origin (16,0).
            var tmpInnerPosition = inPosition / Model.BuildingBlockPositionData.ArrayBlockListSize;
            tmpInnerPosition = new Vector2((float)Math.Floor(tmpInnerPosition.x), (float)Math.Floor(tmpInnerPosition.y));
            var tmpIndex = new BinarySquareIndex(inBuildingInfo.BuildTile, tmpInnerPosition);
            if (!_binarySquareDictionary.TryGetValue(tmpIndex, out var tmpArray))
            {
                var tmpPosition = tmpInnerPosition * Model.BuildingBlockPositionData.ArrayBlockListSize;
                tmpArray = DisplayBuildingBuildPositions_Bitshift.CreateLongHelpArray((int) tmpPosition.x, (int) tmpPosition.y, inBuildingInfo,
                    inCell => inCell.BaseTile == inBuildingInfo.BuildTile);
                _binarySquareDictionary.Add(tmpIndex, tmpArray);
            }

            return tmpArray;
        }
    }
}
