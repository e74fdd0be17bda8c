// Stand-in for the Godot 3 engine as the host of the game: sets the window, maps res:// to the game
// root, instances the scenes, loads the main menu and runs frames as the console asks.
using System;
using System.Globalization;
using Godot;

namespace GodotHost
{
    internal static class Program
    {
        internal static SceneTree Start(string inGameRoot = null)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            if (inGameRoot != null)
                ResourceLoader.Root = inGameRoot;
            PackedScene.Builder = Scenes.Build;
            var tmpTree = new SceneTree();
            OS.WindowSize = new Vector2(1024, 600);
            tmpTree.Guard(() => tmpTree.SetScene(Scenes.MainMenu));
            return tmpTree;
        }

        private static int Main(string[] inArgs)
        {
            var tmpConsole = new HostConsole(Start(inArgs.Length > 0 ? inArgs[0] : null));
            string tmpLine;
            while ((tmpLine = Console.ReadLine()) != null && tmpConsole.Execute(tmpLine))
            {
            }
            return 0;
        }
    }
}
