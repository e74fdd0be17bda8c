// Stand-in for the Godot 3 engine's C# API: 2D canvas items, controls and buttons.
using System.Collections.Generic;

namespace Godot
{
    public class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;
        public Color Modulate { get; set; } = new Color(1, 1, 1);
        public Color SelfModulate { get; set; } = new Color(1, 1, 1);

        public Rect2 GetViewportRect()
        {
            var tmpSize = GetViewport()?.Size ?? OS.WindowSize;
            return new Rect2(0, 0, tmpSize.x, tmpSize.y);
        }
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public Vector2 Scale { get; set; } = new Vector2(1, 1);
        public int ZIndex { get; set; }
    }

    public class Sprite : Node2D
    {
        public Texture Texture { get; set; }
        public Vector2 Offset { get; set; }
    }

    public class Line2D : Node2D
    {
        private readonly List<Vector2> _points = new List<Vector2>();

        public Vector2[] Points
        {
            get => _points.ToArray();
            set
            {
                _points.Clear();
                _points.AddRange(value);
            }
        }

        public float Width { get; set; } = 10;
        public Color DefaultColor { get; set; } = new Color(1, 1, 1);

        public void AddPoint(Vector2 position)
        {
            _points.Add(position);
        }
    }

    public class CanvasLayer : Node
    {
        public Vector2 Scale { get; set; } = new Vector2(1, 1);
    }

    public class Control : CanvasItem
    {
        public const int NotificationMouseEnter = 41;
        public const int NotificationMouseExit = 42;

        public enum MouseFilterEnum
        {
            Stop = 0,
            Pass = 1,
            Ignore = 2
        }

        public enum LayoutPreset
        {
            TopLeft = 0,
            TopRight = 1,
            BottomLeft = 2,
            BottomRight = 3,
            Center = 8,
            Wide = 15
        }

        public Vector2 RectPosition { get; set; }
        public Vector2 RectSize { get; set; }
        public Vector2 RectMinSize { get; set; }
        public Vector2 RectScale { get; set; } = new Vector2(1, 1);
        public MouseFilterEnum MouseFilter { get; set; } = MouseFilterEnum.Stop;

        public virtual void _GuiInput(InputEvent @event) { }

        public void SetSize(Vector2 size)
        {
            RectSize = size;
        }

        /// <summary>
        /// Nothing is drawn, so the font is not kept.
        /// </summary>
        public void AddFontOverride(string name, Font font)
        {
        }

        /// <summary>
        /// The engine's part of GUI input: the script's _GuiInput, then the control's own handling.
        /// </summary>
        internal virtual void GuiInput(InputEvent inEvent)
        {
            _GuiInput(inEvent);
        }
    }

    public class BaseButton : Control
    {
        private bool _pressing;

        [Signal]
        public delegate void pressed();

        internal override void GuiInput(InputEvent inEvent)
        {
            base.GuiInput(inEvent);
            if (inEvent is InputEventMouseButton tmpButton && tmpButton.ButtonIndex == (int)ButtonList.Left)
            {
                // Any left release after a left press emits pressed here, wherever the pointer has
                // moved; Godot's default release mode emits it only when the pointer is still over
                // the button.
                if (tmpButton.Pressed)
                {
                    _pressing = true;
                }
                else if (_pressing)
                {
                    _pressing = false;
                    EmitSignal("pressed");
                }
            }
        }
    }

    public class Button : BaseButton
    {
    }

    public class TextureButton : BaseButton
    {
        public Texture TextureNormal { get; set; }
        public Texture TexturePressed { get; set; }
    }

    public class Label : Control
    {
        public string Text { get; set; } = "";
    }

    public class RichTextLabel : Control
    {
        private string _text = "";
        private string _bbcodeText = "";
        internal string Shown = "";

        public bool BbcodeEnabled { get; set; }

        public string Text
        {
            get => _text;
            set => Shown = _text = value ?? "";
        }

        public string BbcodeText
        {
            get => _bbcodeText;
            // Each setter here changes only its own field and Shown, and BbcodeEnabled is never
            // read; in Godot, setting BbcodeText also changes what Text returns to the tag-free
            // text.
            set => Shown = _bbcodeText = value ?? "";
        }
    }

    public class TextureRect : Control
    {
        public Texture Texture { get; set; }
    }

    public class Panel : Control { }
    public class Container : Control { }
    public class PanelContainer : Container { }
    public class BoxContainer : Container { }
    public class VBoxContainer : BoxContainer { }
    public class GridContainer : Container { }
}
