using Godot;
using HexagonGameProject.Data.Code;
using Xunit;

namespace HexagonGameProject.Tests
{
    public class GameRulesTests
    {
        [Theory]
        [InlineData(10, 10)]
        [InlineData(10, 11)]
        public void AbsoluteCellGivesBackTheOffsetOnBothRowParities(int inX, int inY)
        {
            var tmpBuilding = new Building(new GameMapInformation(30, 30, "")) { Position = new Vector2(inX, inY) };
            foreach (var tmpOffset in new[] { new Vector2(-1, 0), new Vector2(2, 1), new Vector2(0, -1), new Vector2(-2, 2), new Vector2(1, -3) })
                Assert.Equal(tmpOffset, tmpBuilding.GetAbsolutePositionToBuilding(tmpBuilding.GetRelativePositionToBuilding(tmpOffset)));
        }

        [Fact]
        public void RemovalLocksBookAPileNoMoreOftenThanItHolds()
        {
            var tmpMap = new GameMapInformation(10, 10, "");
            var tmpPile = new Item { Name = "Rock", Count = 2 };
            tmpPile.ItemPile.AddRange(new Texture[5]);
            tmpMap.GetCell(3, 3).ItemStack = tmpPile;

            tmpMap.ItemLockHelper.Lock(3, 3, ItemLockEnum.RemoveItemFromPile);
            Assert.False(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.RemoveItemFromPile));
            var tmpSecond = tmpMap.ItemLockHelper.Lock(3, 3, ItemLockEnum.RemoveItemFromPile);
            Assert.True(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.RemoveItemFromPile));
            // Adding to the same pile is booked on its own.
            Assert.False(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.AddItemToPile));
            tmpSecond.RemoveLock();
            Assert.False(tmpMap.ItemLockHelper.IsItemLocked(3, 3, ItemLockEnum.RemoveItemFromPile));
        }

        [Fact]
        public void BuildTimeOfADeliveredItemRunsOutOnceWithThreeBuilders()
        {
            // The site's node comes from its scene, as the start builds it.
            PackedScene.Builder = GodotHost.Scenes.Build;
            var tmpMap = GameDataTests.NewMapWithTileMap(20, 20);
            var tmpSite = tmpMap.GetHostNation().AddBuilding(10, 10, "Buildings/Lumberjack");
            var tmpState = tmpSite.ConstructionState;
            tmpState.Process(0.1f);
            for (int i = 0; i < 3; i++)
                Assert.True(tmpState.AddBuilder(new NPCSlime(tmpMap, new Vector2(2, 2 + i))));

            Assert.True(tmpSite.AddItem(tmpMap.AssetLibrary.GetItem("Beam", tmpSite.Nation)));
            for (int i = 0; i < 50 && tmpState.HasMaterial(); i++)
                tmpState.Process(0.1f);
            // Nothing is delivered since, so the time that item paid for stays used up.
            for (int i = 0; i < 20; i++)
            {
                tmpState.Process(0.1f);
                Assert.False(tmpState.HasMaterial());
            }
            Assert.Equal(1, tmpState.UsedBUildingmaterial);
        }
    }
}
