/*
 * Tracks reservations on item piles per tile, with one ItemStackLock per position and direction
 * (adding to a pile or taking from it). Lock finds or creates the entry, raises its count and
 * returns a RemoveLockToken bound to the list's Remove. IsItemLocked works out which item holds
 * the pile at a position and asks the entry whether one more reservation fits.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class ItemLockHelper
    {
        /// <summary>
        /// Entries stay unique per x, y and direction because every addition goes through
        /// _getItemLock.
        /// </summary>
        private List<ItemStackLock> _lockList = new List<ItemStackLock>();
        public GameMapInformation Map;
        /// <summary>
        /// Number of lock entries, not the total of their counts.
        /// </summary>
        public int Count => _lockList.Count;

        public RemoveLockToken Lock(Vector2 inVector, ItemLockEnum inLockType)
        {
            return this.Lock((int)inVector.x, (int)inVector.y, inLockType);
        }

        public RemoveLockToken Lock(int inX, int inY, ItemLockEnum inLockType)
        {
            var tmpLock = this._getItemLock(inX, inY, inLockType);
            tmpLock.AddLock();
            return _createRemoveToken(tmpLock);
        }

        public bool IsItemLocked(Vector2 inVector, ItemLockEnum inLockType)
        {
            return this.IsItemLocked((int)inVector.x, (int)inVector.y, inLockType);
        }

        public int GetLockCount(int inX, int inY, ItemLockEnum inLockType)
        {
            var tmpFoundLock = _getFromLockList(inX, inY, inLockType);

            if (tmpFoundLock == null)
            {
                return 0;
            }

            // Removal locks count downward, so their count is negated here and callers get the
            // number of reservations either way.
            return inLockType == ItemLockEnum.RemoveItemFromPile ? tmpFoundLock.LockCount * -1 : tmpFoundLock.LockCount;
        }

        public bool IsItemLocked(int inX, int inY, ItemLockEnum inLockType)
        {
            var tmpFoundLock = _getFromLockList(inX, inY, inLockType);

            if (tmpFoundLock == null)
            {
                return false;
            }

            // An empty tile falls back to an item held by a nearby building at this position, and
            // failing that to a placeholder.
            var tmpItem = Map.GetCell(inX, inY).ItemStack;

            if (tmpItem == null)

            {
                //check if there is a stack available in the tile building
                var tmpBuildings =
                    this.Map.BuildingPositionHelper.GetItemsOrderedByDistance(inX, inY, null, null, 10);

                foreach (var tmpObjectWithPosition in tmpBuildings)
                {
                    Item tmpBuildingItem = tmpObjectWithPosition.Object.ItemAtPosition(inX, inY);

                    if (tmpBuildingItem != null)
                    {
                        tmpItem = tmpBuildingItem;
                        break;
                    }
                }
            }

            if (tmpItem == null)
            {
                // A tile with no game object, or with one that has an item drop, gets a
                // placeholder of capacity one and count zero. A tile with any other game object
                // keeps a null item.
                var tmpObject = Map.GetCell(inX, inY).GameObject;
                if (tmpObject == null ||
                    tmpObject.ItemDrop != null) //item Drop can only put 1 item on one position
                {
                    tmpItem = new Item
                    {
                        MaxCount = 1,
                        Count = 0
                    };
                    tmpItem.ItemPile.Add(null);
                }
            }

            // A missing entry already returned false; here, locked means the entry cannot take
            // another lock for the resolved item.
            return !tmpFoundLock.CanAddLock(tmpItem);
        }

        private ItemStackLock _getItemLock(int inX, int inY, ItemLockEnum inLockType)
        {
            var tmpLock = _getFromLockList(inX, inY, inLockType);

            if (tmpLock == null)
            {
                tmpLock = new ItemStackLock(inX, inY, inLockType);
                this._lockList.Add(tmpLock);
            }

            return tmpLock;
        }

        /// <summary>
        /// Any type other than AddItemToPile maps to the taking direction.
        /// </summary>
        private ItemStackLock _getFromLockList(int inX, int inY, ItemLockEnum inLockType)
        {
            var tmpAdd = inLockType == ItemLockEnum.AddItemToPile;
            return _getFromLockList(inX, inY, tmpAdd);
        }

        private ItemStackLock _getFromLockList(int inX, int inY, bool inAdd)
        {
            return _lockList.FirstOrDefault(inItem =>
                inItem.X == inX && inItem.Y == inY && inItem.AddToStack == inAdd);
        }

        /// <summary>
        /// Returns a lazy query over the live list, so it reflects locks added or removed before
        /// enumeration; both directions are included.
        /// </summary>
        public IEnumerable<ItemStackLock> GetAllItemLocksOnPosition(int inX, int inY)
        {
            return this._lockList.Where(inItem => inItem.X == inX && inItem.Y == inY);
        }

        private RemoveLockToken _createRemoveToken(ItemStackLock inItemLock)
        {
            return new RemoveLockToken(inItemLock, _lockList.Remove);
        }
    }
}
