/*
 * Extension helpers that change a tile's item stack and check whether a stack at a position can
 * take one more add or removal reservation. Adding and taking keep the stack's count and display
 * sprite in step, and an emptied stack is dropped from the tile. Availability compares reservation
 * counts from ItemLockHelper with free space or with stock.
 */
using Godot;

namespace HexagonGameProject.Data.Code
{
    public static class ItemHelper
    {
        public static Item GetItem(string inName, Nation inNation)
        {
            return ObjectLoadHelper.GetItem(inName, inNation);
        }

        /// <summary>
        /// The tile must already have a stack. When the count drops to zero, the tile's stack
        /// reference is cleared instead of the sprite being updated.
        /// </summary>
        public static void TakeItemFromStack(this GameTileInformation inTile)
        {
            inTile.ItemStack.Count--;

            if (inTile.ItemStack.Count > 0)
            {
                inTile.ItemStack.UpdateDisplaySprite();
            }
            else
            {
                inTile.ItemStack = null;
            }
        }

        /// <summary>
        /// Returns false only when an existing stack is full. A new stack is a clone of the item,
        /// with its capacity set to the number of pile images, and its sprite is created only when
        /// the map has a base tile map.
        /// </summary>
        public static bool AddItemToStack(this GameTileInformation inTile, Item inItem)
        {
            if (inTile.ItemStack == null)
            {
                inTile.ItemStack = inItem.Clone();
                inTile.ItemStack.MaxCount = inItem.ItemPile.Count;

                if (inTile.Map.BaseTileMap != null)
                {
                    var tmpTilePosition = inTile.Map
                        .TileToPixel(new Vector2(inTile.x, inTile.y));

                    inTile.ItemStack.DisplaySprite =  SpriteHelper.CreateSprite((int)tmpTilePosition.x,
                        (int)tmpTilePosition.y, inTile.ItemStack, inTile.Map.BaseTileMap);
                }
            }
            else
            {
                if (inTile.ItemStack.IsFull())
                {
                    return false;
                }
                else
                {
                    inTile.ItemStack.Count++;
                }
            }

            inTile.ItemStack.UpdateDisplaySprite();
            return true;
        }

        /// <summary>
        /// Add reservations are checked against free space: with capacity 5, count 3 and one add
        /// lock, 1 &lt; 2 allows another. Removal reservations are checked against stock, and an
        /// empty tile has nothing to take.
        /// </summary>
        public static bool IsItemStackAvailable(this ObjectWithPosition<Item> inItem, ItemLockHelper inLockHelper,
            ItemLockEnum inItemLockType)
        {
            var tmpLockCount = inLockHelper.GetLockCount(inItem.X, inItem.Y, inItemLockType);

            if (inItemLockType == ItemLockEnum.AddItemToPile)
            {
                var tmpTile = inLockHelper.Map.GetCell(inItem.X, inItem.Y);
                
                if (tmpTile.ItemStack == null)
                {
                    return tmpLockCount < inItem.Object.MaxCountCalculated;
                }
                else
                {
                    return tmpLockCount < tmpTile.ItemStack.MaxCountCalculated - tmpTile.ItemStack.Count;
                }
            }
            else
            {
                var tmpTile = inLockHelper.Map.GetCell(inItem.X, inItem.Y);
                
                if (tmpTile.ItemStack == null)
                {
                    return false;
                }
                else
                {
                    return tmpLockCount < tmpTile.ItemStack.Count;
                }
            }
        }
    }
}
