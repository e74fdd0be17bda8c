/*
 * Save record of one NPC with its nation, linked building, type, health, icon, carried item, cell
 * position and an extra integer position offset.
 */
using System;

namespace HexagonGameProject
{
    public class NpcSaveState
    {
        public int NpcId { get; set; }
        public int NationId { get; set; }
        public int AssociatedBuildingId { get; set; }
        public NpcTypeEnum Type { get; set; }
        public int Health { get; set; }
        public string WorkerIcon { get; set; }
        public string ItemCurrentlyHolding { get; set; }
        public int PositionX { get; set; }
        public int PositionY { get; set; }
        public int OffsetPositionX { get; set; }
        public int OffsetPositionY { get; set; }
    }
}
