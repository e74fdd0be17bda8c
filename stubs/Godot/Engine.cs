// Stand-in for the Godot 3 engine's C# API: GD, Engine and OS.
using System;

namespace Godot
{
    public static class GD
    {
        public static void Print(params object[] what)
        {
            Console.WriteLine(string.Concat(what));
        }
    }

    public static class Engine
    {
        public static int TargetFps { get; set; }

        public static int GetFramesPerSecond()
        {
            return SceneTree.Current?.FramesInLastSecond ?? 0;
        }
    }

    public static class OS
    {
        private static Vector2 _windowSize = new Vector2(1024, 600);

        /// <summary>
        /// Setting it resizes the root viewport, which emits size_changed.
        /// </summary>
        public static Vector2 WindowSize
        {
            get => _windowSize;
            set
            {
                _windowSize = value;
                var tmpRoot = SceneTree.Current?.Root;
                if (tmpRoot != null)
                {
                    tmpRoot.Size = value;
                    tmpRoot.EmitSignal("size_changed");
                }
            }
        }
    }
}
