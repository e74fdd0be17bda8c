/*
 * Holds game-wide tuning values in a lazily created single instance, plus new-game dimensions that
 * can be turned into a text form and parsed back. Language texts are loaded on the first request
 * and looked up in the section named by CurrentLanguageKey.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class Settings
    {
        public static string NationKey = "Nation";

        private Settings()
        {
        }

        /// <summary>
        /// The instance is created on the first call, with no locking.
        /// </summary>
        public static Settings Get()
        {
            if (_settings == null)
            {
                _settings = new Settings();
            }

            return _settings;
        }

        private static Settings _settings;

        public float MovementSpeed = 200;
        public float WaitMultiplier = 1;

        /// <summary>
        /// The default new game is 140 by 140 with 4 AI players.
        /// </summary>
        public NewGameSettings NewGameSettings = new NewGameSettings(140, 140, 4);

        public string AssetsConfig = "Assets";

        public bool IsDebug = false;

        public int SearchDistance(Building inBuilding)
        {
            return inBuilding.WorkRange;
        }


        public string CurrentLanguageKey = "Deutsch";

        private Dictionary<string, Dictionary<string, string>> _languageDictionary;

        public int MaxAmountOfBuilders = 20;
        public int MaxFps = 360;

        public string GetLanguageText(string inKey, AssetLibrary inAssetLibrary = null)
        {
            if (_languageDictionary == null)
            {
                // Language data is loaded only once, so an AssetLibrary passed on later calls is
                // ignored.
                _languageDictionary = GameObjectHelper.GetDictionaryFromConfig("Language", inAssetLibrary);
            }

            // If there is no section for the current language, this throws KeyNotFoundException.
            if (_languageDictionary[CurrentLanguageKey].TryGetValue(inKey, out string tmpRetValue))
            {
                return tmpRetValue;
            }

            // A missing key comes back wrapped in double braces, e.g. "Title" gives "{{Title}}",
            // so untranslated keys stay visible.
            return $"{{{{{inKey}}}}}";
        }
    }

    public class NewGameSettings
    {
        public NewGameSettings(int inWidth, int inHeight, int inAICount)
        {
            Width = inWidth;
            Height = inHeight;
            AICount = inAICount;
        }

        /// <summary>
        /// Reverses ToString, e.g. "140;140;4". Fewer than three parts throws
        /// IndexOutOfRangeException, and non-numeric parts throw FormatException.
        /// </summary>
        public NewGameSettings(string inString)
        {
            string[] tmpStrings = inString.Split(';');
            Width = Int32.Parse(tmpStrings[0]);
            Height = Int32.Parse(tmpStrings[1]);
            AICount = Int32.Parse(tmpStrings[2]);
        }

        public override string ToString()
        {
            return $"{Width};{Height};{AICount}";
        }

        public int Width { get; }
        public int Height { get; }
        public int AICount { get; }
    }
}
