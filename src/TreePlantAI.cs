/*
 * Scatters trees and stones on the map. It loads world-object templates named in the asset
 * library's lists, then makes a fixed number of random tries. Each try clones a template onto a
 * grass tile that can be traversed and that passes a noise test, creating a sprite on the tile map
 * and storing both on the tile. The random generator is seeded from the map seed plus a per-kind
 * offset, so the same seed gives the same layout.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public static class TreePlantAI
    {
        public static void PlantTrees(GameMapInformation inMap, TileMap inTileMap, int inAmount, float inPerlinNoiseFactor)
        {
            List<WorldObject> tmpGameObjectList = _loadGameObjectList(inMap.AssetLibrary.TreeList, inMap.AssetLibrary);
            // Offset 1 for trees and 2 for stones gives the two kinds different random sequences.
            _plantElements(inMap, inTileMap, tmpGameObjectList, inAmount, inPerlinNoiseFactor, 1);
        }

        public static void PlantStones(GameMapInformation inMap, TileMap inTileMap, int inAmount, float inPerlinNoiseFactor)
        {
            List<WorldObject> tmpGameObjectList = _loadGameObjectList(inMap.AssetLibrary.StoneList, inMap.AssetLibrary);
            _plantElements(inMap, inTileMap, tmpGameObjectList, inAmount, inPerlinNoiseFactor, 2);
        }

        private static List<WorldObject> _loadGameObjectList(List<string> inKeyList, AssetLibrary inAssetLibrary)
        {
            List<WorldObject> tmpRetVal = new List<WorldObject>();

            foreach (string tmpAssetName in inKeyList)
            {
                tmpRetVal.Add(GameObjectHelper.FromConfig(tmpAssetName, inAssetLibrary));
            }

            return tmpRetVal;
        }

        private static void _plantElements(GameMapInformation inMap, TileMap inTileMap, List<WorldObject> inGameObjectList, int inAmount, float inPerlinNoiseFactor, int inSeedModifier)
        {
            Random tmpRnd = new Random(inMap.Seed + inSeedModifier);
            // Noise.Seed is static, so this also changes noise for any other caller of Noise.
            Noise.Seed = tmpRnd.Next();
            // inAmount counts attempts, not placements. A tile drawn twice gets its GameObject and
            // ObjectNode overwritten.
            for (var i = 0; i < inAmount; i++)
            {
                int tmpX = tmpRnd.Next(inMap.Width);
                int tmpY = tmpRnd.Next(inMap.Height);

                GameTileInformation tmpTile = inMap.GetCell(tmpX, tmpY);

                // The noise test, and with it a NextDouble draw, only runs for traversable grass,
                // so the random sequence depends on the tiles drawn.
                if (tmpTile.DisplayTile == (int)TileEnum.Grass && tmpTile.CanTraverse()
                                    && !_perlinNoiseRandomValue(tmpX, tmpY, tmpRnd, inPerlinNoiseFactor))
                {
                    // A random template is cloned for each placement; an empty template list
                    // throws.
                    WorldObject tmpWorldObject = inGameObjectList[tmpRnd.Next(inGameObjectList.Count)].Clone();
                    Vector2 tmpPixel = inMap.TileToPixel(new Vector2(tmpX, tmpY));
                    Sprite tmpSprite =
                        SpriteHelper.CreateSprite((int)tmpPixel.x, (int)tmpPixel.y, tmpWorldObject, inTileMap);
                    tmpTile.ObjectNode = tmpSprite;
                    tmpTile.GameObject = tmpWorldObject;
                }
            }
        }

        private static bool _perlinNoiseRandomValue(int inX, int inY, Random inRnd, float inPerlinNoiseFactor)
        {
            // The threshold is uniform in [-0.75, 0.75), and a tile is rejected when noise falls
            // below it, so higher noise means more placements. For example, noise 0.2 against a
            // threshold of 0.5 rejects the tile. A larger factor stretches the noise into bigger
            // clusters.
            return Noise.Generate(inX / inPerlinNoiseFactor, inY / inPerlinNoiseFactor) <
                   inRnd.NextDouble() * 1.5 - .75;
        }
    }
}
