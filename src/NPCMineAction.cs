/*
 * Runs a mining worker in a loop. MineHelper counts mining tries against food eaten, and each
 * NPCMineAction either feeds the NPC, mines once, or waits. It then queues a fresh NPCMineAction
 * that shares the same MineHelper, so the counts carry over. A mining try enters the building and
 * waits; with even odds it then creates and places the building's item, and otherwise it only
 * plays a wiggle.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class MineHelper
    {
        /// <summary>
        /// Deliveries since the last meal; once this reaches TriesPerFood, the NPC needs food.
        /// </summary>
        public int DeliveredSinceLastFood = 0;
        /// <summary>
        /// Starts at 0, so NeedsFood is true until a meal sets it from the product amount.
        /// </summary>
        public int TriesPerFood = 0;
        public bool CanMine() { return TriesWithoutFood > 0 || DeliveredSinceLastFood < TriesPerFood;  }
        public bool NeedsFood() { return DeliveredSinceLastFood >= TriesPerFood; }
        public void FoodEaten() { DeliveredSinceLastFood = 0; }
        /// <summary>
        /// While hungry, each try spends one of TriesWithoutFood. With TriesPerFood 3, the three
        /// tries after a meal count as deliveries; unfed, the next seven use up the hungry budget,
        /// after which CanMine is false.
        /// </summary>
        public void Mined() { if (NeedsFood()) { TriesWithoutFood--; } else { DeliveredSinceLastFood++; } }
        public int TriesWithoutFood = 7;
    }

    public class NPCMineAction : NPCAction
    {
        private GameMapInformation _map;
        private Building _building;
        private MineHelper _mineHelper;

        public NPCMineAction(INpcSlime inSlime, GameMapInformation inMap, Building inBuilding, MineHelper inMineHelper) : base(inSlime)
        {
            _map = inMap;
            _building = inBuilding;
            _mineHelper = inMineHelper ?? new MineHelper();
        }

        public override GameAction Process(float inDelta)
        {
            if (_building.IsMarkedToDelete)
            {
                return new NPCPorterAction(_map, npc);
            }

            if (_building.IsFull() || _building.IsPaused)
            {
                return _getWaitAction();
            }

            if (_mineHelper.NeedsFood())
            {
                ProductionProcess tmpProcess = _building.AvailableProduct();
                // Without a product to eat, the NPC keeps mining on its hungry budget instead.
                if (tmpProcess != null)
                {
                    List<Tuple<string, int>> tmpResources = tmpProcess.RequiredResources();
                    // The amount of the first product sets how many tries one meal allows.
                    _mineHelper.TriesPerFood = tmpProcess.Produce()[0].Item2;
                    return new WaitAction(0.5f).Then(ActionHelper.PickupAndUseItem(tmpResources[0].Item1, npc, _building), false).Then(new EventAction(() => { _mineHelper.FoodEaten(); }), true).Then(new NPCEntersBuilding(npc), true)
                        .Then(new NPCMineAction(npc, _map, _building, _mineHelper), true);
                }
            }

            if (!_mineHelper.CanMine())
            {
                return _getWaitAction();
            }

            float tmpChanceToFindItemOnMap = 0.5f;
            // A new Random is created on each call; a roll below 0.5 yields an item.
            var tmpRand = new Random().NextDouble();

            if (tmpChanceToFindItemOnMap > tmpRand)
            {
                return new WaitAction(0.3f).Then(new NPCEntersBuilding(npc), true).Then(new WaitActionWithBuildingPaused(npc.AssociatedBuilding, 3), true)
                    .Then(new EventAction(() => { _mineHelper.Mined(); }), true)
                    .Then(new NPCCreateItemAction(npc, _building.CreateType), true).Then(new NPCLeavesBuilding(npc), true).Then(new WaitAction(0.5f), true)
                    .Then(ActionHelper.PlaceItemOnBuilding(_building.CreateType, npc, _building), false).Then(new NPCMineAction(npc, _map, _building, _mineHelper), true);
            }
            else
            {
                return new WaitAction(0.3f).Then(new NPCEntersBuilding(npc), true).Then(new WaitActionWithBuildingPaused(npc.AssociatedBuilding, 3), true)
                    .Then(new EventAction(() => { _mineHelper.Mined(); }), true)
                    .Then(new NPCLeavesBuilding(npc), true).Then(new WaitAction(0.3f), true).Then(new NPCWiggleAnimation(npc, 1.2f ), true)
                    .Then(new NPCMineAction(npc, _map, _building, _mineHelper), true);
            }
        }

        private GameAction _getWaitAction()
        {

            return new NPCEntersBuilding(npc).Then(new WaitActionWithBuildingPaused(_building, 4), true).Then(new NPCMineAction(npc, _map, _building, _mineHelper), true);
        }

        public override GameAction Abort()
        {
            return Abort(new NPCWaitForNewBuildingAction(npc));
        }
    }
}
