/*
 * Keeps objects placed at integer coordinates, indexed twice: in one flat list and in per-name
 * lists that hold the same ObjectWithPosition instances. Adding and removing keep both indexes in
 * step. Queries pick either the flat list or one name's list, can filter by nation and squared
 * distance, and sort by squared distance from a point. The save state comes from that sorted query
 * taken from (0,0). Subclasses can add fields to each saved entry by overriding
 * CreateObjectPositionSaveState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Godot;

namespace HexagonGameProject.Data.Code
{
    public abstract class PositionHelper<T> where T : IName
    {
        /// <summary>
        ///     Has to be <see cref="IName"/> to save and load buildings and resources
        /// </summary>
        protected List<ObjectWithPosition<T>> _dataList = new List<ObjectWithPosition<T>>();

        /// <summary>
        /// Names that have ever been added. The set never shrinks on removal, so ContainsObjectType
        /// stays true after the last object of a type is removed.
        /// </summary>
        private HashSet<string> _objectTypeHashSet = new HashSet<string>();

        /// <summary>
        /// Divides entries by their building type
        /// </summary>       
        protected List<Tuple<string, List<ObjectWithPosition<T>>>> _typedDataList = new List<Tuple<string, List<ObjectWithPosition<T>>>>();

        public void AddPositionedItem(int inX, int inY, T inPositionedItem)
        {
            if (!ContainsObjectType(inPositionedItem.Name))
            {
                _objectTypeHashSet.Add(inPositionedItem.Name);
            }

            ObjectWithPosition<T> tmpData = new ObjectWithPosition<T>(inX, inY, inPositionedItem);
            _dataList.Add(tmpData);
            // The same instance goes into the per-name list, so a later removal by position finds
            // it in both lists.
            _getTypedDataList(inPositionedItem.Name).Add(tmpData);
        }

        public void RemovePositionedItem(int inX, int inY)
        {
            // Only the first object found at (inX, inY) is removed, and nothing happens if no
            // object is there. The object's name then selects which per-name list to clean up.
            ObjectWithPosition<T> tmpData = _removeItemFromList(inX, inY, _dataList);

            if (tmpData != null)
            {
                List<ObjectWithPosition<T>> tmpList = _getTypedDataList(tmpData.Object.Name);
                _removeItemFromList(inX, inY, tmpList);
            }
        }

        private ObjectWithPosition<T> _removeItemFromList(int inX, int inY, List<ObjectWithPosition<T>> inList)
        {
            for (int i = 0; i < inList.Count; i++)
            {
                if (inList[i].X == inX && inList[i].Y == inY)
                {
                    ObjectWithPosition<T> tmpData = inList[i];
                    inList.RemoveAt(i);
                    return tmpData;
                }
            }

            return null;
        }

        public int NextPositionedItemId()
        {
            // Equals the number of objects currently held, so the value drops when objects are
            // removed.
            return _dataList.Count;
        }

        public bool ContainsObjectType(string inObjectType)
        {
            return _objectTypeHashSet.Contains(inObjectType);
        }

        public IEnumerable<ObjectWithPosition<T>> GetItemsOrderedByDistance(int inX, int inY, Nation inNation = null, string inObjectType = null, int? inMaxDistance = null)
        {
            IEnumerable<ObjectWithPosition<T>> tmpItems;

            if (inObjectType == null)
            {
                tmpItems = _dataList;
            }
            else
            {
                tmpItems = _getTypedDataList(inObjectType);
            }

            if (inNation != null)
            {
                // Objects without a nation match every nation filter.
                tmpItems = tmpItems.Where(inItem => inItem.Object.Nation == inNation || inItem.Object.Nation == null);
            }

            if (inMaxDistance.HasValue)
            {
                // The limit is squared once so it can be compared to squared distances. For
                // example, a limit of 5 becomes 25, and an object offset by (3,4) has 25, which is
                // not < 25, so it is excluded.
                inMaxDistance = inMaxDistance * inMaxDistance;
                tmpItems = tmpItems.Where(inItem => _calculateDistance(inX, inY, inItem) < inMaxDistance);
            }

            // The query is lazy: filtering and sorting run when the result is enumerated, against
            // the lists as they are at that moment. OrderBy is stable, so equal distances keep
            // list order.
            return tmpItems.OrderBy(inItem => _calculateDistance(inX, inY, inItem));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int _calculateDistance(int inX, int inY, ObjectWithPosition<T> inItem)
        {
            // Squared Euclidean distance in coordinate units. Offsets (3,4) give 9 + 16 = 25.
            return (inItem.X - inX) * (inItem.X - inX) + (inItem.Y - inY) * (inItem.Y - inY);
        }


        private List<ObjectWithPosition<T>> _getTypedDataList(string inName)
        {
            List<ObjectWithPosition<T>> tmpDataList;
            // Linear search from the end. On a miss an empty list is created and registered, so
            // even a query for an unknown name adds an entry.
            for (int i = _typedDataList.Count - 1; i >= 0; i--)
            {
                if (_typedDataList[i].Item1 == inName)
                {
                    return _typedDataList[i].Item2;
                }
            }

            tmpDataList = new List<ObjectWithPosition<T>>();
            _typedDataList.Add(new Tuple<string, List<ObjectWithPosition<T>>>(inName, tmpDataList));
            return tmpDataList;
        }

        public ObjectPositionListSaveState GetSaveState()
        {
            ObjectPositionListSaveState tmpRetval = new ObjectPositionListSaveState();
            // Entries are saved sorted by distance from (0,0).
            foreach (ObjectWithPosition<T> tmpEntry in GetItemsOrderedByDistance(0, 0))
            {
                tmpRetval.Add(CreateObjectPositionSaveState(tmpEntry));
            }

            return tmpRetval;
        }

        protected virtual ObjectPositionSaveState CreateObjectPositionSaveState(ObjectWithPosition<T> inEntry)
        {
            return new ObjectPositionSaveState
            {
                X = inEntry.X,
                Y = inEntry.Y,
                Name = inEntry.Object.Name,
                NationId = inEntry.Object.Nation?.NationId
            };
        }
    }

    /// <summary>
    /// Pairs an object with coordinates that cannot be changed after construction.
    /// </summary>
    public class ObjectWithPosition<T> where T : IName
    {
        public readonly int X;
        public readonly int Y;
        public readonly T Object;

        public ObjectWithPosition(int inX, int inY, T inPositionedItem)
        {
            X = inX;
            Y = inY;
            Object = inPositionedItem;
        }
    }
}
