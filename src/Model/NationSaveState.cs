/*
 * Holds one nation's saved data for XML serialization inside GameSaveState. This includes its NPC
 * and building lists, and its color is kept as an HTML color string.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace HexagonGameProject.Data.Code.Model
{
    public class NationSaveState : ISaveState
    {
        public int NationId { get; set; }
        public string Name { get; set; }
        public Vector2 StartPosition { get; set; }
        public NationType Type { get; set; }
        public List<NpcSaveState> NpcList { get; set; } = new List<NpcSaveState>();
        public List<BuildingSaveState> BuildingList { get; set; } = new List<BuildingSaveState>();
        public string HtmlColor { get; set; }
    }
}
