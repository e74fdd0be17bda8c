/*
 * Records a timestamp for each item its nation creates and counts that nation's items consumed in
 * temples. GetStatisticsAggregated turns the timestamps into counts per time bucket, one
 * StatisticAggregate per inSecondSteps seconds. It walks from the newest bucket to older ones and
 * optionally counts only one item name.
 */
using System;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code {
  public class NationStatistics {
    private Nation _nation;
    private List<Tuple<Item, DateTime>> _itemAddList = new List<Tuple<Item, DateTime>>();
    public int TempleCount { get; private set; }

    public NationStatistics(Nation inNation) {
      _nation = inNation;
    }

    public void ItemCreated(Item inItem) {
      if (inItem.Nation != _nation) {
        return;
      }
      _addItemToDataList(inItem, DateTime.Now);
    }

    private void _addItemToDataList(Item inItem, DateTime inDateTime) {
      _itemAddList.Add(new Tuple<Item, DateTime>(inItem, inDateTime));
    }

    public void ItemConsumedInTemple(Item inItem) {
      if (inItem.Nation != _nation) {
        return;
      }
      TempleCount++;
    }

    public IEnumerable<StatisticAggregate> GetStatisticsAggregated(Item inItemToAggregate, int inSecondSteps = 10) {
      inItemToAggregate = inItemToAggregate?.Clone();
      DateTime tmpCurrentTimeAggregate = DateTime.Now;
      // Rounds the current time down to a bucket start by dropping the milliseconds and the
      // seconds past a multiple of the step. For example, 12:00:37.450 with step 10 becomes
      // 12:00:30.
      tmpCurrentTimeAggregate = tmpCurrentTimeAggregate.AddMilliseconds(-tmpCurrentTimeAggregate.Millisecond).AddSeconds(-(tmpCurrentTimeAggregate.Second % inSecondSteps));
      StatisticAggregate tmpReturnItem = new StatisticAggregate(inItemToAggregate ?? new Item(), tmpCurrentTimeAggregate);
      for (int tmpI = _itemAddList.Count - 1; tmpI >= 0; tmpI--) {
        Tuple<Item, DateTime> tmpItem = _itemAddList[tmpI];
        // Entries are appended as they are created, so the backward scan meets older entries. The
        // current bucket is yielded for every step the entry lies before it, which also yields
        // empty buckets between entries.
        while (tmpCurrentTimeAggregate > tmpItem.Item2) {
          yield return tmpReturnItem;
          tmpCurrentTimeAggregate = tmpCurrentTimeAggregate.AddSeconds(-inSecondSteps);
          tmpReturnItem = new StatisticAggregate(inItemToAggregate ?? new Item(), tmpCurrentTimeAggregate);
        }

        if (inItemToAggregate == null || tmpItem.Item1.Name == inItemToAggregate.Name) {
          tmpReturnItem.IncreaseCount();
        }
      }

      // The oldest bucket is yielded after the loop, so the sequence always has at least one
      // element, even with no records.
      yield return tmpReturnItem;
    }
  }
}
