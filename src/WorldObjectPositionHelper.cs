/*
 * Position index for world objects whose saved entries also record each object's Count, on top of
 * the base position, name and nation.
 */
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class WorldObjectPositionHelper : PositionHelper<WorldObject>
    {
        protected override ObjectPositionSaveState CreateObjectPositionSaveState(ObjectWithPosition<WorldObject> inEntry)
        {
            ObjectPositionSaveState tmpRetval = base.CreateObjectPositionSaveState(inEntry);
            tmpRetval.Count = inEntry.Object.Count;
            return tmpRetval;
        }
    }
}
