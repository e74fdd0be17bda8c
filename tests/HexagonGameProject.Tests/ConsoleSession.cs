using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GodotHost;
using HexagonGameProject.Data.Code;
using Xunit;

namespace HexagonGameProject.Tests
{
    /// <summary>
    /// Runs the game from its start and drives it through the console, as a user does.
    /// </summary>
    internal class ConsoleSession
    {
        private readonly HostConsole _console;
        internal readonly Godot.SceneTree Tree;

        internal ConsoleSession()
        {
            // Left over from an earlier game in this process, as when the menu starts a new one.
            EscapeEventHandler.SetEmptyAction();
            EscapeEventHandler.Clear();
            Tree = Program.Start();
            _console = new HostConsole(Tree);
        }

        /// <summary>
        /// Runs the console lines and gives what they printed.
        /// </summary>
        internal string Do(params string[] inLines)
        {
            var tmpOut = Console.Out;
            var tmpWriter = new StringWriter();
            Console.SetOut(tmpWriter);
            try
            {
                foreach (var tmpLine in inLines)
                    _console.Execute(tmpLine);
            }
            finally
            {
                Console.SetOut(tmpOut);
            }
            Assert.Empty(Tree.Errors);
            return tmpWriter.ToString();
        }

        /// <summary>
        /// The marked build positions: cell and screen point.
        /// </summary>
        internal List<(int X, int Y, string Screen)> Marks()
        {
            return Regex.Matches(Do("marks"), @"\((\d+), (\d+)\) at (-?\d+ -?\d+)")
                .Select(inItem => (int.Parse(inItem.Groups[1].Value), int.Parse(inItem.Groups[2].Value), inItem.Groups[3].Value)).ToList();
        }

        internal string Tile(int inX, int inY)
        {
            return Regex.Match(Do($"tile {inX} {inY}"), @"at (-?\d+ -?\d+)").Groups[1].Value;
        }

        /// <summary>
        /// How many shown nodes carry all the texts, counting those folded into runs.
        /// </summary>
        internal static int Count(string inShown, params string[] inTexts)
        {
            int tmpCount = 0;
            foreach (var tmpLine in inShown.Split('\n'))
            {
                var tmpFold = Regex.Match(tmpLine, @"^\s*\d+ x \w+: (.*)$");
                if (!tmpFold.Success)
                    tmpCount += inTexts.All(tmpLine.Contains) ? 1 : 0;
                else
                    tmpCount += Regex.Matches(tmpFold.Groups[1].Value, @"(\d+) ([^,]*)").Where(inItem => inTexts.All(inItem.Groups[2].Value.Contains)).Sum(inItem => int.Parse(inItem.Groups[1].Value));
            }
            return tmpCount;
        }

        /// <summary>
        /// Each shown node with the given text, with the lines of the nodes below it.
        /// </summary>
        internal static List<string> Branches(string inShown, string inText)
        {
            var tmpResult = new List<string>();
            var tmpLines = inShown.Split('\n');
            for (int i = 0; i < tmpLines.Length; i++)
            {
                if (!tmpLines[i].Contains(inText))
                    continue;
                int tmpIndent = tmpLines[i].Length - tmpLines[i].TrimStart().Length;
                var tmpBranch = tmpLines[i];
                for (int j = i + 1; j < tmpLines.Length && tmpLines[j].Length - tmpLines[j].TrimStart().Length > tmpIndent; j++)
                    tmpBranch += "\n" + tmpLines[j];
                tmpResult.Add(tmpBranch);
            }
            return tmpResult;
        }

        /// <summary>
        /// The number after "name:" in the text, or -1.
        /// </summary>
        internal static int Number(string inShown, string inName)
        {
            var tmpMatch = Regex.Match(inShown, Regex.Escape(inName) + @":(\d+)");
            return tmpMatch.Success ? int.Parse(tmpMatch.Groups[1].Value) : -1;
        }

        /// <summary>
        /// Places a building at a marked position nearest the centre of the screen; a mark that
        /// went stale is passed over. False if none takes it.
        /// </summary>
        internal bool Place(string inBuilding)
        {
            Do("press " + inBuilding, "wait 1");
            foreach (var tmpMark in Marks())
            {
                if (Do("click " + tmpMark.Screen, "marks").Contains("none"))
                    return true;
            }
            Do("key escape");
            return false;
        }

        /// <summary>
        /// The cells of the map's sprites that show the texture.
        /// </summary>
        internal List<(int X, int Y)> Cells(string inTexture)
        {
            return Regex.Matches(Do("show " + inTexture), @"Sprite at \((-?[\d.]+), (-?[\d.]+)\): " + Regex.Escape(inTexture))
                .Select(inItem => ((int)Math.Round(float.Parse(inItem.Groups[1].Value) / 35), (int)Math.Round(float.Parse(inItem.Groups[2].Value) / 30))).ToList();
        }

        /// <summary>
        /// Drags the map so that the cell is at the centre of the screen; gives the drag that
        /// undoes it.
        /// </summary>
        internal string CentreOn((int X, int Y) inCell)
        {
            var tmpPoint = Tile(inCell.X, inCell.Y).Split(' ').Select(float.Parse).ToArray();
            float tmpX = (512 - tmpPoint[0]) / 2, tmpY = (300 - tmpPoint[1]) / 2;
            Do($"drag 512 300 {512 + tmpX} {300 + tmpY}");
            return $"drag 512 300 {512 - tmpX} {300 - tmpY}";
        }

        /// <summary>
        /// Waits until none of the player's sites is still being built.
        /// </summary>
        internal void WaitUntilBuilt(string inPlayerColor, int inMaxSeconds)
        {
            for (int i = 0; i < inMaxSeconds / 5 && Branches(Do("show BuildingControl"), "BuildingControl").Any(inItem => inItem.Contains(inPlayerColor) && inItem.Contains("image 64x64")); i++)
                Do("wait 5");
        }
    }
}
