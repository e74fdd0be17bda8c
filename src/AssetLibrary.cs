using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class AssetLibrary
    {
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> _configDictionary =
            new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        /// <summary>
        /// This is static, so the item table is loaded once and shared by every AssetLibrary, using
        /// the config cache of whichever instance calls GetItem first.
        /// </summary>
        private static Dictionary<string, Item> _itemDict;

        public List<string> TreeList = new List<string>();
        public List<string> StoneList = new List<string>();
        public List<string> BuildingList = new List<string>();

        public static string NPCSlimeVillagerKey = "NPC/SlimeVillager";


        public AssetLibrary(string inConfigFile)
        {
            // A null or empty name leaves all three lists empty; Load can still be called later.
            if (!string.IsNullOrEmpty(inConfigFile))
            {
                Load(inConfigFile);
            }
        }

        public void Load(string inConfigFile)
        {
            Dictionary<string, Dictionary<string, string>> tmpDictionary = GameObjectHelper.GetDictionaryFromConfig(inConfigFile, null);

            // All three lists are read from the "assets" section. The lists are not cleared
            // beforehand, so repeated loads add to what is already there.
            foreach (string tmpValue in GameObjectHelper.GetStringListFromConfig(tmpDictionary, "assets", "Trees"))
            {
                TreeList.Add(tmpValue);
            }
            foreach (string tmpValue in GameObjectHelper.GetStringListFromConfig(tmpDictionary, "assets", "Stones"))
            {
                StoneList.Add(tmpValue);
            }
            foreach (string tmpValue in GameObjectHelper.GetStringListFromConfig(tmpDictionary, "assets", "Buildings"))
            {
                BuildingList.Add(tmpValue);
            }
        }

        public Item GetItem(string inName, Nation inNation)
        {
            _ensureDictionaryLoaded();
            // The name is looked up with "Items/" stripped, so "Items/Wood" and "Wood" reach the
            // same entry. An unknown name throws KeyNotFoundException. The nation is set on the
            // object returned by Clone, not on the dictionary entry.
            Item tmpItem = _itemDict[normalizeName(inName)].Clone();
            tmpItem.Nation = inNation;
            return tmpItem;
        }

        private static string normalizeName(string inName)
        {
            // This removes every occurrence of "Items/" in the name, not only a leading one.
            return inName.Replace(_itemsPath, "");
        }

        private static string _itemsPath = "Items/";

        private void _ensureDictionaryLoaded()
        {
            if (_itemDict == null)
            {
                _itemDict = ObjectLoadHelper.LoadItemDictionary(GetDictionaryFromConfig("Items/ItemList"));
            }
        }

        public WorldObject LoadWorldObject(string inConfig)
        {
            // Going through the cache means repeated loads of the same config reuse the already
            // parsed data.
            Dictionary<string, Dictionary<string, string>> tmpMapInfo = GetDictionaryFromConfig(inConfig);
            WorldObject tmpWorldObject = new WorldObject();
            tmpWorldObject.OffsetX = GameObjectHelper.GetIntFromConfig(tmpMapInfo, "position", "OffsetX");
            tmpWorldObject.OffsetY = GameObjectHelper.GetIntFromConfig(tmpMapInfo, "position", "OffsetY");
            string tmpVisualString = GameObjectHelper.GetStringFromConfig(tmpMapInfo, "visuals", "BaseTexture");
            if (!string.IsNullOrEmpty(tmpVisualString))
            {
                tmpWorldObject.BaseTexture = ResourceLoader.Load("res://Data/" + tmpVisualString) as Texture;
            }

            tmpWorldObject.Name = GameObjectHelper.GetStringFromConfig(tmpMapInfo, "action", "Type");
            ProductionProcess tmpProcess =
                new ProductionProcess(GameObjectHelper.GetStringFromConfig(tmpMapInfo, "action", "Drop"));
            // Only the first required resource of the Drop process is used, giving the dropped
            // item and its count. A Drop with no resources fails on index 0.
            tmpWorldObject.ItemDrop = tmpProcess.RequiredResources()[0].Item1;
            tmpWorldObject.Count = tmpProcess.RequiredResources()[0].Item2;

            return tmpWorldObject;
        }

        public Dictionary<string, Dictionary<string, string>> GetDictionaryFromConfig(string inConfig)
        {
            if (_configDictionary.TryGetValue(inConfig, out Dictionary<string, Dictionary<string, string>> tmpConfig))
            {
                return tmpConfig;
            }

            // On a miss the file is parsed and registered, and then read back from the cache so
            // the caller gets the stored instance.
            _addToDictionary(_loadGodotConfigFile(inConfig), inConfig);
            return _configDictionary[inConfig];
        }

        private void _addToDictionary(ConfigFile inConfigFile, string inConfigName)
        {
            Dictionary<string, Dictionary<string, string>> tmpConfig = new Dictionary<string, Dictionary<string, string>>();
            // The entry is registered before its sections are filled. Adding a name that is
            // already cached throws; GetDictionaryFromConfig avoids this by checking first.
            _configDictionary.Add(inConfigName, tmpConfig);
            
            foreach (string tmpSection in inConfigFile.GetSections())
            {
                Dictionary<string, string> tmpDictionary = new Dictionary<string, string>();
                tmpConfig.Add(tmpSection, tmpDictionary);
                
                foreach (string tmpKey in inConfigFile.GetSectionKeys(tmpSection))
                {
                    object tmpValue = inConfigFile.GetValue(tmpSection, tmpKey);

                    // Array values are flattened into one string joined by "][", e.g. ["a", "b"]
                    // becomes "a][b".
                    if (tmpValue is Godot.Collections.Array)
                    {
                        List<string> tmpValueList = new List<string>();
                        foreach (var tmpArrayItem in tmpValue as Godot.Collections.Array)
                        {
                            tmpValueList.Add(tmpArrayItem.ToString());
                        }

                        tmpValue = _joinListToString(tmpValueList);
                    }

                    // A null value is stored as null rather than as a string.
                    tmpDictionary.Add(tmpKey, tmpValue?.ToString());
                }
            }
        }

        private static string _joinListToString(List<string> inValueList)
        {
            if (inValueList == null)
            {
                return null;
            }

            return string.Join("][", inValueList);
        }


        private static ConfigFile _loadGodotConfigFile(string inConfig)
        {
            ConfigFile tmpMapInfoFile = new ConfigFile();
            tmpMapInfoFile.Load("res://Data/" + inConfig + ".cfg");
            return tmpMapInfoFile;
        }

        public void Add(string inConfigName, Dictionary<string, Dictionary<string, string>> inConfig)
        {
            // Registers a prebuilt config under a name; GetDictionaryFromConfig then returns it
            // without reading a file. Throws ArgumentException if the name is already cached.
            _configDictionary.Add(inConfigName, inConfig);
        }
    }
}
