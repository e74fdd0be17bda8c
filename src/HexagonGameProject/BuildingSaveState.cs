/*
 * Save record of one building; it refers to its nation and NPC through integer ids, and the NPC id
 * may be absent.
 */
namespace HexagonGameProject
{
    public class BuildingSaveState
    {
        public string Name { get; set; }
        public int BuildingId { get; set; }
        public int NationId { get; set; }
        public int? AssociatedNpcId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public bool IsPaused { get; set; }
        public bool IsMarkedToDelete { get; set; }
    }
}
