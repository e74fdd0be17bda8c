/*
 * Loads Godot ConfigFile resources into section-to-key-to-string dictionaries, cached by name in a
 * static dictionary. The typed getters parse those strings and fall back to defaults. An array
 * value is flattened into one string joined with "][", which UnsplitList and
 * GetStringListFromConfig split back. FromConfig builds a WorldObject from such a config unless an
 * asset library handles the call. NPC colours are read from the nation config as comma-separated
 * RGBA floats.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code {
    public static class GameObjectHelper {
        private static Dictionary<string, Dictionary<string, Dictionary<string, string>>> _configDictionary = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        /// <summary>
        /// Without a library, the object's name comes from action Type. Its drop comes from action
        /// Drop, parsed as a production process of which only the first resource's name and amount
        /// are used, so Drop must list at least one resource.
        /// </summary>
        public static WorldObject FromConfig(string inConfig, AssetLibrary inLibrary = null) {
            if (inLibrary != null) {
                return inLibrary.LoadWorldObject(inConfig);
            }
            var tmpConfig = GetDictionaryFromConfig(inConfig);
            var tmpWorldObject = new WorldObject();

            tmpWorldObject.OffsetX = tmpConfig.GetIntFromConfig("position", "OffsetX");
            tmpWorldObject.OffsetY = tmpConfig.GetIntFromConfig("position", "OffsetY");

            var baseTexture = tmpConfig.GetStringFromConfig("visuals", "BaseTexture");

            if (!string.IsNullOrEmpty(baseTexture)) {
                tmpWorldObject.BaseTexture = ResourceLoader.Load("res://Data/" + baseTexture) as Texture;
            }

            tmpWorldObject.Name = tmpConfig.GetStringFromConfig("action", "Type");
            var tmpDropItem = new ProductionProcess(tmpConfig.GetStringFromConfig("action", "Drop"));
            tmpWorldObject.ItemDrop = tmpDropItem.RequiredResources()[0].Item1;
            tmpWorldObject.Count = tmpDropItem.RequiredResources()[0].Item2;

            return tmpWorldObject;
        }

        public static Dictionary<string, Dictionary<string, string>> GetDictionaryFromConfig(string inConfig, AssetLibrary inLibrary = null) {
            if (inLibrary != null) {
                return inLibrary.GetDictionaryFromConfig(inConfig);
            }
            if (!_configDictionary.TryGetValue(inConfig, out var tmpConfigDictionary)) {
                _addToDictionary(_loadGodotConfigFile(inConfig), inConfig);

                return _configDictionary[inConfig];
            }

            return tmpConfigDictionary;
        }

        /// <summary>
        /// Reads Color&lt;id&gt; from the npccolor section with invariant culture and needs four
        /// values. For example, "1,0.5,0,1" gives orange, and a missing entry gives opaque black.
        /// </summary>
        public static Color GetNpcSlimeColor(int inColorId, AssetLibrary inAssetLibrary) {
            var tmpColorString = inAssetLibrary.GetDictionaryFromConfig(Settings.NationKey).GetStringFromConfig("npccolor", $"Color{inColorId}");

            if (!string.IsNullOrEmpty(tmpColorString)) {
                var tmpColorValues = tmpColorString.Split(",").Select(inItem => float.Parse(inItem, CultureInfo.InvariantCulture)).ToList();

                return new Color(tmpColorValues[0], tmpColorValues[1], tmpColorValues[2], tmpColorValues[3]);
            }

            return new Color(0, 0, 0, 1);
        }

        /// <summary>
        /// The config is registered in the cache before it is filled. This is only called for names
        /// not yet cached, since Add throws on duplicates. Null values are stored as null.
        /// </summary>
        private static void _addToDictionary(ConfigFile inConfigFile, string inConfigName) {
            var tmpConfig = new Dictionary<string, Dictionary<string, string>>();
            _configDictionary.Add(inConfigName, tmpConfig);

            foreach (var tmpSectionName in inConfigFile.GetSections()) {
                var tmpSection = new Dictionary<string, string>();
                tmpConfig.Add(tmpSectionName, tmpSection);

                foreach (var tmpSectionKey in inConfigFile.GetSectionKeys(tmpSectionName)) {
                    var tmpSectionValue = inConfigFile.GetValue(tmpSectionName, tmpSectionKey);

                    if (tmpSectionValue is Godot.Collections.Array tmpArray) {
                        var tmpValueList = new List<string>();

                        foreach (var tmpItemInArray in tmpArray) {
                            tmpValueList.Add(tmpItemInArray.ToString());
                        }

                        // For example, an array of Wood and Stone becomes "Wood][Stone".
                        tmpSectionValue = _joinListToString(tmpValueList);
                    }

                    tmpSection.Add(tmpSectionKey, tmpSectionValue?.ToString());
                }
            }
        }

        /// <summary>
        /// The numeric getters turn the default into a string and parse it back with the current
        /// culture, unlike the invariant parsing of NPC colours.
        /// </summary>
        public static double GetDoubleFromConfig(this Dictionary<string, Dictionary<string, string>> inDict, string inSection, string inKey, int inDefault = 0) {
            return double.Parse(inDict.GetStringFromConfig(inSection, inKey, inDefault.ToString()));
        }

        public static int GetIntFromConfig(this Dictionary<string, Dictionary<string, string>> inDict, string inSection, string inKey, int inDefault = 0) {
            return int.Parse(inDict.GetStringFromConfig(inSection, inKey, inDefault.ToString()));
        }

        public static float GetFloatFromConfig(this Dictionary<string, Dictionary<string, string>> inDict, string inSection, string inKey, float inDefault = 0f) {
            return float.Parse(inDict.GetStringFromConfig(inSection, inKey, inDefault.ToString()));
        }

        /// <summary>
        /// A missing key yields the default list. A null default becomes "", which gives an empty
        /// list.
        /// </summary>
        public static List<string> GetStringListFromConfig(this Dictionary<string, Dictionary<string, string>> inDict, string inSection, string inKey, List<string> inDefault = null) {
            return UnsplitList(inDict.GetStringFromConfig(inSection, inKey, _joinListToString(inDefault) ?? ""));
        }

        /// <summary>
        /// A missing or empty value returns inDefault, and an unknown name throws
        /// KeyNotFoundException. Enum.TryParse also accepts numeric strings, so "2" yields the
        /// value 2.
        /// </summary>
        public static T GetEnumFromConfig<T>(this Dictionary<string, Dictionary<string, string>> inDict, string inSection, string inKey, T inDefault = default(T)) where T : struct{
            var tmpConfig = inDict.GetStringFromConfig(inSection, inKey, "");

            if (string.IsNullOrEmpty(tmpConfig)) {
                return inDefault;
            }

            if (!System.Enum.TryParse(tmpConfig, out T tmpEnum)) {
                throw new KeyNotFoundException("Enum Key " + tmpConfig + " not found");
            }

            return tmpEnum;
        }

        /// <summary>
        /// A present key returns its stored value even when that value is null; only a missing
        /// section or key gives inDefault.
        /// </summary>
        public static string GetStringFromConfig(this Dictionary<string, Dictionary<string, string>> inDict, string inSection, string inKey, string inDefault = "") {
            if (inDict.TryGetValue(inSection, out var tmpSectionSettings)) {
                if (tmpSectionSettings.TryGetValue(inKey, out var tmpItem)) {
                    return tmpItem;
                }
            }

            return inDefault;
        }

        private static string _joinListToString(List<string> inValueList) {
            if (inValueList == null) {
                return null;
            }
            return string.Join("][", inValueList);
        }

        /// <summary>
        /// "Wood][Stone" gives Wood and Stone. Empty pieces are dropped, and null or "" gives an
        /// empty list.
        /// </summary>
        public static List<string> UnsplitList(string inListString) {
            if (string.IsNullOrEmpty(inListString)) {
                return new List<string>(0);
            }
            return inListString.Split(new string[1] {"]["}, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static ConfigFile _loadGodotConfigFile(string inConfig) {
            var tmpConfig = new ConfigFile();

            tmpConfig.Load("res://Data/" + inConfig + ".cfg");
            return tmpConfig;
        }
    }
}
