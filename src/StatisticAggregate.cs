/*
 * One statistics time bucket: the item it counts, its start time, and a count that starts at 0 and
 * rises only through IncreaseCount.
 */
using System;
using System.Diagnostics;

namespace HexagonGameProject.Data.Code {
  [DebuggerDisplay("{Item.Name}: {Count}")]
  public class StatisticAggregate {
    public int Count { get; private set; }
    public DateTime Time { get; private set; }
    public Item Item { get; private set; }

    public StatisticAggregate(Item inItem, DateTime inTime) {
      Item = inItem;
      Time = inTime;
    }

    public void IncreaseCount() {
      Count++;
    }
  }
}
