/*
 * Models one placed building on the hex map and the state machine that drives it. Each frame
 * Process advances a GameAction chain, which it picks from the building type when none is set.
 * Item placement offsets are resolved against the building's position through the stagger-aware
 * GetRelativePositionToBuilding. Cells reached this way hold the input and output stacks that
 * AddItem fills, that MissingItemList and AvailableProduct inspect, and that porters are
 * dispatched to serve. TearDown releases map cells, visitors, scene node, nation and worker, and
 * refunds part of the construction materials as new piles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class Building : GameObject, IClickInformation, IVisitableByNpc
    {
        public GameMapInformation Map;
        public Vector2 Position;
        public BuildingControl BuildingNode;
        public BuildingTypeEnum Type;
        public string SearchType;
        public string CreateType;
        public ProductionProcessList Production;
        public int WorkRange;
        public int BuildingId;
        public int FlagOffsetX { get; set; }
        public int FlagOffsetY { get; set; }
        public bool IsPaused;

        public NPCSlime AssociatedSlime { get; set; }

        public List<BuildingItemPosition> ItemPlacementList = new List<BuildingItemPosition>();
        public List<Vector2> BlockedPositionVectorList = new List<Vector2>();

        public TileEnum BuildTile = TileEnum.Grass;

        /// <summary>
        /// The active state. It is replaced by whatever Process or Abort returns, so a chain can
        /// advance or end by handing back a different action.
        /// </summary>
        private GameAction _currentState;
        private bool _isMarkedToDelete;
        private VisitableByNpc _npcVisitor = new VisitableByNpc();
        /// <summary>
        /// Every item consumed during construction. _dropMaterialFromDemolition reads it to work
        /// out the refund on demolition.
        /// </summary>
        private List<Item> _usedItemList = new List<Item>();

        public Building(GameMapInformation inMap)
        {
            Map = inMap;
        }

        /// <summary>
        /// Returns null as soon as any output cell holds a full stack, so production stalls until
        /// porters empty it. Otherwise it builds a string array from SelectMultiple over each
        /// non-empty input's item type and stack count, and Production.CanProduce picks a process
        /// from it.
        /// </summary>
        public ProductionProcess AvailableProduct()
        {
            if (ItemPlacementList
                    .Where(inItem => inItem.Access == InOutEnum.Output)
                    .Where(inItem => _getItemPositionCell(inItem).ItemStack?.IsFull() ?? false)
                    .Count() > 0)
            {
                return null;
            }
            string[] tmpAvailableItemList = GetInputItems()
                .SelectMultiple(inItem => inItem.ItemType, inItem => _getItemPositionCell(inItem).ItemStack.Count)
                .ToArray();
            return Production.CanProduce(tmpAvailableItemList);
        }

        /// <summary>
        /// Only input positions whose cell stack exists and has a count above zero, so callers may
        /// dereference ItemStack on every result.
        /// </summary>
        public IEnumerable<BuildingItemPosition> GetInputItems()
        {
            return ItemPlacementList
                    .Where(inItem => inItem.Access == InOutEnum.Input)
                    .Where(inItem => (_getItemPositionCell(inItem).ItemStack?.Count ?? 0) > 0);
        }

        /// <summary>
        /// A null stack counts as not full. The result is true only when every output cell holds a
        /// full stack, and also when there are no output positions at all.
        /// </summary>
        public bool IsFull()
        {
            return ItemPlacementList
                    .Where(inItem => inItem.Access == InOutEnum.Output)
                    .Where(inItem => _getItemPositionCell(inItem).ItemStack?.IsFull() != true).Count() == 0;
        }

        /// <summary>
        /// Compares truncated cell coordinates. It returns a fresh template of the first matching
        /// placement's item with Count 0, not the stack actually on the cell. It returns null when
        /// no placement maps to that cell.
        /// </summary>
        public Item ItemAtPosition(int inX, int inY)
        {
            foreach (BuildingItemPosition buildingItemPosition in ItemPlacementList)
            {
                Vector2 vectorPos = GetItemPositionCellVector(buildingItemPosition);
                if ((int)vectorPos.x == inX && (int)vectorPos.y == inY)
                {
                    // Looks in the map's asset library first and falls back to ObjectLoadHelper
                    // when that yields null.
                    Item item = Map.AssetLibrary.GetItem(buildingItemPosition.ItemType, Nation) ?? ObjectLoadHelper.GetItem(buildingItemPosition.ItemType, Nation);
                    item.Count = 0;
                    if (buildingItemPosition.Access == InOutEnum.Input)
                    {
                        // Only input positions cap MaxCount at the placement's required count;
                        // outputs keep the template's own maximum.
                        item.MaxCount = buildingItemPosition.MaxRequiredItemCount;
                    }
                    return item;
                }
            }

            return null;
        }

        public void SetCurrentState(BuildingAction inState)
        {
            _currentState = inState;
        }

        public void AbortCurrentAction()
        {
            _currentState = _currentState.Abort();
        }

        public BeeingBuildState ConstructionState { get { return _currentState as BeeingBuildState; } }

        /// <summary>
        /// Lazily picks the initial chain when no state exists; Process then returns the state to
        /// use next frame.
        /// </summary>
        public void Process(float inDelta)
        {
            if (_currentState == null)
            {
                if (Type == BuildingTypeEnum.Residence)
                {
                    // Residences spawn slimes five times, the first after 0.5 and each later one
                    // after 3, and then settle into the operational state.
                    _currentState = new SpawnSlimeState(this, Map, 0.5f)
                        .Then(new SpawnSlimeState(this, Map, 3f), true)
                        .Then(new SpawnSlimeState(this, Map, 3f), true)
                        .Then(new SpawnSlimeState(this, Map, 3f), true)
                        .Then(new SpawnSlimeState(this, Map, 3f), true)
                        .Then(new OperationalState(this), true);
                }
                else if (Type == BuildingTypeEnum.Consume)
                {
                    _currentState = new ConsumeState(this);
                }
                else if (Type == BuildingTypeEnum.Education)
                {
                    _currentState = new OperationalState(this);
                }
                else
                {
                    // Any other type first searches for a worker NPC and only then becomes
                    // operational.
                    _currentState = new SearchForNpcState(this, Map).Then(new OperationalState(this), true);
                }
            }
            _currentState = _currentState.Process(inDelta);
        }

        public Vector2 GetPlacementPositionForItem(string inItemType)
        {
            // First throws InvalidOperationException when no placement has that item type.
            var tmpItemPosition = ItemPlacementList.First(inItem => inItem.ItemType == inItemType);
            return GetItemPositionCellVector(tmpItemPosition);
        }

        /// <summary>
        /// Returns null when the cell is not one of the building's item positions. Callers can tell
        /// an input cell from an output cell from the result.
        /// </summary>
        public InOutEnum? TypeForItemPosition(Vector2 inPositionToCheck)
        {
            foreach (BuildingItemPosition buildingItemPosition in ItemPlacementList)
            {
                if (GetItemPositionCellVector(buildingItemPosition) == inPositionToCheck)
                {
                    return buildingItemPosition.Access;
                }
            }
            return null;
        }

        public List<string> MissingItemList()
        {
            // An input is listed only while its cell is not locked for adding to the pile and its
            // required count is set and above zero (a null count compares false). Its stack must
            // also be missing or not yet full. Each qualifying position contributes its item type
            // once, so a type used by two positions can appear twice.
            return ItemPlacementList.Where(inItem => inItem.Access == InOutEnum.Input)
                                    .Where(inItem =>
                                    {
                                        Item addedItem = _getItemPositionCell(inItem).ItemStack;
                                        if (!Map.ItemLockHelper.IsItemLocked(
                                            GetItemPositionCellVector(inItem),
                                            ItemLockEnum.AddItemToPile))
                                        {
                                            if (inItem.MaxRequiredItemCount > 0)
                                            {
                                                return addedItem == null || !addedItem.IsFull();
                                            }
                                        }
                                        return false;
                                    })
                                    .Select(inItem => inItem.ItemType)
                                    .ToList();
        }

        public bool CanWork()
        {
            // Looks only at the first placement, so the list must hold at least one entry. Work is
            // allowed while that cell is empty or its count is below the length of the item's
            // pile.
            BuildingItemPosition tmpItem = ItemPlacementList[0];
            GameTileInformation tmpCell = _getItemPositionCell(tmpItem);
            if (tmpCell.ItemStack == null || tmpCell.ItemStack.Count < tmpCell.ItemStack.ItemPile.Count)
            {
                return true;
            }
            return false;
        }

        public bool AddItem(Item inItem)
        {
            // Returns false for a null item or a full stack. An item type with no matching
            // placement is logged and still reports true.
            if (inItem == null)
            {
                return false;
            }
            BuildingItemPosition tmpInCell = ItemPlacementList.FirstOrDefault(inPlace => inPlace.ItemType == inItem.Name);
            if (tmpInCell == null)
            {
                GameEventHandler.Get().Log("WrongItemPlaced: " + inItem.Name + " at " + Name, null);
                return true;
            }
            GameTileInformation tmpCell = _getItemPositionCell(tmpInCell);
            if (tmpCell.ItemStack == null)
            {
                // The first unit on an empty cell becomes a clone whose maximum comes from the
                // placement, or from the item itself when the placement leaves it null. It also
                // gets its own sprite at the cell's pixel position.
                tmpCell.ItemStack = inItem.Clone();
                tmpCell.ItemStack.MaxCount = tmpInCell.MaxRequiredItemCount ?? tmpCell.ItemStack.MaxCount;
                Vector2 tmpPixelPosition = Map.TileToPixel(GetItemPositionCellVector(tmpInCell));
                SetDisplaySpriteForItem(tmpCell, tmpPixelPosition);
            }
            else
            {
                if (tmpCell.ItemStack.IsFull())
                {
                    GameEventHandler.Get().Log("Cannot Add Item to Stack, Stack Full: " + inItem.Name, null);
                    return false;
                }
                tmpCell.ItemStack.Count++;
            }
            tmpCell.ItemStack.UpdateDisplaySprite();
            // Subscribers receive the item that was passed in, not the clone now stored on the
            // cell.
            ItemAddedToBuildingAction?.Invoke(inItem);

            if (tmpInCell.Access == InOutEnum.Output)
            {
                // Porters are summoned only while an output stack holds fewer than 3 units after
                // the add: at counts 1 and 2, but not from 3 onward.
                if (tmpCell.ItemStack.Count < 3)
                {
                    FindNearPorterToTransportMaterialFromBuilding();
                }
            }

            return true;
        }

        public void FindNearPorterToTransportMaterialFromBuilding()
        {
            // Tries at most 3 idle porters. A porter gets the action only when planning yields a
            // walk to a map tile; any other result leaves it idle.
            foreach (var idlePorter in Nation.GetIdlePorterToTransport().Take(3))
            {
                var porterAction = new NPCPorterAction(Map, idlePorter);

                var buildingAndPositionToTransport = porterAction.FindNextItemToTransport();

                if (buildingAndPositionToTransport != null)
                {
                    GameAction action = porterAction.StartTransportItemToBuilding(buildingAndPositionToTransport);
                    if (action is GoToMapTileAction)
                    {
                        idlePorter.SetNewAction(action);
                    }
                }
            }
        }

        public String GetWorkerItemTypeString()
        {
            return GameObjectHelper.GetStringFromConfig(GameObjectHelper.GetDictionaryFromConfig(Name, Map.AssetLibrary), "visuals", "NpcIcon", "");
        }

        /// <summary>
        /// Walks up to 7 idle porters, always aiming at the first missing item type. A type is not
        /// removed when a porter is dispatched, so several porters may go for the same one.
        /// </summary>
        public void FindNearPorterToTransportMaterialToBuilding()
        {
            var missingItems = MissingItemList();

            foreach (var idlePorter in Nation.GetIdlePorterToTransport().Take(7))
            {
                if (missingItems.Count == 0)
                {
                    return;
                }
                string itemForSearch = missingItems[0];

                // The last node of the returned path is taken as the cell where the found item
                // lies.
                List<Vector2> itemPath = PathHelper.FindNearestReachableItemOfType(idlePorter, itemForSearch, Map);

                if (itemPath != null)
                {
                    GameAction action = new NPCPorterAction(Map, idlePorter).StartTransportItemToBuilding(
                        new Tuple<Building, Vector2?, string>(this, itemPath[itemPath.Count - 1], itemForSearch));

                    if (action is GoToMapTileAction)
                    {
                        idlePorter.SetNewAction(action);
                    }
                }
                else
                {
                    // With no reachable item of this type, the type is dropped and the loop moves
                    // to the next porter; the current porter is not retried with the next type.
                    missingItems.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Without a scene node nothing is drawn and the stack keeps its previous sprite reference.
        /// The sprite is attached to the building node's parent, not to the building node.
        /// </summary>
        public void SetDisplaySpriteForItem(GameTileInformation inCell, Vector2 inPixelPos)
        {
            if (BuildingNode != null)
            {
                Sprite sprite = SpriteHelper.CreateSprite((int)inPixelPos.x, (int)inPixelPos.y, inCell.ItemStack, BuildingNode.GetParent());
                inCell.ItemStack.DisplaySprite = sprite;
            }
        }

        public bool IsMarkedToDelete {
            get { return _isMarkedToDelete; }
            set
            {
                // Aborts the current action only on an actual change, so setting the same value
                // twice does not abort twice.
                if (_isMarkedToDelete != value)
                {
                    _isMarkedToDelete = value;
                    AbortCurrentAction();
                }
            }
        }

        public List<string> ClickInformation
        {
            get
            {
                // The heading shows the localized last segment of the '/'-separated Name plus the
                // owning nation's name in bold markup.
                List<string> tmpStringList = new List<String>
                {
                    "[b]" + Settings.Get().GetLanguageText(Name.Split('/').Last(), null) + " " +
                    Settings.Get().GetLanguageText("from", null) +
                    " " + this.Nation.NameText + "[/b]",
                    "",
                };

                if (BeeingBuild)
                {
                    tmpStringList.Add("[b]" + Settings.Get().GetLanguageText("BeeingBuildMaterialTitle", null) + "[/b]");
                    tmpStringList.Add(string.Join("\n",
                        MissingItemList()
                            .Select(inItem => " * " + Settings.Get().GetLanguageText(inItem, null))));

                    var tmpState = _currentState as BeeingBuildState;

                    tmpStringList.Add("[b]" + Settings.Get().GetLanguageText("BuildProgress", null) + "[/b]");
                    tmpStringList.Add(tmpState.Progress ?? "");
                }
                else if (this.Production != null)
                {
                    // Buildings with no input placements show no material list. Otherwise it lists
                    // each required resource of every process once, sorted by name.
                    if (ItemPlacementList.Count(inItem => inItem.Access == InOutEnum.Input) > 0)
                    {
                        tmpStringList.Add("[b]" + Settings.Get().GetLanguageText("BuildingMaterialTitle", null) + "[/b]");
                        tmpStringList.Add(string.Join("\n",
                            Production.ProcessList
                            .SelectMany(inItem => inItem.RequiredResources())
                            .Select(inItem => inItem.Item1)
                            .Distinct()
                            .OrderBy(inItem => inItem)
                            .Select(inItem => " * " + Settings.Get().GetLanguageText(inItem, null))));
                    }
                }

                tmpStringList.Add("Status: ");
                // The status line is chosen in this order: construction (active, short of
                // material, or waiting for builders), residence, no worker assigned, produce
                // building with nothing producible, otherwise running with the worker's current
                // task.
                if (BeeingBuild)
                {
                    var tmpState = _currentState as BeeingBuildState;
                    if (tmpState.IsBeeingBuild)
                    {
                        tmpStringList.Add("Gebäude wird gebaut");
                    }
                    else if (!tmpState.HasMaterial())
                    {
                        tmpStringList.Add("Warten auf Baumaterial");
                    }
                    else
                    {
                        tmpStringList.Add("Warten auf Bauarbeiter");
                    }
                }
                else if (Type == BuildingTypeEnum.Residence)
                {
                    tmpStringList.Add("Haus");
                }
                else if (AssociatedSlime == null)
                {
                    tmpStringList.Add("Warten auf Arbeiter");
                }
                else
                {
                    if (Type == BuildingTypeEnum.Produce && AvailableProduct() == null)
                    {
                        tmpStringList.Add("Arbeiter wartet auf Materialtransport");
                    }
                    else
                    {
                        tmpStringList.Add("Laufend " + AssociatedSlime.CurrentWorkTask());
                    }
                }

                return tmpStringList;
            }
        }

        public bool BeeingBuild { get { return _currentState is BeeingBuildState; } }

        private GameTileInformation _getItemPositionCell(BuildingItemPosition inItemPosition)
        {
            return Map.GetCell(GetItemPositionCellVector(inItemPosition));
        }

        public Vector2 GetItemPositionCellVector(BuildingItemPosition inItemPosition)
        {
            return GetRelativePositionToBuilding(inItemPosition.OffsetX, inItemPosition.OffsetY);
        }

        public Vector2 GetRelativePositionToBuilding(Vector2 inRelativePosition)
        {
            return GetRelativePositionToBuilding(inRelativePosition.x, inRelativePosition.y);
        }

        /// <summary>
        /// Hex rows are staggered. When the target row is even and the offset crosses an odd number
        /// of rows, x shifts one further right. Example: building at (4,3), offset (1,1), gives
        /// target row 4, so the result is (6,4). Building at (4,2) with the same offset gives row
        /// 3, no shift, so the result is (5,3).
        /// </summary>
        public Vector2 GetRelativePositionToBuilding(float inX, float inY)
        {
            int additional = 0;
            if ((Position.y + inY) % 2 == 0 && inY % 2 != 0)
            {
                additional++;
            }
            return new Vector2(Position.x + inX + additional, Position.y + inY);
        }

        /// <summary>
        /// Same stagger rule as GetRelativePositionToBuilding. It returns null instead of indexing
        /// the map when the resulting cell is outside the map.
        /// </summary>
        public GameTileInformation GetRelativePositionedCellToBuilding(float inX, float inY)
        {
            int additional = 0;
            float yPosition = (Position.y + inY);
            if (yPosition % 2 == 0 && inY % 2 != 0)
            {
                additional++;
            }
            float xPosition = (Position.x + inX + additional);
            if (!Map.IsPositionValidCell(xPosition, yPosition))
            {
                return null;
            }
            return Map.GetCell((int)xPosition, (int)yPosition);
        }

        public Vector2 GetAbsolutePositionToBuilding(Vector2 inRelativePosition)
        {
            int additional = 0;
            // Takes an absolute cell: reverses the stagger shift of GetRelativePositionToBuilding by
            // subtracting one where that adds one.
            if (inRelativePosition.y % 2 == 0 && (inRelativePosition.y - Position.y) % 2 != 0)
            {
                additional--;
            }
            return new Vector2((-Position.x + inRelativePosition.x + additional), (-Position.y + inRelativePosition.y));
        }

        public void AddItemUsedToBuild(Item inItem)
        {
            _usedItemList.Add(inItem);
        }

        /// <summary>
        /// Order matters: visitors stop and item positions are cleared first, and blocked cells
        /// lose their building reference. Only then are materials dropped around the position and
        /// the node, nation and position-helper entries removed. The assigned worker is aborted and
        /// unlinked last.
        /// </summary>
        public void TearDown()
        {
            StopAllVisits();

            ItemPlacementList.Clear();
            foreach (Vector2 relativePosition in BlockedPositionVectorList)
            {
                Map.GetCell(GetRelativePositionToBuilding(relativePosition)).BuildingObject = null;
            }
            _dropMaterialFromDemolition();

            _removeBuildingFromAllReferences();

            Nation.RemoveBuilding(this);

            if (AssociatedSlime != null)
            {
                AssociatedSlime.AbortCurrentAction();
                AssociatedSlime.AssociatedBuilding = null;
            }
        }

        private void _removeBuildingFromAllReferences()
        {
            BuildingNode?.QueueFree();
            BuildingNode = null;
            Nation.RemoveBuilding(this);
            Map.BuildingPositionHelper.RemovePositionedItem((int)Position.x, (int)Position.y);
        }

        private void _dropMaterialFromDemolition()
        {
            // Groups used items by name and converts each count into a refund. Beam keeps
            // ceil(n/3), so 4 gives 2. Rock keeps ceil(2n/3) - 1, so 3 gives 1 and 1 gives 0.
            // Every other item keeps floor(n/2), so 5 gives 2.
            var groupedItemCount = _usedItemList
                .GroupBy(inItem => inItem.Name)
                .Select(inItem => new Tuple<Item, int>(inItem.First(), inItem.Count()))
                .Where(inItem => inItem.Item2 > 0)
                .Select(inItem =>
                {
                    int tmpCount = inItem.Item2;
                    if (inItem.Item1.Name == "Beam")
                    {
                        tmpCount = (int)Math.Ceiling((decimal)tmpCount / 3);
                    }
                    else if (inItem.Item1.Name == "Rock")
                    {
                        tmpCount = (int)Math.Ceiling((decimal)tmpCount * 2 / 3) - 1;
                    }
                    else
                    {
                        tmpCount = (int)Math.Floor((decimal)tmpCount / 2);
                    }
                    return new Tuple<Item, int>(inItem.Item1, tmpCount);
                });

                // The refund query is lazy and is evaluated as this loop enumerates it.
                foreach (Tuple<Item, int> groupedItem in groupedItemCount)
            {
                int itemStackCount = groupedItem.Item1.ItemPile.Count;
                int maxItemCount = groupedItem.Item2;

                while (maxItemCount > 0)
                {
                    // Each new pile is placed on an empty spot found from the building's position
                    // with the argument 20. When none is found, the rest of that item type is
                    // lost.
                    Tuple<Vector2, List<Vector2>> freeSpace = PathHelper.FindEmptySpotToDropItem(Map, Position, 20);
                    if (freeSpace == null)
                    {
                        break;
                    }
                    GameTileInformation target = Map.GetCell(freeSpace.Item1);
                    Item newItem = groupedItem.Item1.Clone();
                    newItem.Nation = Nation;
                    // A dropped pile may grow to the full length of the item's pile. The inner
                    // loop keeps adding units until the pile is full or the refund is spent,
                    // raising ItemCreated for each unit.
                    newItem.MaxCount = newItem.ItemPile.Count;
                    target.ItemStack = newItem;

                    SetDisplaySpriteForItem(target, Map.TileToPixel(freeSpace.Item1));
                    GameEventHandler.Get().ItemCreated(target.ItemStack);
                    maxItemCount--;
                    while (maxItemCount > 0)
                    {
                        if (target.ItemStack.IsFull())
                        {
                            break;
                        }
                        else
                        {
                            target.ItemStack.Count++;
                            GameEventHandler.Get().ItemCreated(target.ItemStack);
                        }
                        maxItemCount--;
                    }
                    target.ItemStack.UpdateDisplaySprite();
                }
            }
        }

        public void AddVisitor(INpcSlime inNpc)
        {
            _npcVisitor.AddVisitor(inNpc);
        }

        public void RemoveVisitor(INpcSlime inNpc)
        {
            _npcVisitor.RemoveVisitor(inNpc);
        }

        public void StopAllVisits()
        {
            _npcVisitor.StopAllVisits();
        }

        public BuildingSaveState GetSaveState()
        {
            return new BuildingSaveState()
            {
                BuildingId = BuildingId,
                Name = Name,
                NationId = Nation.NationId,
                AssociatedNpcId = AssociatedSlime?.NpcId,
                X = (int)Position.x,
                Y = (int)Position.y,
                IsPaused = IsPaused,
                IsMarkedToDelete = _isMarkedToDelete
            };
        }

        /// <summary>
        /// Restores the delete flag directly rather than through IsMarkedToDelete, so loading does
        /// not abort a state.
        /// </summary>
        public void SetSaveState(BuildingSaveState inSaveState)
        {
            Position = new Vector2(inSaveState.X, inSaveState.Y);
            BuildingId = inSaveState.BuildingId;
            IsPaused = inSaveState.IsPaused;
            _isMarkedToDelete = inSaveState.IsMarkedToDelete;
        }

        /// <summary>
        /// Raised by AddItem after each successful placement, with the original item.
        /// </summary>
        public Action<Item> ItemAddedToBuildingAction;
    }
}
