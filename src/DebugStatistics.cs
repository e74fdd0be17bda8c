/*
 * Sums Stopwatch ticks and call counts per key and turns them into a sorted report that also
 * resets the totals. NewStopwatch returns null when debugging is off, and AddTime ignores null, so
 * timing call sites cost nothing then. GetLogAfterTime adds up frame times and produces a report
 * once per interval.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace HexagonGameProject.Data.Code {
    public class DebugStatistics {
        public bool DebugEnabled = true;

        private float  _elapsedTime;
        private Dictionary<string, long> _logInfo    = new Dictionary<string, long>();
        private Dictionary<string, long> _logCounter = new Dictionary<string, long>();

        /// <summary>
        /// The dictionaries are swapped out before formatting, so the next period starts empty even
        /// when null is returned for an empty period.
        /// </summary>
        public string GetLog() {
            var tmpInfoDictionary    = _logInfo;
            var tmpCountDictionary = _logCounter;

            _logInfo    = new Dictionary<string, long>();
            _logCounter = new Dictionary<string, long>();

            if (tmpInfoDictionary.Count == 0) {
                return null;
            }
            // Ticks are integer-divided by 1000 and then divided by 10f: 25,999 ticks become 25,
            // then 2.5, followed by the call count.
            return string.Join("\n", tmpInfoDictionary.OrderBy(inItem => inItem.Key).Select(inItem => inItem.Key + ": " + (inItem.Value / 1000L / 10f) + "ms @ " + tmpCountDictionary[inItem.Key]));
        }

        public Stopwatch NewStopwatch() {
            if (!DebugEnabled) {
                return null;
            }
            return Stopwatch.StartNew();
        }

        public void AddTime(Stopwatch inStopwatch, string inKey) {
            if (inStopwatch == null) {
                return;
            }

            inStopwatch.Stop();

            _addCountToDictionary(inKey, _logInfo, inStopwatch.ElapsedTicks);
            _addCountToDictionary(inKey, _logCounter, 1);
        }

        private static void _addCountToDictionary(string inKey, Dictionary<string, long> inLogDictionary, long inAmountToAdd) {
            inLogDictionary.TryGetValue(inKey, out long tmpCount);
            inLogDictionary[inKey] = tmpCount + inAmountToAdd;
        }

        /// <summary>
        /// Subtracting the interval keeps the overshoot: with an interval of 5 and 5.3 accumulated,
        /// 0.3 carries into the next interval.
        /// </summary>
        public string GetLogAfterTime(int inSecondsToWait, float inTimeSinceLastFrame) {
            _elapsedTime += inTimeSinceLastFrame;
            if (_elapsedTime >= inSecondsToWait) {
                _elapsedTime -= inSecondsToWait;
                return GetLog();
            }

            return null;
        }
    }
}
