using System.Collections.Generic;
using Godot;
using System.Linq;
using Godot.Collections;

namespace HexagonGameProject.Data.Code.Model
{
    public class LineChart : Control
    {
        public override void _Ready()
        {
            UpdateChart();
        }
        private List<float> chartPoints = new List<float>();

        public void AddChartPoint(float y)
        {
            chartPoints.Add(y);
            UpdateChart();
        }

        // Update the chart view
        public void UpdateChart()
        {
            // Each update drops the previous "CanvasLayer" child and builds a fresh one under the
            // same name, so every call redraws the whole chart from scratch.
            Node tmpOldLayer = GetNode("CanvasLayer");
            RemoveChild(tmpOldLayer);
            tmpOldLayer.QueueFree();
            CanvasLayer c = new CanvasLayer() { Name = "CanvasLayer" };
            AddChild(c);
            // With no points, or a largest point of zero, the scale top is 1, which keeps
            // InverseLerp from dividing by a zero range.
            float maxY = chartPoints.Count > 0 && chartPoints.Max() != 0 ? chartPoints.Max() : 1;
            float minY = 0;

            // Create a Line2D node to draw the line
            Line2D line = new Line2D();
            c.AddChild(line);
            line.DefaultColor = new Color(1, 0, 0);
            line.Width = 2f;

            // Create the points of the line
            for (int i = 0; i < chartPoints.Count - 1; i++)
            {
                // Values are scaled into 0..1 against the largest point, so the highest value
                // lands at RectSize.y.
                float normalizedY1 = Mathf.InverseLerp(minY, maxY, chartPoints[i]);
                float normalizedY2 = Mathf.InverseLerp(minY, maxY, chartPoints[i + 1]);
                // Points sit 20 pixels apart horizontally, so 10 values span 180 pixels.
                line.AddPoint(new Vector2(i * 20, normalizedY1 * RectSize.y));
                line.AddPoint(new Vector2((i + 1) * 20, normalizedY2 * RectSize.y));
            }
            // One horizontal guide line is drawn every 10 units from 0 up to maxY; a maxY of 35
            // gives guides at 0, 10, 20 and 30.
            var y = 0;
            while (y <= maxY)
            {
                float position = Mathf.InverseLerp(minY, maxY, y) * RectSize.y;

                Line2D guideLine = new Line2D();
                c.AddChild(guideLine);
                // Set the properties of the Line2D node
                guideLine.DefaultColor = new Color(0, 0, 1);
                guideLine.Width = 1f;
                guideLine.AddPoint(new Vector2(0, position));
                guideLine.AddPoint(new Vector2(RectSize.x, position));
                y += 10;
            }
        }
    }
}
