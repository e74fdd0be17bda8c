// Stand-in for the engine's screen: the visible scene tree as text, and the buttons found by what a
// user would see on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Godot;

namespace GodotHost
{
    internal static class SceneText
    {
        private static bool _visible(Node inNode)
        {
            for (var tmpNode = inNode; tmpNode != null; tmpNode = tmpNode.GetParent())
            {
                if (tmpNode is CanvasItem tmpItem && !tmpItem.Visible)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Screen origin and scale of a node: canvas layers start anew from the screen.
        /// </summary>
        private static (Vector2, Vector2) _transform(Node inNode)
        {
            if (inNode == null)
                return (Vector2.Zero, new Vector2(1, 1));
            if (inNode is CanvasLayer tmpLayer)
                return (Vector2.Zero, tmpLayer.Scale);
            // Only position and scale are followed, whereas Godot's canvas transform also applies
            // rotation, a control's pivot offset, a canvas layer's offset and rotation, and the
            // viewport's canvas transform, such as a Camera2D's.
            var (tmpOrigin, tmpScale) = _transform(inNode.GetParent());
            switch (inNode)
            {
                case Control tmpControl:
                    return (tmpOrigin + tmpControl.RectPosition * tmpScale, tmpScale * tmpControl.RectScale);
                case Node2D tmpNode2D:
                    return (tmpOrigin + tmpNode2D.Position * tmpScale, tmpScale * tmpNode2D.Scale);
                default:
                    return (tmpOrigin, tmpScale);
            }
        }

        internal static Vector2 ScreenPosition(Control inControl)
        {
            return _transform(inControl).Item1;
        }

        /// <summary>
        /// What is shown on a button: its textures and, inside a button control, the label and icon
        /// beside it.
        /// </summary>
        internal static List<string> ButtonFaceParts(BaseButton inButton)
        {
            var tmpParts = new List<string>();
            if (inButton is TextureButton tmpTextureButton && tmpTextureButton.TextureNormal != null)
                tmpParts.Add(tmpTextureButton.TextureNormal.ResourcePath);
            if (inButton.GetParent() is Control tmpParent)
            {
                foreach (var tmpSibling in tmpParent.Children)
                {
                    if (tmpSibling is Label tmpLabel && !string.IsNullOrEmpty(tmpLabel.Text))
                        tmpParts.Add(tmpLabel.Text);
                    if (tmpSibling is TextureRect tmpRect && tmpRect.Texture != null)
                        tmpParts.Add(tmpRect.Texture.ResourcePath);
                }
            }
            return tmpParts;
        }

        internal static string ButtonFace(BaseButton inButton)
        {
            return "\"" + string.Join(" ", ButtonFaceParts(inButton)) + "\"";
        }

        /// <summary>
        /// The first visible button whose face is the text, else the first whose face contains it.
        /// </summary>
        internal static BaseButton FindButton(Node inRoot, string inText)
        {
            var tmpNodes = new List<Node>();
            inRoot.CollectInTreeOrder(tmpNodes);
            var tmpButtons = tmpNodes.OfType<BaseButton>().Where(_visible).ToList();
            return tmpButtons.FirstOrDefault(inItem => ButtonFaceParts(inItem).Contains(inText))
                   ?? tmpButtons.FirstOrDefault(inItem => ButtonFaceParts(inItem).Any(inPart => inPart.Contains(inText)));
        }

        internal static IEnumerable<string> Describe(Node inRoot, string inFilter)
        {
            return _describe(inRoot, 0, inFilter ?? "").Item1;
        }

        private static (List<string>, bool) _describe(Node inNode, int inDepth, string inFilter)
        {
            var tmpLines = new List<string>();
            var tmpOwn = new string(' ', inDepth * 2) + _text(inNode);
            var tmpMatched = tmpOwn.Contains(inFilter);
            // Below a node that matches, its whole branch is shown.
            if (tmpMatched)
                inFilter = "";
            var tmpChildren = inNode.Children.Where(inItem => !(inItem is CanvasItem tmpItem) || tmpItem.Visible).ToList();
            for (int i = 0; i < tmpChildren.Count;)
            {
                // Runs of alike siblings without children (the map's sprites) are folded into a count,
                // unless a text is asked for: then each that has it is shown.
                int tmpEnd = i;
                while (tmpEnd < tmpChildren.Count && tmpChildren[tmpEnd].Children.Count == 0 && tmpChildren[tmpEnd].GetType() == tmpChildren[i].GetType())
                    tmpEnd++;
                if (tmpEnd - i >= 5 && inFilter.Length == 0)
                {
                    var tmpFold = new string(' ', inDepth * 2 + 2) + $"{tmpEnd - i} x {tmpChildren[i].GetType().Name}: " +
                                  string.Join(", ", tmpChildren.GetRange(i, tmpEnd - i).GroupBy(_content).OrderByDescending(inItem => inItem.Count())
                                      .Select(inItem => $"{inItem.Count()} {(inItem.Key.Length == 0 ? "blank" : inItem.Key)}"));
                    tmpLines.Add(tmpFold);
                    tmpMatched = true;
                    i = tmpEnd;
                    continue;
                }
                var (tmpChildLines, tmpChildMatched) = _describe(tmpChildren[i], inDepth + 1, inFilter);
                if (tmpChildMatched)
                {
                    tmpLines.AddRange(tmpChildLines);
                    tmpMatched = true;
                }
                i++;
            }
            tmpLines.Insert(0, tmpOwn);
            return (tmpLines, tmpMatched);
        }

        private static string _text(Node inNode)
        {
            var tmpText = inNode.GetType().Name;
            switch (inNode)
            {
                case Control tmpControl:
                    tmpText += $" at {tmpControl.RectPosition} size {tmpControl.RectSize}";
                    break;
                case Node2D tmpNode2D:
                    tmpText += $" at {tmpNode2D.Position}";
                    break;
                case CanvasLayer tmpLayer:
                    tmpText += $" scale {tmpLayer.Scale}";
                    break;
                case Viewport tmpViewport:
                    tmpText += $" size {tmpViewport.Size}";
                    break;
            }
            var tmpContent = _content(inNode);
            return tmpContent.Length == 0 ? tmpText : tmpText + ": " + tmpContent;
        }

        /// <summary>
        /// What a user reads or sees on a node: texts without their markup, texture paths, colours.
        /// </summary>
        private static string _content(Node inNode)
        {
            var tmpParts = new List<string>();
            switch (inNode)
            {
                case Sprite tmpSprite:
                    tmpParts.Add(_texture(tmpSprite.Texture));
                    break;
                case TextureRect tmpRect:
                    tmpParts.Add(_texture(tmpRect.Texture));
                    break;
                case TextureButton tmpButton:
                    tmpParts.Add(_texture(tmpButton.TextureNormal));
                    break;
                case Label tmpLabel:
                    tmpParts.Add(_quote(tmpLabel.Text));
                    break;
                case RichTextLabel tmpRich:
                    tmpParts.Add(_quote(Regex.Replace(tmpRich.Shown, @"\[/?[a-z]+(=[^\]]*)?\]", "")));
                    break;
                case Line2D tmpLine:
                    tmpParts.Add($"line through {string.Join(" ", tmpLine.Points.Select(inItem => inItem.ToString()))}");
                    break;
                case TileMap tmpTileMap:
                    tmpParts.Add(_cells(tmpTileMap));
                    break;
            }
            if (inNode is CanvasItem tmpItem)
            {
                var tmpWhite = new Color(1, 1, 1).ToHtml();
                if (tmpItem.Modulate.ToHtml() != tmpWhite)
                    tmpParts.Add("color #" + tmpItem.Modulate.ToHtml());
                if (tmpItem.SelfModulate.ToHtml() != tmpWhite)
                    tmpParts.Add("color #" + tmpItem.SelfModulate.ToHtml());
            }
            return string.Join(" ", tmpParts.Where(inItem => inItem.Length > 0));
        }

        private static string _quote(string inText)
        {
            var tmpText = string.Join(" | ", (inText ?? "").Split('\n').Select(inItem => inItem.Trim()).Where(inItem => inItem.Length > 0));
            return tmpText.Length == 0 ? "" : "\"" + tmpText + "\"";
        }

        private static string _texture(Texture inTexture)
        {
            if (inTexture is ImageTexture tmpImage)
            {
                var tmpPixels = tmpImage.GetData().Pixels;
                var tmpDrawn = tmpPixels.Count(inItem => inItem.a > 0) * 100 / Math.Max(1, tmpPixels.Length);
                return $"image {tmpImage.GetWidth()}x{tmpImage.GetHeight()} {tmpDrawn}% drawn";
            }
            return inTexture?.ResourcePath.Replace("res://Data/", "") ?? "";
        }

        private static string _cells(TileMap inTileMap)
        {
            if (inTileMap.Cells.Count == 0)
                return "no cells";
            var tmpKeys = inTileMap.Cells.Keys;
            string _tileName(int inTile)
            {
                Texture tmpTexture = null;
                inTileMap.TileSet?.Tiles.TryGetValue(inTile, out tmpTexture);
                return tmpTexture == null ? "tile " + inTile : Path.GetFileNameWithoutExtension(tmpTexture.ResourcePath).Split('_')[0];
            }
            var tmpTiles = inTileMap.Cells.Values.GroupBy(_tileName).OrderByDescending(inItem => inItem.Count()).Select(inItem => $"{inItem.Count()} {inItem.Key}");
            return $"{inTileMap.Cells.Count} cells in x {tmpKeys.Min(inItem => inItem.Item1)}..{tmpKeys.Max(inItem => inItem.Item1)}, " +
                   $"y {tmpKeys.Min(inItem => inItem.Item2)}..{tmpKeys.Max(inItem => inItem.Item2)}: {string.Join(", ", tmpTiles)}";
        }
    }
}
