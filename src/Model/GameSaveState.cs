/*
 * Holds a whole game's saved data and converts it to and from XML through SavegameHelper. The data
 * covers the map seed and size, the nations, world objects, items and the tutorial. ToString
 * returns the serialized XML, not a short summary, and FromString reverses it.
 */
using System;
using System.Collections.Generic;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.Model;
using Godot;
using System.Xml.Serialization;

namespace HexagonGameProject.Data.Code.Model
{
    public class GameSaveState : ISaveState
    {
        /// <summary>
        /// New instances start at 1, and a loaded document that has a Version element overwrites
        /// this value.
        /// </summary>
        public int Version { get; set; } = 1;
        public int MapSeed { get; set; }
        public int MapWidth { get; set; }
        public int MapHeight { get; set; }
        /// <summary>
        /// The lists start empty, not null, so a fresh state can be filled and serialized at once.
        /// </summary>
        public List<NationSaveState> NationList { get; set; } = new List<NationSaveState>();
        public ObjectPositionListSaveState WorldObjectList { get; set; } = new ObjectPositionListSaveState();
        public ObjectPositionListSaveState ItemList { get; set; } = new ObjectPositionListSaveState();
        /// <summary>
        /// Tutorial has no default and stays null unless it is set or loaded.
        /// </summary>
        public TutorialSaveState Tutorial { get; set; }
        public override string ToString()
        {
            return SavegameHelper.SaveStateToString(this);
        }

        public static GameSaveState FromString(string inSavestateString)
        {
            return SavegameHelper.LoadTypeFromSaveState<GameSaveState>(inSavestateString);
        }
    }
}
