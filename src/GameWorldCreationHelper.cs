/*
 * Builds a new game world: fills a hex map from seeded noise, smooths isolated tiles, swaps in
 * border display tiles, scatters trees and stones, then picks spaced land start positions and
 * places each nation's starting items and NPCs around them. InitialiseWorld runs the pipeline in
 * order: GenerateMap, then SmoothOutMap, then SetBorderTiles, then AddWorldObjects, then the
 * nation placement. Smoothing and border replacement share one traversal,
 * RunActionOnTilesWithDifferentNeighbors, which applies a per-tile action wherever neighboring
 * base tiles differ. It re-queues neighbors whenever the action changes a tile's base type. Tile
 * writes go to both the map data and, when present, its BaseTileMap, so generation also runs
 * without a TileMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public static class GameWorldCreationHelper
    {
        /// <summary>
        /// Runs the whole creation pipeline with a fresh random seed. The noise factor it gets back
        /// sizes both object counts and nation spacing. The main nation always gets a start. Each
        /// AI nation gets one call of up to ten tries and is silently skipped when none succeeds,
        /// so fewer AI nations than AICount can exist.
        /// </summary>
        public static void InitialiseWorld(TileMap inWorld, GameMapInformation inMap, NewGameSettings inNewGameSettings)
        {
            int tmpWorldSeed = new Random().Next();
            float tmpPerlinNoiseFactor = GenerateMapWithNewSeed(inMap, inNewGameSettings, tmpWorldSeed);
            AddWorldObjects(inMap, tmpPerlinNoiseFactor);

            // Each entry holds a start position and the spacing radius it was chosen with, so
            // later distance checks add both radii.
            List<Tuple<Vector2, int>> tmpNationStartPositionList = new List<Tuple<Vector2, int>>();

            // determine start-position for the main-nation
            Random tmpRandom = new Random();
            // The main nation needs a start, so its search is repeated until one lands on land;
            // its larger spacing (factor / 1.6 against / 2.1 for the others) keeps computer
            // nations further from it.
            Tuple<Vector2, int> tmpMainStartPosition = null;
            while (tmpMainStartPosition == null)
                tmpMainStartPosition = GetNextNationStartPosition(tmpNationStartPositionList, inMap,
                                                                  (int)(tmpPerlinNoiseFactor / 1.6f), tmpRandom.Next);
            tmpNationStartPositionList.Add(tmpMainStartPosition);
            if (inWorld != null)
            {
                // Centers the view on the main start: half the window size minus that tile's pixel
                // position.
                inWorld.Position = OS.WindowSize / 2 - inMap.TileToPixel(tmpMainStartPosition.Item1);
            }
            _spawnNationStartData(inWorld, inMap.GetHostNation(), inMap, tmpMainStartPosition.Item1);

            // determine start-position for AI-nations
            for (int i = 0; i < inNewGameSettings.AICount; i++)
            {
                tmpMainStartPosition = GetNextNationStartPosition(tmpNationStartPositionList,
                                                                  inMap,
                                                                  (int)(tmpPerlinNoiseFactor / 2.1f),
                                                                  tmpRandom.Next);
                if (tmpMainStartPosition != null)
                {
                    tmpNationStartPositionList.Add(tmpMainStartPosition);
                    _spawnNationStartData(inWorld, inMap.AddNation(), inMap, tmpMainStartPosition.Item1);
                }
            }

            // Called only after every nation has been added and stocked.
            inMap.StartNationStatistics();
        }


        /// <summary>
        /// Generation, smoothing and border-tile replacement must run in this order: smoothing
        /// changes base tiles, and the border pass reads the final ones.
        /// </summary>
        public static float GenerateMapWithNewSeed(GameMapInformation inMap, NewGameSettings inNewGameSettings, int inNewWorldSeed)
        {
            float tmpPerlinNoiseFactor = GenerateMap(inMap, inNewGameSettings, inNewWorldSeed);
            SmoothOutMap(inMap);
            SetBorderTiles(inMap.BaseTileMap, inMap);
            return tmpPerlinNoiseFactor;
        }


        public static void AddWorldObjects(GameMapInformation inMap, float inPerlinNoiseFactor)
        {
            // Object counts scale with map area; for example a 64x64 map gives 4096 / 128 = 32, so
            // 320 trees and 128 stones.
            float tmpMapScale = inMap.Width * inMap.Height / 128f;
            TreePlantAI.PlantTrees(inMap, inMap.BaseTileMap, (int)(tmpMapScale * 10), inPerlinNoiseFactor);
            TreePlantAI.PlantStones(inMap, inMap.BaseTileMap, (int)(tmpMapScale * 4), inPerlinNoiseFactor);
        }


        public static float GenerateMap(GameMapInformation inMap, NewGameSettings inNewGameSettings, int inWorldSeed)
        {
            // The seed is stored on the map before noise filling uses it.
            inMap.Seed = inWorldSeed;
            float tmpPerlinNoiseFactor = CalculateNoiseFactor(inNewGameSettings);
            FillMapWithGrasPerlin(inMap, inWorldSeed, tmpPerlinNoiseFactor);
            return tmpPerlinNoiseFactor;
        }


        public static float CalculateNoiseFactor(NewGameSettings inNewGameSettings)
        {
            // For example a 50x50 map gives sqrt(100) * 2.5 = 25, which InitialiseWorld turns into
            // spacings of 15 for the main nation and 11 for AI nations.
            return (float)Math.Sqrt(inNewGameSettings.Width + inNewGameSettings.Height) * 2.5f;
        }


        /// <summary>
        /// Makes up to ten random attempts and returns the first land position far enough from all
        /// used starts, paired with inMinDistance; returns null when all ten fail.
        /// </summary>
        public static Tuple<Vector2, int> GetNextNationStartPosition(List<Tuple<Vector2, int>> inUsedStartPositionList, GameMapInformation inMap, int inMinDistance, Func<int, int> inNextRandomNumber)
        {
            for (int i = 0; i < 10; i++)
            {
                // With a Random.Next-style callback this picks coordinates in [BORDER, size -
                // BORDER), keeping starts ten tiles inside each edge.
                var tmpRandomX = inNextRandomNumber(inMap.Width - BORDER - BORDER) + BORDER;
                var tmpRandomY = inNextRandomNumber(inMap.Height - BORDER - BORDER) + BORDER;
                var tmpRandomPosition = new Vector2(tmpRandomX, tmpRandomY);

                bool tmpIsTooClose = false;
                foreach (var tmpPosition in inUsedStartPositionList)
                {
                    // The threshold is squared. For example, a new AI radius of 11 against the
                    // main start's 15 rejects candidates whose measure is below 26^2 = 676.
                    if (PathHelper.CalculateDistance(tmpPosition.Item1, tmpRandomPosition) < Math.Pow(inMinDistance + tmpPosition.Item2, 2))
                    {
                        tmpIsTooClose = true;
                        break;
                    }
                }

                if (!tmpIsTooClose && inMap.GetCell(tmpRandomPosition).BaseTile != TileEnum.Water)
                {
                    return new Tuple<Vector2, int>(tmpRandomPosition, inMinDistance);
                }
            }

            return null;
        }


        /// <summary>
        /// Builds the tile placement rules from the TileMapping config. Each image path they
        /// reference becomes a new tile in the TileMap's TileSet, and the callback returns that
        /// tile's id. Then the display tiles along type borders are replaced.
        /// </summary>
        public static void SetBorderTiles(TileMap inWorld, GameMapInformation inMap)
        {
            var tmpTileMappingGridDictionary = GameObjectHelper.GetDictionaryFromConfig("TileMapping", inMap.AssetLibrary);
            var tmpTilePlacement = TilePlacementHelper.GenerateFromConfig(tmpTileMappingGridDictionary,
                                     inImagePath =>
                                     {
                                         int tmpNewType = inWorld.TileSet.GetLastUnusedTileId();
                                         inWorld.TileSet.CreateTile(tmpNewType);
                                         inWorld.TileSet.TileSetTexture(tmpNewType,
                                                                            ResourceLoader.Load("res://Data/" + inImagePath) as Texture);
                                         // Every generated tile uses a fixed 36x44 region from the
                                         // top-left of its texture.
                                         inWorld.TileSet.TileSetRegion(tmpNewType, new Rect2(0, 0, 36, 44));
                                         return tmpNewType;
                                     });

            ReplaceBorderTiles(inMap, tmpTilePlacement);
        }


        /// <summary>
        /// Margin in tiles kept between nation start positions and the map edge.
        /// </summary>
        private const int BORDER = 10;

        /// <summary>
        /// For each tile on a type border, reads the base types of its neighbors and asks the
        /// placement rules for a display tile id. That id is stored as DisplayTile and written to
        /// the TileMap.
        /// </summary>
        public static void ReplaceBorderTiles(GameMapInformation inMap, TilePlacementHelper inTilePlacement)
        {
            Action<GameMapInformation, List<Vector2>, GameTileInformation> tmpActionOnChangedTile =
                (inGameMap, inNeighborList, inCell) =>
                {
                    int[] tmpSurround = new int[6]; // set default Water
                    // Slots past the neighbor count keep their default of 0.
                    for (int i = inNeighborList.Count - 1; i >= 0; i--)
                    {
                        var tmpNeighborTile = inMap.GetCell(inNeighborList[i]).BaseTile;
                        tmpSurround[i] = (int)tmpNeighborTile;
                    }

                    // The placement rules expect neighbors in a fixed clockwise order, so the list
                    // is reordered for the tile's row parity.
                    List<int> tmpReorganizedSurround = _reorganizeSurroundListForTileReplacement(inCell.y, tmpSurround);
                    var tmpNewTileId = inTilePlacement.GetNewType((int)inCell.BaseTile, tmpReorganizedSurround);
                    inCell.DisplayTile = tmpNewTileId;
                    _setTileMapCell(inMap, inCell.x, inCell.y, tmpNewTileId);
                };


            // This action never changes BaseTile, so no neighbors are re-queued. A tile can still
            // be processed more than once during the scan, each time with the same result.
            RunActionOnTilesWithDifferentNeighbors(inMap, tmpActionOnChangedTile);
        }


        /// <summary>
        /// Converts neighbor-list order into clockwise order starting at top left. Even rows take
        /// indices 4,0,2,3,5,1; odd rows take 0,4,2,3,1,5, so only the top and left-side slots swap
        /// between parities.
        /// </summary>
        private static List<int> _reorganizeSurroundListForTileReplacement(int inY, int[] inSurround)
        {
            if (inY % 2 == 0)
            {
                return new List<int>(6)
                {
                    inSurround[4],     // topLeft
                    inSurround[0],     // topRight
                    inSurround[2],     // right
                    inSurround[3],     // bottomRight
                    inSurround[5],     // bottomLeft
                    inSurround[1],     // left
                };
            }
            else
            {
                return new List<int>(6)
                {
                    inSurround[0],     // topLeft
                    inSurround[4],     // topRight
                    inSurround[2],     // right
                    inSurround[3],     // bottomRight
                    inSurround[1],     // bottomLeft
                    inSurround[5],     // left
                };
            }
        }


        /// <summary>
        /// Copies every cell's DisplayTile into the TileMap, edges included. It does nothing when
        /// there is no TileMap.
        /// </summary>
        public static void SetTileMapCells(TileMap inWorld, GameMapInformation inMap)
        {
            if (inWorld == null) return;

            for (int x = 0; x < inMap.Width; x++)
            {
                for (int y = 0; y < inMap.Height; y++)
                {
                    var tmpCell = inMap.GetCell(x, y);
                    // The grass display tile is drawn as an empty cell (-1).
                    if (tmpCell.DisplayTile == (int)TileEnum.Grass)
                    {
                        inWorld.SetCell(x, y, -1);
                    }
                    else
                    {
                        inWorld.SetCell(x, y, tmpCell.DisplayTile);
                    }
                }
            }
        }


        /// <summary>
        /// Places a nation's 19 start entries (eleven item stacks and eight NPCs) by breadth-first
        /// search outward from its start tile. Each entry goes on the next tile in that order that
        /// passes _placeItemIfPossible. Entry order matters because the list is consumed from the
        /// front.
        /// </summary>
        private static void _spawnNationStartData(TileMap inWorld
                                , Nation inNation
                                , GameMapInformation inMap
                                , Vector2 inPosition)
        {
            List<Action<TileMap, Nation, GameMapInformation, Vector2>> tmpAddList =
                new List<Action<TileMap, Nation, GameMapInformation, Vector2>>();
            tmpAddList.Add(_addStoneItemStack);
            tmpAddList.Add(_addBeamStack);
            tmpAddList.Add(_addMalletItemStack);
            tmpAddList.Add(_addStoneItemStack);
            tmpAddList.Add(_addBeamStack);
            tmpAddList.Add(_addBreadItemStack);
            tmpAddList.Add(_addWheatItemStack);
            tmpAddList.Add(_addSwordItemStack);
            tmpAddList.Add(_addSpearItemStack);
            tmpAddList.Add(_addStoneItemStack);
            tmpAddList.Add(_addBeamStack);
            tmpAddList.Add(_addNpc);
            tmpAddList.Add(_addNpc);
            tmpAddList.Add(_addNpcWithPickaxe);
            tmpAddList.Add(_addNpc);
            tmpAddList.Add(_addNpcWithAxe);
            tmpAddList.Add(_addNpc);
            tmpAddList.Add(_addNpcWithSaw);
            tmpAddList.Add(_addNpc);

            // Stores a copy of the position as the nation's start.
            inNation.StartPos = new Vector2(inPosition);
            HashSet<Vector2> tmpChecked = new HashSet<Vector2>();
            Queue<Vector2> tmpToCheck = new Queue<Vector2>();
            tmpToCheck.Enqueue(inPosition);
            tmpChecked.Add(tmpToCheck.Peek());
            while (tmpToCheck.Count > 0)
            {
                // The search stops once every entry is placed. If the queue runs dry first, the
                // remaining entries are never placed.
                if (tmpAddList.Count == 0) break;

                var tmpPosition = tmpToCheck.Dequeue();
                // ToList takes the filtered neighbors before the loop adds any of them to
                // tmpChecked.
                foreach (var tmpItem in PathHelper.NeighbourCellList(tmpPosition, inMap)
                                                  .Where(inItem => !tmpChecked.Contains(inItem))
                                                  .ToList())
                {
                    // This check, not the filter, is what keeps a position queued only once if it
                    // appears twice in the same list.
                    if (!tmpChecked.Contains(tmpItem))
                    {
                        tmpChecked.Add(tmpItem);
                        tmpToCheck.Enqueue(tmpItem);
                    }
                }

                // The dequeued tile is tried only after its neighbors are queued, so a rejected
                // tile still extends the search.
                _placeItemIfPossible(inWorld, inNation, inMap, tmpPosition, tmpAddList);
            }
        }


        /// <summary>
        /// A tile is used only if it and all its neighbors are traversable. On success the first
        /// pending entry is removed and run, so at most one entry lands per tile.
        /// </summary>
        private static void _placeItemIfPossible(TileMap inWorld, 
                                                 Nation inNation,
                                                 GameMapInformation inMap,
                                                 Vector2 inPosition,
                                                 List<Action<TileMap, Nation, GameMapInformation, Vector2>> inAddList)
        {
            if (!inMap.GetCell(inPosition).CanTraverse())
            {
                return;
            }

            if (PathHelper.NeighbourCellList(inPosition, inMap).Any(inItem => !inMap.GetCell(inItem).CanTraverse()))
            {
                return;
            }

            var tmpAdd = inAddList[0];
            inAddList.RemoveAt(0);
            tmpAdd(inWorld, inNation, inMap, inPosition);
        }


        private static void _addNpc(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            inMap.AddNPC((int)inPosition.x, (int)inPosition.y, inNation, NpcTypeEnum.Porter);
        }


        /// <summary>
        /// Worker NPCs differ only in the icon name set on them.
        /// </summary>
        private static void _addNpcWithPickaxe(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            var tmpNpcSlime = _addWorkerNpcWithoutItem(inNation, inPosition);
            ObjectLoadHelper.SetSlimeWorkerTypeIcon("Pickaxe", tmpNpcSlime);
        }


        private static void _addNpcWithAxe(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            var tmpNpcSlime = _addWorkerNpcWithoutItem(inNation, inPosition);
            ObjectLoadHelper.SetSlimeWorkerTypeIcon("Axe", tmpNpcSlime);
        }


        private static void _addNpcWithSaw(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            var tmpNpcSlime = _addWorkerNpcWithoutItem(inNation, inPosition);
            ObjectLoadHelper.SetSlimeWorkerTypeIcon("Saw", tmpNpcSlime);
        }


        /// <summary>
        /// Creates the NPC as a porter through the nation's own map, then changes its type to
        /// worker.
        /// </summary>
        private static NPCSlime _addWorkerNpcWithoutItem(Nation inNation, Vector2 inPosition)
        {
            var tmpNpcSlime = inNation.Map.AddNPC((int)inPosition.x, (int)inPosition.y, inNation, NpcTypeEnum.Porter);
            tmpNpcSlime.Type = NpcTypeEnum.Worker;
            return tmpNpcSlime;
        }


        private static void _addMalletItemStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            _addItemStack(inWorld, inNation, inMap, inPosition, "Mallet", 3);
        }


        private static void _addSwordItemStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            _addItemStack(inWorld, inNation, inMap, inPosition, "Sword", 3);
        }


        private static void _addSpearItemStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            _addItemStack(inWorld, inNation, inMap, inPosition, "Spear", 3);
        }


        private static void _addStoneItemStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            _addItemStack(inWorld, inNation, inMap, inPosition, "Rock", 5);
        }


        private static void _addBreadItemStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            _addItemStack(inWorld, inNation, inMap, inPosition, "Bread", 5);
        }


        private static void _addWheatItemStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            _addItemStack(inWorld, inNation, inMap, inPosition, "Wheat", 5);
        }


        private static void _addBeamStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition)
        {
            _addItemStack(inWorld, inNation, inMap, inPosition, "Beam", 6);
        }


        /// <summary>
        /// Creates one item object holding the whole amount and places it on the cell. A sprite is
        /// created at the tile's pixel position, using the truncated coordinates, and refreshed.
        /// </summary>
        private static void _addItemStack(TileMap inWorld, Nation inNation, GameMapInformation inMap, Vector2 inPosition, String inItemName, int inAmount)
        {
            var tmpItem = ObjectLoadHelper.GetItem(inItemName, inNation);
            tmpItem.Count = inAmount;
            // The created event fires once per unit, all with the same item object; for example
            // Beam fires six times.
            for(int i = 0; i < inAmount; i++) GameEventHandler.Get().ItemCreated(tmpItem);
            inMap.GetCell(inPosition).ItemStack = tmpItem;
            var tmpTargetPixelPosition = inMap.TileToPixel(new Vector2((int)inPosition.x,(int)inPosition.y));
            tmpItem.DisplaySprite = SpriteHelper.CreateSprite((int)tmpTargetPixelPosition.x,(int)tmpTargetPixelPosition.y, tmpItem,inWorld);
            tmpItem.UpdateDisplaySprite();
        }


        /// <summary>
        /// Sets the noise seed, then classifies each interior cell. Cells on the outer ring are not
        /// written here. The noise is sampled at coordinates divided by the noise factor, so larger
        /// maps get broader features.
        /// </summary>
        public static void FillMapWithGrasPerlin(GameMapInformation inMap, int inSeed, float inPerlinNoiseFactor)
        {
            Noise.Seed = inSeed;
            for (int x = 1; x < inMap.Width - 1; x++)
            {
                var tmpWidthBorderHeightOffset = _calculateBorderHeightOffset(x, inMap.Width);

                for (int y = 1; y < inMap.Height - 1; y++)
                {
                    var tmpHeightBorderHeightOffset = _calculateBorderHeightOffset(y, inMap.Height);
                    var tmpBaseGenerateValue = Noise.Generate(x / inPerlinNoiseFactor, y / inPerlinNoiseFactor);
                    // The smaller of the two edge offsets is used, so the nearest edge decides.
                    // For example, on a 50-wide map, at x = 5 the offset is 0.25, and noise 0.6
                    // gives 0.85, which is grass. At x = 1 the offset is -0.19, so noise 0.9 gives
                    // 0.71, which is water.
                    var tmpValue = Math.Min(tmpWidthBorderHeightOffset, tmpHeightBorderHeightOffset) + tmpBaseGenerateValue;
                    TileEnum tmpNewType = TileEnum.Water;
                    // Ore needs strong noise and enough distance from the edge. Grass needs noise
                    // above -0.8 and a combined value above 0.8. Everything else stays water.
                    if (tmpBaseGenerateValue > 0.7f && tmpValue > 1.2f)
                    {
                        tmpNewType = TileEnum.Ore;
                    }
                    else if (tmpBaseGenerateValue > -0.8f && tmpValue > 0.8f)
                    {
                        tmpNewType = TileEnum.Grass;
                    }

                    inMap.GetCell(x, y).BaseTile = tmpNewType;
                    _setTileMapCell(inMap, x, y, (int)tmpNewType);
                }
            }
        }


        /// <summary>
        /// Rises by 0.11 per tile from the nearer edge and starts at -0.3. For example, with max
        /// 50: value 1 gives -0.19, and value 25 gives 2.45.
        /// </summary>
        private static float _calculateBorderHeightOffset(int inCurrentValue, int inMaxValue)
        {
            const float ratioPerTile = .11f; 
            return Math.Min(inCurrentValue * ratioPerTile, (inMaxValue - inCurrentValue) * ratioPerTile) - 0.3f;
        }


        private static void _setTileMapCell(GameMapInformation inMap, int inX, int inY, int inTileType)
        {
            // The null-conditional call lets map data be generated without a TileMap.
            inMap.BaseTileMap?.SetCell(inX, inY, inTileType);
        }


        public static void SmoothOutMap(GameMapInformation inMap)
        {
            RunActionOnTilesWithDifferentNeighbors(inMap, _checkSingleTileForSmoothing);
        }


        /// <summary>
        /// Recolors a tile whose neighbors are mostly one other type. Neighbors that match the tile
        /// are ignored, and repeated types are kept so they can be counted. Fewer than four
        /// differing neighbors means no change.
        /// </summary>
        private static void _checkSingleTileForSmoothing(GameMapInformation inMap, List<Vector2> inNeighborList, GameTileInformation inCell)
        {
            List<TileEnum> tmpUniqueNeighbors = new List<TileEnum>(6);
            for (int i = inNeighborList.Count - 1; i >= 0; i--)
            {
                var tmpNeighborTile = inMap.GetCell(inNeighborList[i]).BaseTile;
                if (tmpNeighborTile != inCell.BaseTile)
                {
                    tmpUniqueNeighbors.Add(tmpNeighborTile);
                }
            }

            if (tmpUniqueNeighbors.Count < 4) return;

            // Needs at least four neighbors of one type. With six neighbors, at most one type can
            // qualify. For example, a grass tile with four water, one ore and one grass neighbor
            // becomes water. With three water and two ore, it stays unchanged.
            var tmpResultGroup = tmpUniqueNeighbors.GroupBy(inItem => inItem)
                                                  .Where(inItem => inItem.Count() > 3)
                                                  .FirstOrDefault();
            if (tmpResultGroup != null)
            {
                inCell.BaseTile = tmpResultGroup.Key;
                // No display tile is set before the border pass, so DisplayTile gives the new base
                // tile here; the border pass later overwrites display tiles for changed areas.
                _setTileMapCell(inMap, inCell.x, inCell.y, inCell.DisplayTile);
            }
        }


        

        /// <summary>
        /// First scans rows 0 to Height-2, comparing each cell with its right and lower neighbors,
        /// and runs the action on both sides of every mismatch. Then it drains a queue of neighbors
        /// of any tile whose base type the action changed. That queue repeats until no action
        /// changes a tile, so smoothing can spread across the map.
        /// </summary>
        public static void RunActionOnTilesWithDifferentNeighbors(GameMapInformation inMap,
                                                           Action<GameMapInformation, List<Vector2>, GameTileInformation> inActionOnTile)
        {
            Queue<Vector2> tmpUpdateQueue = new Queue<Vector2>();

            for (int y = 0; y < inMap.Height - 1; y++)
            {
                // Odd rows also check column 0, which the inner loop skips.
                if (y % 2 == 1)
                {
                    AddTileToEditableIfChangeExists(inMap, inActionOnTile, tmpUpdateQueue, 0, y);
                }
                for (int x = 1; x < inMap.Width - 1; x++)
                {
                    AddTileToEditableIfChangeExists(inMap, inActionOnTile, tmpUpdateQueue, x, y);
                }
            }

            while (tmpUpdateQueue.Count > 0)
            {
                var tmpPosition = tmpUpdateQueue.Dequeue();
                GameTileInformation tmpCell = inMap.GetCell(tmpPosition);
                _runActionOnTileAndUpdateQueue(inMap, inActionOnTile, tmpUpdateQueue, (int)tmpPosition.x, (int)tmpPosition.y, tmpCell);
            }
        }


        /// <summary>
        /// Runs the action on each of the three right and lower cells whose base type differs from
        /// this cell. If any differed, it also runs the action on this cell.
        /// </summary>
        public static void AddTileToEditableIfChangeExists(GameMapInformation inMap,
                                                    Action<GameMapInformation, List<Vector2>, GameTileInformation> inActionOnTile,
                                                    Queue<Vector2> inUpdateQueue,
                                                    int inX, int inY)
        {
            var tmpCell = inMap.GetCell(inX, inY);
            TileEnum tmpCurrentTileType = tmpCell.BaseTile;
            var tmpChangedBefore = false;

            // The base type compared against is read before any action runs, so all three
            // comparisons use the same value.
            var tmpNeighborCells = PathHelper.GetRightAndBottomCells(inMap, inX, inY);
            tmpChangedBefore = _checkReverseBorderCell(inMap, inActionOnTile, inUpdateQueue, tmpCurrentTileType, tmpChangedBefore, tmpNeighborCells.Item1);
            tmpChangedBefore = _checkReverseBorderCell(inMap, inActionOnTile, inUpdateQueue, tmpCurrentTileType, tmpChangedBefore, tmpNeighborCells.Item2);
            tmpChangedBefore = _checkReverseBorderCell(inMap, inActionOnTile, inUpdateQueue, tmpCurrentTileType, tmpChangedBefore, tmpNeighborCells.Item3);

            if (tmpChangedBefore)
            {
                _runActionOnTileAndUpdateQueue(inMap, inActionOnTile, inUpdateQueue, inX, inY, tmpCell);
            }
        }


        /// <summary>
        /// Runs the action on a neighbor whose base type differs from the given one. It returns
        /// true if this or an earlier check found a difference.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool _checkReverseBorderCell(GameMapInformation inMap, Action<GameMapInformation, List<Vector2>, GameTileInformation> inActionOnTile, Queue<Vector2> inUpdateQueue, TileEnum inCurrentTileType, bool inChangedBefore,
                                             GameTileInformation inCell)
        {
            if (inCurrentTileType != inCell.BaseTile)
            {
                inChangedBefore = true;
                _runActionOnTileAndUpdateQueue(inMap, inActionOnTile, inUpdateQueue, inCell.x, inCell.y, inCell);
            }

            return inChangedBefore;
        }


        /// <summary>
        /// The neighbor list is built once and used both by the action and, if the base type
        /// changed, as the positions to re-queue.
        /// </summary>
        private static void _runActionOnTileAndUpdateQueue(GameMapInformation inMap, Action<GameMapInformation, List<Vector2>, GameTileInformation> inActionOnTile, Queue<Vector2> inUpdateQueue, int inX, int inY,
                                                    GameTileInformation inCell)
        {
            TileEnum tmpCurrentType = inCell.BaseTile;
            var tmpNeighborCells = PathHelper.NeighbourCellList(new Vector2(inX, inY), inMap);

            inActionOnTile(inMap, tmpNeighborCells, inCell);

            if (tmpCurrentType != inCell.BaseTile)
            {
                foreach (var tmpNeighborCell in tmpNeighborCells)
                {
                    inUpdateQueue.Enqueue(tmpNeighborCell);
                }
            }
        }
    }
}
