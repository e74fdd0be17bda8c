namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Interface in the namespace of the npc interfaces. Used here to differentiate between static things worldobjects do or change and things npc change or do at or with them.
    /// </summary>
    public interface IVisitableByNpc
    {
        /// <summary>
        /// Tracks NPCs working at or using the object, as opposed to the object's own changes.
        /// </summary>
        void AddVisitor(INpcSlime inNpc);
        void RemoveVisitor(INpcSlime inNpc);
        /// <summary>
        /// Ends every current visit at once.
        /// </summary>
        void StopAllVisits();
    }
}
