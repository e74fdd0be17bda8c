// Stand-in for the engine's screen, mouse and keyboard: one command a line drives the scene tree
// (frames, input, window size) and writes what a user would see.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Godot;

namespace GodotHost
{
    internal class HostConsole
    {
        internal const float FrameTime = 1f / 60;
        private readonly SceneTree _tree;
        private readonly Dictionary<int, Vector2> _fingers = new Dictionary<int, Vector2>();

        internal HostConsole(SceneTree inTree)
        {
            _tree = inTree;
        }

        /// <summary>
        /// Runs one command line; false once the console should stop.
        /// </summary>
        internal bool Execute(string inLine)
        {
            var tmpWords = inLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (tmpWords.Length == 0)
                return true;
            var tmpRest = inLine.Trim().Substring(tmpWords[0].Length).Trim();
            float F(int inIndex) => float.Parse(tmpWords[inIndex], CultureInfo.InvariantCulture);
            try
            {
                switch (tmpWords[0])
                {
                    case "quit":
                        return false;
                    case "wait":
                        RunFrames(F(1));
                        break;
                    case "press":
                    case "hold":
                        _pressButton(tmpRest, tmpWords[0] == "hold");
                        break;
                    case "hover":
                    case "leave":
                        _notifyButton(tmpRest, tmpWords[0] == "hover" ? Control.NotificationMouseEnter : Control.NotificationMouseExit);
                        break;
                    case "click":
                        var tmpButton = tmpWords.Length > 3 ? (tmpWords[3] == "right" ? ButtonList.Right : ButtonList.Middle) : ButtonList.Left;
                        _mouseButton(new Vector2(F(1), F(2)), tmpButton, true);
                        _mouseButton(new Vector2(F(1), F(2)), tmpButton, false);
                        break;
                    case "move":
                        // Godot reports pointer moves as InputEventMouseMotion with a relative
                        // offset, but here the plain mouse event goes out with only its position
                        // set.
                        _input(new InputEventMouse { Position = new Vector2(F(1), F(2)) });
                        break;
                    case "drag":
                        _drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)));
                        break;
                    case "wheel":
                        var tmpWheel = tmpWords[1] == "up" ? ButtonList.WheelUp : ButtonList.WheelDown;
                        _mouseButton(new Vector2(F(2), F(3)), tmpWheel, true);
                        _mouseButton(new Vector2(F(2), F(3)), tmpWheel, false);
                        break;
                    case "touch":
                        _fingers[int.Parse(tmpWords[1])] = new Vector2(F(2), F(3));
                        _input(new InputEventScreenTouch { Index = int.Parse(tmpWords[1]), Pressed = true, Position = new Vector2(F(2), F(3)) });
                        break;
                    case "untouch":
                        _fingers.Remove(int.Parse(tmpWords[1]), out var tmpLast);
                        _input(new InputEventScreenTouch { Index = int.Parse(tmpWords[1]), Pressed = false, Position = tmpLast });
                        break;
                    case "swipe":
                        var tmpIndex = int.Parse(tmpWords[1]);
                        var tmpRelative = new Vector2(F(2), F(3));
                        _fingers[tmpIndex] = (_fingers.TryGetValue(tmpIndex, out var tmpFrom) ? tmpFrom : Vector2.Zero) + tmpRelative;
                        _input(new InputEventScreenDrag { Index = tmpIndex, Relative = tmpRelative, Position = _fingers[tmpIndex] });
                        break;
                    case "key":
                        _key(tmpWords[1]);
                        break;
                    case "tile":
                        var tmpPoint = TileScreenPoint(new Vector2(F(1), F(2)));
                        Console.WriteLine(tmpPoint == null ? "no map" : $"tile ({tmpWords[1]}, {tmpWords[2]}) at {_point(tmpPoint.Value)}");
                        break;
                    case "marks":
                        _printMarks();
                        break;
                    case "resize":
                        _tree.Guard(() => OS.WindowSize = new Vector2(F(1), F(2)));
                        RunFrames(FrameTime);
                        break;
                    case "show":
                        foreach (var tmpLine in SceneText.Describe(_tree.Root, tmpRest))
                            Console.WriteLine(tmpLine);
                        break;
                    default:
                        Console.WriteLine("unknown command: " + tmpWords[0]);
                        break;
                }
            }
            catch (Exception tmpException) when (tmpException is FormatException || tmpException is IndexOutOfRangeException)
            {
                Console.WriteLine("usage error: " + inLine);
            }
            return true;
        }

        /// <summary>
        /// Runs frames of 1/60 s for the given game time; paced frames also take that long on the
        /// clock, as when a user holds a button.
        /// </summary>
        internal void RunFrames(float inSeconds, bool inPaced = false)
        {
            var tmpWatch = Stopwatch.StartNew();
            // Each frame gets exactly 1/60 s of game time, and unpaced frames run one after
            // another with no wait, whereas the engine's frame delta follows the real clock.
            int tmpFrames = Math.Max(1, (int)Math.Round(inSeconds / FrameTime));
            for (int i = 0; i < tmpFrames; i++)
            {
                _tree.Frame(FrameTime);
                if (inPaced)
                {
                    var tmpAhead = (i + 1) * FrameTime * 1000 - tmpWatch.ElapsedMilliseconds;
                    if (tmpAhead > 0)
                        Thread.Sleep((int)tmpAhead);
                }
            }
        }

        private void _input(InputEvent inEvent, Control inGuiTarget = null)
        {
            _tree.Input(inEvent, inGuiTarget);
            RunFrames(FrameTime);
        }

        private void _mouseButton(Vector2 inPosition, ButtonList inButton, bool inPressed, Control inGuiTarget = null)
        {
            _input(new InputEventMouseButton { Position = inPosition, ButtonIndex = (int)inButton, Pressed = inPressed }, inGuiTarget);
        }

        private void _drag(Vector2 inFrom, Vector2 inTo)
        {
            _mouseButton(inFrom, ButtonList.Right, true);
            for (int i = 1; i <= 10; i++)
                _input(new InputEventMouse { Position = inFrom + (inTo - inFrom) * (i / 10f) });
            _mouseButton(inTo, ButtonList.Right, false);
        }

        private void _key(string inKey)
        {
            var tmpKey = inKey == "space" ? new InputEventKey { Unicode = ' ', Scancode = ' ' }
                : inKey == "escape" ? new InputEventKey { Scancode = InputEvent.KeyEscape }
                : inKey == "f1" ? new InputEventKey { Scancode = InputEvent.KeyF1 }
                : null;
            if (tmpKey == null)
            {
                Console.WriteLine("unknown key: " + inKey);
                return;
            }
            tmpKey.Pressed = true;
            _input(tmpKey);
            _input(new InputEventKey { Unicode = tmpKey.Unicode, Scancode = tmpKey.Scancode, Pressed = false });
        }

        private void _pressButton(string inText, bool inHold)
        {
            var tmpButton = SceneText.FindButton(_tree.Root, inText);
            if (tmpButton == null)
            {
                Console.WriteLine("no button: " + inText);
                return;
            }
            var tmpPosition = SceneText.ScreenPosition(tmpButton) + tmpButton.RectSize / 2;
            Console.WriteLine((inHold ? "hold " : "press ") + SceneText.ButtonFace(tmpButton));
            // The button goes to the tree as the GUI target along with its centre, whereas in the
            // engine the GUI finds the control under the pointer itself.
            _mouseButton(tmpPosition, ButtonList.Left, true, tmpButton);
            if (inHold)
                RunFrames(0.5f, true);
            _mouseButton(tmpPosition, ButtonList.Left, false, tmpButton);
        }

        private void _notifyButton(string inText, int inNotification)
        {
            var tmpButton = SceneText.FindButton(_tree.Root, inText);
            if (tmpButton == null)
            {
                Console.WriteLine("no button: " + inText);
                return;
            }
            // Godot sends mouse-enter and mouse-exit itself as the pointer crosses a control, but
            // here the pointer is placed on the button's centre and the notification is called on
            // the button directly.
            _tree.Root.MousePosition = SceneText.ScreenPosition(tmpButton) + tmpButton.RectSize / 2;
            _tree.Guard(() => tmpButton._Notification(inNotification));
            RunFrames(FrameTime);
        }

        private TileMap _baseTileMap()
        {
            var tmpMapNode = _findNode<GameWorldMap>(_tree.CurrentScene);
            return tmpMapNode?.GetChild(0)?.GetChild(1) as TileMap;
        }

        private static T _findNode<T>(Node inNode) where T : Node
        {
            if (inNode == null || inNode is T)
                return inNode as T;
            return inNode.Children.Select(_findNode<T>).FirstOrDefault(inItem => inItem != null);
        }

        /// <summary>
        /// Where the centre of a map cell is drawn now, after panning and zooming.
        /// </summary>
        internal Vector2? TileScreenPoint(Vector2 inCell)
        {
            var tmpTileMap = _baseTileMap();
            if (tmpTileMap == null)
                return null;
            var tmpScale = tmpTileMap.GetParent<CanvasLayer>().Scale;
            return (tmpTileMap.MapToWorld(inCell) + tmpTileMap.CellSize / 2 + tmpTileMap.Position) * tmpScale;
        }

        private void _printMarks()
        {
            var tmpOverlay = _baseTileMap()?.GetChild(0) as TileMap;
            if (tmpOverlay == null || tmpOverlay.ZIndex < 0 || tmpOverlay.Cells.Count == 0)
            {
                Console.WriteLine("marks: none");
                return;
            }
            var tmpCentre = OS.WindowSize / 2;
            var tmpNearest = tmpOverlay.Cells.Keys
                .Select(inItem => new Vector2(inItem.Item1, inItem.Item2))
                .OrderBy(inItem => _distance(TileScreenPoint(inItem).Value, tmpCentre))
                .Take(5)
                .Select(inItem => $"({inItem.x}, {inItem.y}) at {_point(TileScreenPoint(inItem).Value)}");
            Console.WriteLine($"marks: {tmpOverlay.Cells.Count}: " + string.Join("; ", tmpNearest));
        }

        private static float _distance(Vector2 inA, Vector2 inB)
        {
            return (inA.x - inB.x) * (inA.x - inB.x) + (inA.y - inB.y) * (inA.y - inB.y);
        }

        private static string _point(Vector2 inPoint)
        {
            return $"{Math.Round(inPoint.x)} {Math.Round(inPoint.y)}";
        }
    }
}
