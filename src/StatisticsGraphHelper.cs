/*
 * Turns a nation's aggregated statistics into a 180x180 polyline. It returns the line together
 * with the value used as the graph's top, so the caller can label the scale.
 */
using Godot;
using HexagonGameProject.Data.Code.Model;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code
{
    public static class StatisticsGraphHelper
    {
        public static (Line2D, int) CreateTextureForStatistic(NationStatistics inStatistics, int inSteps)
        {
            float tmpHeight = 180;
            float tmpWidth = 180;

            // The first aggregate is skipped and inSteps+1 points are kept. The list is padded to
            // at least three points with empty aggregates.
            List<StatisticAggregate> tmpAggregationList = inStatistics.GetStatisticsAggregated(null, 10).Skip(1).Take(inSteps + 1).ToList();
            while (tmpAggregationList.Count < 3)
                tmpAggregationList.Add(new StatisticAggregate(new Item(), System.DateTime.MinValue));
                        
            int tmpMaxValue = tmpAggregationList.Max(inItem => inItem.Count);
            // A maximum of 0 becomes 1, so an all-zero series does not divide by zero.
            tmpMaxValue = tmpMaxValue == 0 ? 1 : tmpMaxValue;

            int tmpIndex = 0;
            float tmpStep = tmpWidth / inSteps;
            Line2D tmpGraph = new Line2D()
            {
                Width = 3,
                Points = tmpAggregationList.Select(inItem => new Vector2(tmpStep * tmpIndex++, tmpHeight - (tmpHeight * inItem.Count / tmpMaxValue))).ToArray()
            };

            return (tmpGraph, tmpMaxValue);
        }
    }
}
