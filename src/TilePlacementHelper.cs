/*
 * Chooses a replacement tile id from a tile's base type and the types of its six neighbours. Rules
 * come from a config whose "Mapping" section maps single characters to type numbers and whose
 * "Tiles" section maps tile names to a "<six chars>_<base char>" pattern. Each tile is registered
 * through a callback that returns its tile-map id. A lookup takes the first rule, in insertion
 * order, whose base and all six neighbours match exactly, or else returns the input type.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace HexagonGameProject.Data.Code
{
    public class TilePlacementHelper
    {
        /// <summary>
        /// Holds one rule list per base type, so base type numbers must be 0 to 3 or indexing
        /// throws.
        /// </summary>
        private List<TilePlacementInfo>[] _tileInfoList = new List<TilePlacementInfo>[4]
        {
            new List<TilePlacementInfo>(),
            new List<TilePlacementInfo>(),
            new List<TilePlacementInfo>(),
            new List<TilePlacementInfo>()
        };

        public void AddTile(List<int> inSurroundList, int inTileNumber, int inBaseTileNumber)
        {
            _tileInfoList[inBaseTileNumber].Add(new TilePlacementInfo(inSurroundList, inTileNumber, inBaseTileNumber));
        }

        public int GetNewType(int inType, List<int> inSurroundingTypes)
        {
            // A null list also fails here, because its Count is null and null != 6.
            if (inSurroundingTypes?.Count != 6)
            {
                throw new ArgumentException("Wront count of surrounding Type List: " + inSurroundingTypes?.Count);
            }

            TilePlacementInfo tmpInfo = _tileInfoList[inType]
                .FirstOrDefault(inItem => inItem.IsMatch(inType, inSurroundingTypes));

            if (tmpInfo != null)
            {
                return tmpInfo.TileNumber;
            }

            return inType;
        }

        public static TilePlacementHelper GenerateFromConfig(Dictionary<string, Dictionary<string, string>> inConfiguration, Func<string, int> inAddTileToTileMap)
        {
            TilePlacementHelper tmpPlacementHelper = new TilePlacementHelper();

            if (inConfiguration.TryGetValue("Mapping", out Dictionary<string, string> tmpMapping))
            {
                // Only the first character of each mapping key counts. Example: with a=0 and b=1,
                // the pattern "aaabbb_a" gives neighbours [0,0,0,1,1,1] and base 0. The Select is
                // deferred, so each character lookup re-parses the mapping values.
                IEnumerable<Tuple<char, int>> tmpMappingTuple = tmpMapping.Select(inItem =>
                    new Tuple<char, int>(inItem.Key[0], Int32.Parse(inItem.Value)));

                // Once a "Mapping" section exists, "Tiles" is required; indexing a missing section
                // throws.
                List<KeyValuePair<string, string>> tmpTilesDataList = inConfiguration["Tiles"].ToList();
                foreach (KeyValuePair<string, string> tmpInfo in tmpTilesDataList)
                {
                    string[] tmpValueStringArray = tmpInfo.Value.Split('_');
                    List<int> tmpInfoList = tmpValueStringArray[0].Select(inItem => _getNumberForChar(inItem, tmpMappingTuple))
                        .ToList();

                    // The callback runs once per tile entry, in the section's order.
                    int tmpTileId = inAddTileToTileMap(tmpInfo.Key);

                    // A pattern without "_" throws IndexOutOfRangeException. A character that is
                    // missing from the mapping makes First throw InvalidOperationException.
                    tmpPlacementHelper.AddTile(tmpInfoList, tmpTileId, _getNumberForChar(tmpValueStringArray[1][0], tmpMappingTuple));
                }
            }

            return tmpPlacementHelper;
        }

        private static int _getNumberForChar(char inItem, IEnumerable<Tuple<char, int>> inMappingTuple)
        {
            return inMappingTuple.First(inTuple => inTuple.Item1 == inItem)
                .Item2;
        }


        private class TilePlacementInfo
        {
            private List<int> _surroundList;
            internal int TileNumber;
            internal int BaseTileNumber;

            internal TilePlacementInfo(List<int> inSurroundList, int inTileNumber, int inBaseTileNumber)
            {
                _surroundList = inSurroundList;
                TileNumber = inTileNumber;
                BaseTileNumber = inBaseTileNumber;
            }

            /// <summary>
            /// A rule matches only when the base type is equal and all six neighbours are equal in
            /// the same order, so the neighbour order in the config must match the caller's order.
            /// </summary>
            internal bool IsMatch(int inBaseTile, List<int> inListToCompare)
            {
                if (inBaseTile != BaseTileNumber)
                {
                    return false;
                }

                if (inListToCompare.Count != 6)
                {
                    return false;
                }

                for (var i = 0; i < inListToCompare.Count; i++)
                {
                    if (inListToCompare[i] != _surroundList[i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
