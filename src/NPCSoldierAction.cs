/*
 * Uses the base action's result when there is one; otherwise it returns a fresh soldier action
 * chained with a half-second idle.
 */
namespace HexagonGameProject.Data.Code
{
    public class NPCSoldierAction : NPCAction
    {
        private GameMapInformation _map;

        public NPCSoldierAction(GameMapInformation inMap, INpcSlime inSlime) : base(inSlime)
        {
            _map = inMap;
        }

        public override GameAction Process(float inDelta)
        {
            return base.Process(inDelta) ?? new NPCSoldierAction(_map, npc).Then(new IdleAction( 0.5f), true);
        }
    }
}
