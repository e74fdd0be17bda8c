using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class ObjectLoadHelper
    {
        public static string NPCSlimeVillagerKey = "NPC/SlimeVillager";
        private static string _itemsPath = "Items/";

        public static Item GetItem(string inName, Nation inNation)
        {
            return inNation.Map.AssetLibrary.GetItem(inName, inNation);
        }

        /// <summary>
        /// Looks up the worker type in the slime villager config, and an empty or missing icon
        /// entry leaves the slime unchanged. Otherwise the icon becomes a child sprite of the
        /// slime's sprite, drawn above it and placed with the config offsets (default 0), after
        /// which the slime's offset is reapplied.
        /// </summary>
        public static void SetSlimeWorkerTypeIcon(string inWorkerType, NPCSlime inSlime)
        {
            var tmpWorkerTypes =
                GameObjectHelper.GetDictionaryFromConfig(ObjectLoadHelper.NPCSlimeVillagerKey,
                    inSlime.Nation.Map.AssetLibrary);


            var tmpIcon = GameObjectHelper.GetStringFromConfig(tmpWorkerTypes, inWorkerType
                ,
                "Icon", "");
            if (!string.IsNullOrEmpty(tmpIcon))
            {
                int tmpIconOffsetX = GameObjectHelper.GetIntFromConfig(tmpWorkerTypes,
                    inWorkerType,
                    "OffsetX", 0);

                int tmpIconOffsetY = GameObjectHelper.GetIntFromConfig(tmpWorkerTypes,
                    inWorkerType,
                    "OffsetY", 0);

                var tmpTexture = ResourceLoader.Load("res://Data/" + tmpIcon) as Texture;
                var tmpIconSprite = new Sprite
                {
                    ZIndex = 1,
                    Texture = tmpTexture
                };
                inSlime.DisplaySprite.AddChild(tmpIconSprite);
                inSlime.SetWorkerTypeIcon(tmpIconSprite, new Vector2(tmpIconOffsetX, tmpIconOffsetY), inWorkerType);
                inSlime.UpdateOffset(inSlime.Offset);
            }
        }


        public static Dictionary<string, Item> LoadItemDictionary(
            Dictionary<string, Dictionary<string, string>> inConfig)
        {
            var tmpItemDictionary = new Dictionary<string, Item>();

            // Each config section becomes one item, keyed and named by the section name.
            foreach (var tmpEntry in inConfig)
            {
                var tmpItem = new Item()
                {
                    Name = tmpEntry.Key,
                    Path = _itemsPath + tmpEntry.Key,
                    Scale = (float)GameObjectHelper.GetDoubleFromConfig(inConfig, tmpEntry.Key, "Scale", 1),
                    NpcOffsetX = GameObjectHelper.GetIntFromConfig(inConfig, tmpEntry.Key, "NpcOffsetX", 0),
                    NpcOffsetY = GameObjectHelper.GetIntFromConfig(inConfig, tmpEntry.Key, "NpcOffsetY", 0),
                    OffsetX = GameObjectHelper.GetIntFromConfig(inConfig, tmpEntry.Key, "TileOffsetX", 0),
                    OffsetY = GameObjectHelper.GetIntFromConfig(inConfig, tmpEntry.Key, "TileOffsetY", 0),
                    Type = GameObjectHelper.GetEnumFromConfig<ItemType>(inConfig, tmpEntry.Key, "Type",  ItemType.Item),

                    AttackArea = GameObjectHelper.GetIntFromConfig(inConfig, tmpEntry.Key, "AttackArea", 0),
                    AttackDamage = GameObjectHelper.GetIntFromConfig(inConfig, tmpEntry.Key, "AttackDamage", 0),
                    AttackRange = GameObjectHelper.GetStringFromConfig(inConfig, tmpEntry.Key, "AttackRange", "")
                };

                // The configured scale is stored inverted: Scale 2 becomes 0.5, and the default 1
                // stays 1.
                tmpItem.Scale = 1 / tmpItem.Scale;

                var tmpTexturePath =
                    GameObjectHelper.GetStringFromConfig(inConfig, tmpEntry.Key, "Image", "");
                if (!string.IsNullOrEmpty(tmpTexturePath))
                {
                    tmpItem.BaseTexture = ResourceLoader.Load("res://Data/" + _itemsPath + "/" + tmpTexturePath) as Texture;
                }

                // Each pile entry is one slot. Entries containing a dot load as texture paths and
                // the others add a null slot, so pile length sets capacity; three entries, one
                // without a dot, give MaxCount 3.
                var tmpItemPile = GameObjectHelper.GetStringFromConfig(inConfig, tmpEntry.Key, "Pile", "");
                var tmpItemList = GameObjectHelper.UnsplitList(tmpItemPile);
                foreach (var tmpPile in tmpItemList)
                {
                    if (tmpPile.Contains("."))
                    {
                        tmpItem.ItemPile.Add(ResourceLoader.Load("res://Data/" + _itemsPath + "/" + tmpPile) as Texture);
                    }
                    else
                    {
                        tmpItem.ItemPile.Add(null);
                    }
                }

                tmpItem.MaxCount = tmpItem.ItemPile.Count;

                tmpItemDictionary.Add(tmpEntry.Key, tmpItem);
            }

            return tmpItemDictionary;
        }

        /// <summary>
        /// Returns a list holding exactly one texture map built from the slime villager config. The
        /// visuals section must exist, since the indexer throws on a missing key, while the idle
        /// textures are optional.
        /// </summary>
        public static List<NPCTextureMap> LoadNPCTextureMapList()
        {
            var tmpTextureMapList = new List<NPCTextureMap>();

            var tmpVisuals = GameObjectHelper.GetDictionaryFromConfig(ObjectLoadHelper.NPCSlimeVillagerKey, null);

            var tmpAnimationDict = tmpVisuals["visuals"];

            var tmpTextureMap = new NPCTextureMap();
            tmpTextureMapList.Add(tmpTextureMap);

            if (tmpAnimationDict.TryGetValue("LeftIdle", out string tmpLeftIdle))
            {
                tmpTextureMap.LeftIdle = ResourceLoader.Load("res://Data/" + tmpLeftIdle) as Texture;
            }

            if (tmpAnimationDict.TryGetValue("RightIdle", out string tmpRightIdle))
            {
                tmpTextureMap.RightIdle = ResourceLoader.Load("res://Data/" + tmpRightIdle) as Texture;
            }

            var tmpWiggleBase =
                GameObjectHelper.GetStringFromConfig(tmpVisuals, "animation", "WiggleBase", "");
            if (!string.IsNullOrEmpty(tmpWiggleBase))
            {
                tmpTextureMap.WiggleBase = ResourceLoader.Load("res://Data/" + tmpWiggleBase) as Texture;
            }

            var tmpWiggleUp = GameObjectHelper.GetStringListFromConfig(tmpVisuals, "animation", "WiggleUp");
            // The wiggle texture lists come back in reverse config order because of how
            // _loadTexturesWithNumbers walks its source.
            tmpTextureMap.WiggleUp = _loadTexturesWithNumbers(tmpWiggleUp).ToList();

            var tmpWiggleAnimationList =
                GameObjectHelper.GetStringListFromConfig(tmpVisuals, "animation", "WiggleAnimation");
            tmpTextureMap.WiggleAnimation = _loadTexturesWithNumbers(tmpWiggleAnimationList).ToList();

            return tmpTextureMapList;
        }


        /// <summary>
        /// Yields textures from the last entry to the first and removes each entry from the
        /// caller's list after yielding its texture, so a fully enumerated source list ends up
        /// empty.
        /// </summary>
        private static IEnumerable<Texture> _loadTexturesWithNumbers(List<string> inSourceList)

        {
            for (int tmpI = inSourceList.Count - 1; tmpI >= 0; tmpI--)

            {
                var tmpTexturePath = "res://Data/" + inSourceList[tmpI];
                yield return ResourceLoader.Load(tmpTexturePath) as Texture;
                inSourceList.RemoveAt(tmpI);
            }
        }
    }
}
