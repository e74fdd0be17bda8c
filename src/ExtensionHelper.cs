/*
 * Small LINQ-style helpers for limited iteration and for repeating selected values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code {
    public static class ExtensionHelper {
        /// <summary>
        /// Returns how many items the action ran on. The limit is checked after the action, so a
        /// limit of 0 still runs the first item and returns 1.
        /// </summary>
        public static int For<T>(this IEnumerable<T> inEnumerator, int inForCount, Action<T> inAction) {
            var tmpIndex = 0;

            foreach (var tmpItem in inEnumerator) {
                inAction(tmpItem);
                tmpIndex++;

                if (tmpIndex >= inForCount) {
                    break;
                }
            }

            return tmpIndex;
        }

        /// <summary>
        /// Lazily calls the selector count times for each item, so counts of zero or below yield
        /// nothing for that item.
        /// </summary>
        public static IEnumerable<TOut> SelectMultiple<T, TOut>(this IEnumerable<T> inEnumerator, Func<T, TOut> inItemSelector, Func<T, int> inCount) {
            foreach (var tmpItem in inEnumerator) {
                var tmpMaxCount = inCount(tmpItem);

                for (int tmpI = 0; tmpI < tmpMaxCount; tmpI++) {
                    yield return inItemSelector(tmpItem);
                }
            }
        }
    }
}
