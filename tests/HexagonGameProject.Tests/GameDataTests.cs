/*
 * Checks the game's data and world generation directly on GameMapInformation built from Settings,
 * without the console. Because the game keeps static state, the assembly attribute runs the tests
 * one at a time. NewMapWithTileMap gives a map with a base tile map that world generation can
 * fill; the first test loads every building, world object and NPC texture config, the second reads
 * the tutorial's first step, and the third generates a 100 by 80 world.
 */
using System.Linq;
using Godot;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Helper;
using Xunit;

// The game keeps static state (settings, caches, the noise seed), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HexagonGameProject.Tests
{
    public class GameDataTests
    {
        /// <summary>
        /// A map with the base tile map of the game scene: tiles 0-3 and the build mark 5.
        /// </summary>
        internal static GameMapInformation NewMapWithTileMap(int inWidth, int inHeight)
        {
            // 35 by 30 is the cell size that the console tests' pixel-to-cell maths divides by.
            var tmpTileMap = new TileMap { TileSet = new TileSet(), CellSize = new Vector2(35, 30) };
            foreach (var tmpId in new[] { 0, 1, 2, 3, 5 })
                tmpTileMap.TileSet.CreateTile(tmpId);
            tmpTileMap.AddChild(new TileMap());
            // The initializer sets BaseTileMap after the constructor has run.
            return new GameMapInformation(inWidth, inHeight, Settings.Get().AssetsConfig) { BaseTileMap = tmpTileMap };
        }

        [Fact]
        public void EveryConfigLoadsThroughTheGame()
        {
            var tmpMap = new GameMapInformation(10, 10, Settings.Get().AssetsConfig);
            var tmpLibrary = tmpMap.AssetLibrary;
            // Twelve buildings, one for each building button.
            Assert.Equal(12, tmpLibrary.BuildingList.Count);

            foreach (var tmpName in tmpLibrary.BuildingList)
            {
                var tmpBuilding = BuildingHelper.FromConfig(tmpName, tmpMap);
                Assert.NotNull(tmpBuilding.BaseTexture);
                Assert.NotEmpty(tmpBuilding.BlockedPositionVectorList);
                // Every building made from its config starts as a construction site.
                Assert.True(tmpBuilding.BeeingBuild, tmpName);
                // Every slot names a known item, and every product has an output slot.
                foreach (var tmpSlot in tmpBuilding.ItemPlacementList)
                    Assert.NotNull(tmpLibrary.GetItem(tmpSlot.ItemType, null));
                // A building without production gives an empty sequence; each product name needs
                // an output slot.
                foreach (var tmpProduct in tmpBuilding.Production?.ProcessList.SelectMany(inItem => inItem.Produce()) ?? Enumerable.Empty<System.Tuple<string, int>>())
                    Assert.Contains(tmpBuilding.ItemPlacementList, inItem => inItem.ItemType == tmpProduct.Item1 && inItem.Access == InOutEnum.Output);
                // No "{{" left means the help text's placeholders were all filled.
                Assert.DoesNotContain("{{", string.Join("", HelptextBuilder.BuildingHoverText(tmpName, tmpMap)));
                // Plantable objects load with their grow stages.
                if (!string.IsNullOrEmpty(tmpBuilding.CreateType) && tmpBuilding.Type != BuildingTypeEnum.Mine)
                    Assert.NotEmpty(GameObjectHelper.GetStringListFromConfig(tmpLibrary.GetDictionaryFromConfig("WorldObjects/" + tmpBuilding.CreateType), "action", "Grow"));
            }

            foreach (var tmpName in tmpLibrary.TreeList.Concat(tmpLibrary.StoneList))
            {
                var tmpObject = GameObjectHelper.FromConfig(tmpName, tmpLibrary);
                // Each tree and stone drops a known item and holds more than zero of it.
                Assert.NotNull(tmpLibrary.GetItem(tmpObject.ItemDrop, null));
                Assert.True(tmpObject.Count > 0);
            }
            Assert.Equal(ItemType.Tool, tmpLibrary.GetItem("Mallet", null).Type);
            Assert.Equal(ItemType.Weapon, tmpLibrary.GetItem("Spear", null).Type);
            Assert.Equal(6, tmpLibrary.GetItem("Beam", null).MaxCountCalculated);
            Assert.Equal("Items/Beam", tmpLibrary.GetItem("Beam", null).Path);

            var tmpTextures = ObjectLoadHelper.LoadNPCTextureMapList()[0];
            // The first NPC texture set has six wiggle frames and a left idle image.
            Assert.Equal(6, tmpTextures.WiggleAnimation.Count);
            Assert.NotNull(tmpTextures.LeftIdle);
            Assert.NotEqual(new Color(0, 0, 0, 1), GameObjectHelper.GetNpcSlimeColor(9, tmpLibrary));
        }

        [Fact]
        public void TutorialStartsWithItsFirstStepFinished()
        {
            var tmpMap = new GameMapInformation(10, 10, Settings.Get().AssetsConfig);

            var tmpDone = tmpMap.TutorialHelper.GetDisplayedSteps();
            Assert.Equal("Tutorial_Start", Assert.Single(tmpDone).Description);
            Assert.True(tmpMap.TutorialHelper.CurrentOpenSteps() > 0);
            Assert.DoesNotContain("{{", Settings.Get().GetLanguageText(tmpDone[0].Description));
        }

        [Fact]
        public void GeneratedWorldHasIslandObjectsAndNations()
        {
            // Start positions are random and may miss, so a world with a computer nation is asked for.
            GameMapInformation tmpMap = null;
            // At most ten worlds are made until one has at least two nations.
            for (int i = 0; i < 10 && (tmpMap?.GetNationInformation(inItem => inItem).Count ?? 0) < 2; i++)
            {
                tmpMap = NewMapWithTileMap(100, 80);
                GameWorldCreationHelper.InitialiseWorld(tmpMap.BaseTileMap, tmpMap, new NewGameSettings(100, 80, 2));
            }

            var tmpCells = Enumerable.Range(0, 100).SelectMany(x => Enumerable.Range(0, 80).Select(y => tmpMap.GetCell(x, y))).ToList();
            // The cells in the first row and column are all water.
            Assert.All(tmpCells.Where(inItem => inItem.x == 0 || inItem.y == 0), inItem => Assert.Equal(TileEnum.Water, inItem.BaseTile));
            Assert.Contains(tmpCells, inItem => inItem.BaseTile == TileEnum.Grass);
            // Coast tiles are the ids added after the five base tiles.
            Assert.Contains(tmpCells, inItem => inItem.DisplayTile > 5);
            Assert.Contains(tmpCells, inItem => inItem.GameObject?.Name == "Tree");
            Assert.Contains(tmpCells, inItem => inItem.GameObject?.Name == "Boulder");

            var tmpNations = tmpMap.GetNationInformation(inItem => inItem);
            Assert.InRange(tmpNations.Count, 2, 3);
            Assert.DoesNotContain("{{", string.Join("", tmpNations.Select(inItem => inItem.NameText)));
            foreach (var tmpNation in tmpNations)
            {
                Assert.Equal(8, tmpNation.NpcCount(inItem => true));
                // Sums each nation's item stacks per good across all cells: 15 rock, 18 beams, 3
                // swords, 5 bread.
                var tmpGoods = tmpCells.Where(inItem => inItem.ItemStack?.Nation == tmpNation).GroupBy(inItem => inItem.ItemStack.Name)
                    .ToDictionary(inItem => inItem.Key, inItem => inItem.Sum(inCell => inCell.ItemStack.Count));
                Assert.Equal(15, tmpGoods["Rock"]);
                Assert.Equal(18, tmpGoods["Beam"]);
                Assert.Equal(3, tmpGoods["Sword"]);
                Assert.Equal(5, tmpGoods["Bread"]);
            }
        }
    }
}
