// Stand-in for the Godot 3 engine's C# API: input events and the input map's two actions.
namespace Godot
{
    public enum ButtonList
    {
        Left = 1,
        Right = 2,
        Middle = 3,
        WheelUp = 4,
        WheelDown = 5
    }

    public class InputEvent : Resource
    {
        internal const int KeyEscape = 16777217;
        internal const int KeyF1 = 16777244;

        /// <summary>
        /// The input map: ui_cancel is Escape, ui_help is F1.
        /// </summary>
        public bool IsActionPressed(string action)
        {
            // Only key presses can match here; in Godot any event bound to the action in the input
            // map can.
            if (!(this is InputEventKey tmpKey) || !tmpKey.Pressed)
                return false;
            return (action == "ui_cancel" && tmpKey.Scancode == KeyEscape)
                   || (action == "ui_help" && tmpKey.Scancode == KeyF1);
        }
    }

    public class InputEventWithModifiers : InputEvent { }

    public class InputEventMouse : InputEventWithModifiers
    {
        public Vector2 Position { get; set; }
    }

    public class InputEventMouseButton : InputEventMouse
    {
        public int ButtonIndex { get; set; }
        public bool Pressed { get; set; }
    }

    public class InputEventKey : InputEventWithModifiers
    {
        public bool Pressed { get; set; }
        public int Unicode { get; set; }
        public int Scancode { get; set; }
    }

    public class InputEventScreenTouch : InputEvent
    {
        public int Index { get; set; }
        public bool Pressed { get; set; }
        public Vector2 Position { get; set; }
    }

    public class InputEventScreenDrag : InputEvent
    {
        public int Index { get; set; }
        public Vector2 Relative { get; set; }
        public Vector2 Position { get; set; }
    }
}
