using Godot;

namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Saves also store the remaining count of each world object.
    /// </summary>
    public class WorldObjectPositionHelper : PositionHelper<WorldObject>
    {
        protected override ObjectPositionSaveState CreateObjectPositionSaveState(ObjectWithPosition<WorldObject> tmpEntry)
        {
            ObjectPositionSaveState tmpRetval = base.CreateObjectPositionSaveState(tmpEntry);
            tmpRetval.Count = tmpEntry.Object.Count;
            return tmpRetval;
        }
    }
}
