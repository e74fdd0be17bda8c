/*
 * Builds one round trip per Process call: a short wait that respects pausing, a walk to the
 * nearest tile holding the search type, an action on that map object, the walk home, and delivery
 * of the derived item. It checks deletion against the stored building but takes the search type,
 * fullness and delivery target from the NPC's associated building.
 */
using Godot;


namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Walks to the nearest object of the building's search type, acts on it, and brings the
    /// resulting item back to the building. After that it loops, unless it was created with inLoop
    /// false.
    /// </summary>
    public class NPCSearchOnMapAction : NPCAction
    {
        private GameMapInformation _map;
        private Building _building;
        private bool _loop;

        public NPCSearchOnMapAction(INpcSlime inSlime, GameMapInformation inMap, Building inBuilding, bool inLoop = true) : base(inSlime)
        {
            _map = inMap;
            _building = inBuilding;
            _loop = inLoop;
        }

        public override GameAction Process(float inDelta)
        {
            if (_building.IsMarkedToDelete)
            {
                return new NPCPorterAction(_map, npc);
            }

            // A full building makes the NPC wait inside for 7 seconds, then retry with the same
            // loop setting.
            if (npc.AssociatedBuilding.IsFull())
            {
                return _getWaitAction();
            }

            string tmpItemDrop = _getItemDropFromSearchType();

            // Without looping, the last step is null, so the chain ends after delivery; delivery
            // passes no lock token.
            return new WaitActionWithBuildingPaused(npc.AssociatedBuilding, 0.5f)
                .Then(new GoToMapTileAction(npc, _map, npc.AssociatedBuilding.SearchType), true).Then(new NPCWiggleAnimation(npc, 0.7f), true).Then(new ActionOnMapItem(npc, _map), true).Then(new WaitAction(0.1f), true)
                .Then( new GoToMapTileAction(npc, _map, npc.AssociatedBuilding.Position), true)
                .Then(new NPCAddItemToBuilding( npc, npc.AssociatedBuilding, tmpItemDrop, null), true).Then(_loop ? new NPCSearchOnMapAction( npc, _map, npc.AssociatedBuilding ) : null, true);

        }

        private string _getItemDropFromSearchType()
        {
            string tmpItemName = "Throw Exeption";
            // Tree yields Log and Boulder yields Rock; any other search type returns the initial
            // text unchanged as the item name.
            if (npc.AssociatedBuilding.SearchType == "Tree")
            {
                tmpItemName = "Log";
            }
            else if ( npc.AssociatedBuilding.SearchType == "Boulder")
            {
                tmpItemName = "Rock";
            }

            return tmpItemName;
        }

        private GameAction _getWaitAction()
        {
            return new NPCEntersBuilding(npc).Then(new WaitActionWithBuildingPaused(_building, 7), true).Then(new NPCSearchOnMapAction(npc, _map, _building, _loop), true);
        }
    }
}
