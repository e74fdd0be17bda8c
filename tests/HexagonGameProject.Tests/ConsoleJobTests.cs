/*
 * Starts the game from its main menu through ConsoleSession, sends console lines (press, hold,
 * hover, key, wait, drag, wheel, touch) and asserts on the indented scene text that "show" prints.
 * Each test builds its own session, and ConsoleSession.Do fails a test as soon as the tree logs an
 * error. The static helpers Count, Branches and Number turn that printed text into node counts,
 * subtrees and the number after a label. Where an outcome depends on random start positions or the
 * island's shape, a test restarts through escape and "Neues Spiel" a bounded number of times.
 * _startWithTwoComputerNations and _offered read the nation list that the game info panel prints
 * before its goods label.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace HexagonGameProject.Tests
{
    /// <summary>
    /// One test a job, each run from the game's start and driven through the console.
    /// </summary>
    public class ConsoleJobTests
    {
        /// <summary>
        /// The colour suffix that "show" prints on nodes tinted for the player; matched as plain
        /// text, it tells the player's slimes and buildings from those of other nations.
        /// </summary>
        private const string PlayerColor = "color #ff6699ff";

        [Fact]
        public void MainMenuShowsNewGameButtonsOverAGeneratedMap()
        {
            var tmpShown = new ConsoleSession().Do("show");

            // The labels are matched with their quotes so that only a node's own text counts, not
            // a help text that contains the same words.
            foreach (var tmpLabel in new[] { "Kleines Spiel", "Mittleres Spiel", "Grosses Spiel", "Not Safe for Web" })
                Assert.Contains($"\"{tmpLabel}\"", tmpShown);
            // Count also adds up runs folded as "N x Type: ...", so every sprite in such a run
            // counts once.
            Assert.True(ConsoleSession.Count(tmpShown, "WorldObjects/Tree.png") > 10);
            Assert.True(ConsoleSession.Count(tmpShown, "WorldObjects/Boulder.png") > 5);
            // The menu's background map ends at an x index from 140 to 149 and a y index from 90
            // to 99, and its tiles include coast.
            Assert.Matches(@"TileMap at .*cells in x \d\.\.14\d, y \d\.\.9\d: .*Coast", tmpShown);
        }

        [Fact]
        public void MenuButtonShowsItsHelpOnHoldOrHoverAndAShortClickClosesIt()
        {
            var tmpSession = new ConsoleSession();

            // A long press opens the help; "show Starte" limits the output to nodes that contain
            // that text.
            Assert.Contains("Starte ein neues Spiel", tmpSession.Do("hold Mittleres Spiel", "show Starte"));
            // A second long click closes it again.
            Assert.DoesNotContain("Starte ein neues Spiel", tmpSession.Do("hold Mittleres Spiel", "show Starte"));
            // After 0.3 s of hovering the help is still closed; the next check opens it after 0.8
            // s in all, so the hover delay lies between the two.
            Assert.DoesNotContain("Starte ein neues Spiel", tmpSession.Do("hover Kleines Spiel", "wait 0.3", "show Starte"));
            Assert.Contains("Starte ein neues Spiel", tmpSession.Do("wait 0.5", "show Starte"));
            // A release with no press on the button, as when a drag ends over it, is no click.
            var tmpButton = (Godot.Control)GodotHost.SceneText.FindButton(tmpSession.Tree.Root, "Kleines Spiel");
            // Sends a bare release event straight to the button, without the console and without a
            // press before it.
            tmpSession.Tree.Input(new Godot.InputEventMouseButton { ButtonIndex = (int)Godot.ButtonList.Left, Pressed = false }, tmpButton);
            // The menu is still shown, so the release started no game.
            Assert.Contains("\"Mittleres Spiel\"", tmpSession.Do("show"));
            // Leaving ends the hover; the full press that follows leaves no help text shown.
            Assert.DoesNotContain("Starte ein neues Spiel", tmpSession.Do("leave Kleines Spiel", "press Kleines Spiel", "show Starte"));
        }

        /// <summary>
        /// Each row gives a button, the map width and height it makes, and the most computer
        /// nations that can be placed.
        /// </summary>
        [Theory]
        [InlineData("Kleines Spiel", 100, 80, 2)]
        [InlineData("Mittleres Spiel", 160, 120, 4)]
        [InlineData("Grosses Spiel", 280, 200, 6)]
        [InlineData("Not Safe for Web", 560, 440, 8)]
        public void NewGameButtonStartsAGameOfItsSize(string inButton, int inWidth, int inHeight, int inComputerNations)
        {
            var tmpSession = new ConsoleSession();
            // The 0.2 s wait lets the game scene be built before it is shown.
            var tmpShown = tmpSession.Do("press " + inButton, "wait 0.2", "show");

            // Captures the highest x and y cell index of the map whose tiles include grass and
            // coast.
            var tmpMap = Regex.Match(tmpShown, @"cells in x \d\.\.(\d+), y \d\.\.(\d+): .*Grass.*Coast");
            // The highest index is one or two below the size: for the small game, 98 or 99.
            Assert.InRange(int.Parse(tmpMap.Groups[1].Value), inWidth - 2, inWidth - 1);
            Assert.InRange(int.Parse(tmpMap.Groups[2].Value), inHeight - 2, inHeight - 1);
            // More trees than the map is wide, e.g. over 100 on the small map; integer division
            // gives the boulder minimum, 25 there and 140 on the largest map.
            Assert.True(ConsoleSession.Count(tmpShown, "WorldObjects/Tree.png") > inWidth);
            Assert.True(ConsoleSession.Count(tmpShown, "WorldObjects/Boulder.png") > inWidth / 4);
            // The player's start: its slimes, three of them with worker icons, and its goods.
            Assert.Equal(8, ConsoleSession.Count(tmpShown, "NPC/Slime", PlayerColor));
            // Each start good must show at least once; the good is passed as the message, so a
            // failure names it.
            foreach (var tmpGood in new[] { "Rock5", "Beam6", "Mallet3", "Bread5", "Wheat5", "Sword3", "Spear3" })
                Assert.True(ConsoleSession.Count(tmpShown, tmpGood) >= 1, tmpGood);
            // Twelve textures at (5, 5) with size 115 by 90 are the building buttons, one for each
            // of the twelve buildings that GameDataTests counts.
            Assert.Equal(12, Regex.Matches(tmpShown, @"TextureRect at \(5, 5\) size \(115, 90\): Buildings/").Count);
            // [^$]* matches any character but '$', newlines included, so the pattern spans lines:
            // the right side at x 924 holds "?" above "T".
            Assert.Matches("InGameRightSide at \\(924, 0\\)[^$]*MenuLongClickButton at \\(25, 25\\)[^$]*\"\\?\"[^$]*MenuLongClickButton at \\(25, 100\\)[^$]*\"T\"", tmpShown);
            // The "!" and "S" buttons are placed at a negative x, left of their parent, with "!"
            // below "S".
            Assert.Matches("MenuLongClickButton at \\(-125, 525\\)[^$]*\"!\"[^$]*MenuLongClickButton at \\(-125, 450\\)[^$]*\"S\"", tmpShown);
            Assert.Contains("Mit dem Hilfstext Icon oben rechts", tmpShown);
            Assert.Contains("\"FPS: ", tmpShown);

            // The game info lists the player and the computer nations that found a start.
            var tmpNations = Regex.Matches(tmpSession.Do("press !", "show Deine Waren").Split("Deine Waren")[0], @"(\w+):\d+").Select(inItem => inItem.Groups[1].Value).ToList();
            Assert.Contains("Spieler", tmpNations);
            // At least the player; at most the player and every computer nation, fewer when a
            // nation found no start.
            Assert.InRange(tmpNations.Count, 1, inComputerNations + 1);
            Assert.Contains("Wirtschaft:", tmpSession.Do("press ?", "show Wirtschaft"));
        }

        [Fact]
        public void HelpTextAndSpacePauseTheGame()
        {
            var tmpSession = new ConsoleSession();
            tmpSession.Do("press Kleines Spiel", "wait 0.2");

            // "?" opens the help and also shows the pause label.
            var tmpShown = tmpSession.Do("press ?", "show");
            Assert.Contains("Wirtschaft:", tmpShown);
            Assert.Contains("\"Pause\"", tmpShown);
            // While paused the slimes stand still.
            var tmpSlimes = tmpSession.Do("show NPC/Slime");
            // Three seconds later the slimes' lines are unchanged while paused, and after the help
            // closes they differ.
            Assert.Equal(tmpSlimes, tmpSession.Do("wait 3", "show NPC/Slime"));
            tmpShown = tmpSession.Do("press ?", "show");
            Assert.DoesNotContain("Wirtschaft:", tmpShown);
            Assert.DoesNotContain("\"Pause\"", tmpShown);
            Assert.NotEqual(tmpSlimes, tmpSession.Do("wait 3", "show NPC/Slime"));

            // F1 opens and closes the same help as "?".
            Assert.Contains("Wirtschaft:", tmpSession.Do("key f1", "show"));
            Assert.DoesNotContain("Wirtschaft:", tmpSession.Do("key f1", "show"));

            var tmpPaused = tmpSession.Do("key space", "show");
            // Exactly one pause label, so pausing adds no duplicate.
            Assert.Single(Regex.Matches(tmpPaused, "\"Pause\""));
            // The game's log reaches the console.
            Assert.Contains("Update Game Speed 0", tmpPaused);
            Assert.DoesNotContain("\"Pause\"", tmpSession.Do("key space", "show"));
            // Space, then the help shown and hidden: the game runs and no pause label is left.
            Assert.Single(Regex.Matches(tmpSession.Do("key space", "press ?", "show"), "\"Pause\""));
            // Closing the help also ends the pause that space began.
            Assert.DoesNotContain("\"Pause\"", tmpSession.Do("press ?", "show"));
        }

        [Fact]
        public void BuildingButtonMarksPreviewsAndPlacesASite()
        {
            var tmpSession = new ConsoleSession();
            tmpSession.Do("press Kleines Spiel", "wait 0.2");

            // A long press on a building button shows its materials in the info dialog.
            var tmpHelp = tmpSession.Do("hold Sawmill", "show InfoDialog.png");
            Assert.Contains("Sägewerk | Benötigtes Material: | 2 * Holzbalken | 2 * Stein | Sägt Baumstämme", tmpHelp);
            // Hovering shows the same dialog after a 1 s wait; "leave" ends the hover before the
            // next button is used.
            Assert.Contains("Steinbruch | Benötigtes Material: | 2 * Holzbalken |", tmpSession.Do("hover Quarry", "wait 1", "show InfoDialog.png"));
            tmpSession.Do("leave Quarry");

            // A building button marks the free positions; the 1 s wait lets the marks appear.
            tmpSession.Do("press Lumberjack", "wait 1");
            // Marks parses the "marks" output into cells and the screen points to click.
            var tmpMark = tmpSession.Marks().First();
            // With the mouse over a mark, the building's texture is drawn with the preview tint.
            Assert.Contains("Buildings/Lumberjack.png color #a6ffffff", tmpSession.Do("move " + tmpMark.Screen, "show Lumberjack.png"));
            // The same button again cancels, and so does Escape.
            Assert.DoesNotContain("#a6ffffff", tmpSession.Do("press Lumberjack", "marks", "move " + tmpMark.Screen, "show").Split("marks: none")[1]);
            Assert.Contains("marks: none", tmpSession.Do("press Quarry", "wait 1", "key escape", "marks"));

            // Place presses the button and clicks marks until none are left.
            Assert.True(tmpSession.Place("Lumberjack"));
            // Branches gives each BuildingControl with the lines below it; Single needs exactly
            // one of them in the player's colour.
            var tmpSite = ConsoleSession.Branches(tmpSession.Do("show BuildingControl"), "BuildingControl").Single(inItem => inItem.Contains(PlayerColor));
            // A 64x64 image marks a site still under construction; WaitUntilBuilt waits on the
            // same text.
            Assert.Contains("image 64x64", tmpSite);

            // Maps 250 wide or more mark with the bitshift overlay.
            var tmpWide = new ConsoleSession();
            tmpWide.Do("press Grosses Spiel", "wait 0.2");
            Assert.True(tmpWide.Place("Quarry"));
        }

        [Fact]
        public void PlayersBuildingsRunTheWholeEconomy()
        {
            var tmpSession = new ConsoleSession();
            // The iron mine needs ore; like a user, start another game until there is some.
            for (int i = 0; ; i++)
            {
                tmpSession.Do("press Kleines Spiel", "wait 0.2");
                if (tmpSession.Place("IronMine"))
                    break;
                Assert.True(i < 5, "no ore on five maps");
                // Escape opens the in-game menu, whose "Neues Spiel" returns to the main menu for
                // the next try.
                tmpSession.Do("key escape", "press Neues Spiel");
            }
            // Each site is placed once the one before is built, so no two share the cells for
            // their materials; the quarry goes where the boulders are.
            foreach (var tmpBuilding in new[] { "Residence_small", "Lumberjack", "Quarry", "Sawmill", "Residence_small", "Forester", "Wheatfarm", "Bakery", "Smelter", "Toolsmith", "Weaponsmith", "Temple_small" })
            {
                string tmpBack = null;
                if (tmpBuilding == "Quarry")
                {
                    var tmpBoulders = tmpSession.Cells("WorldObjects/Boulder.png");
                    // Cells turns sprite pixels into cells by dividing by 35 and 30; the boulder
                    // with the most boulders within a Manhattan distance below 6 (itself included)
                    // is centred, so Place, which prefers marks near the centre, sets the quarry
                    // among them.
                    tmpBack = tmpSession.CentreOn(tmpBoulders.OrderByDescending(inItem => tmpBoulders.Count(inOther => System.Math.Abs(inOther.X - inItem.X) + System.Math.Abs(inOther.Y - inItem.Y) < 6)).First());
                }
                Assert.True(tmpSession.Place(tmpBuilding), tmpBuilding);
                // Undoing the drag lets later sites be chosen around the first centre again.
                if (tmpBack != null)
                    tmpSession.Do(tmpBack);
                // Polls every 5 s, at most 90 / 5 = 18 times.
                tmpSession.WaitUntilBuilt(PlayerColor, 90);
            }
            bool tmpSaplings = false;
            int tmpBread = 0, tmpWheat = 0;
            // 24 rounds of 30 s run twelve minutes of game time; bread and wheat rise and fall as
            // they are used, so the highest count seen is kept, and Number's -1 for a missing good
            // leaves the maximum at 0.
            for (int i = 0; i < 24; i++)
            {
                // The second "!" closes the info panel so that the next round starts with it
                // closed.
                var tmpInfo = tmpSession.Do("wait 30", "press !", "show Deine Waren", "show TreeSapling", "press !");
                tmpSaplings |= tmpInfo.Contains("TreeSapling.png");
                tmpBread = System.Math.Max(tmpBread, ConsoleSession.Number(tmpInfo, "Brot"));
                tmpWheat = System.Math.Max(tmpWheat, ConsoleSession.Number(tmpInfo, "Weizen"));
            }
            var tmpShown = tmpSession.Do("show");
            var tmpGoods = tmpSession.Do("press !", "show Deine Waren");

            // Every site was built, so the quarry and the sawmill made what the start goods lacked.
            var tmpBuildings = ConsoleSession.Branches(tmpShown, "BuildingControl").Where(inItem => inItem.Contains(PlayerColor)).ToList();
            // 12 placed sites and the iron mine; ": Buildings/" is a finished building's texture,
            // not a site's 64x64 image.
            Assert.Equal(13, tmpBuildings.Count(inItem => inItem.Contains(": Buildings/")));
            // Each worker building got its worker.
            foreach (var tmpIcon in new[] { "Drill", "Axe", "Pickaxe", "Saw", "Shovel", "Scythe", "Dough", "Tongs", "Anvil", "Forge" })
                Assert.Contains(ConsoleSession.Branches(tmpShown, PlayerColor), inItem => inItem.Contains("NPC/Icons/" + tmpIcon + ".png"));
            Assert.True(ConsoleSession.Count(tmpShown, "NPC/Slime", PlayerColor) > 8);
            Assert.True(tmpSaplings);
            Assert.True(tmpWheat > 5 && tmpBread > 5);
            // Number gives -1 for a missing name, so >= 0 checks only that these goods are listed.
            Assert.True(ConsoleSession.Number(tmpGoods, "Baumstamm") >= 0);
            Assert.True(ConsoleSession.Number(tmpGoods, "Eisenerz") >= 0);
            // The player's entry in the nation list is above zero.
            Assert.True(ConsoleSession.Number(tmpGoods, "Spieler") > 0);
            // The smiths made tools and weapons beyond the three of each at the start.
            var tmpBuilders = ConsoleSession.Branches(tmpShown, PlayerColor).Count(inItem => inItem.Contains("Icons/Mallet.png"));
            Assert.True(ConsoleSession.Number(tmpGoods, "Hammer") + tmpBuilders > 3);
            // Three swords and three spears at the start make 6, so more means the weaponsmith
            // made some.
            Assert.True(ConsoleSession.Number(tmpGoods, "Schwert") + ConsoleSession.Number(tmpGoods, "Speer") > 6);
        }
    
        /// <summary>
        /// Starts a small game with both computer nations placed; start positions are random, so a
        /// user may have to start again.
        /// </summary>
        private static void _startWithTwoComputerNations(ConsoleSession inSession)
        {
            // Three name:number entries mean the player and two computer nations; the last "!"
            // closes the panel again; at most six games are tried.
            for (int i = 0; Regex.Matches(inSession.Do("press Kleines Spiel", "wait 0.2", "press !", "show Deine Waren", "press !").Split("Deine Waren")[0], @"\w+:\d+").Count < 3; i++)
            {
                Assert.True(i < 5);
                inSession.Do("key escape", "press Neues Spiel");
            }
        }

        /// <summary>
        /// The text before the goods label: the nation list.
        /// </summary>
        private static string _offered(string inInfo)
        {
            return inInfo.Split("Deine Waren")[0];
        }

        [Fact]
        public void ComputerNationsBuildStaffAndTearDownIdleQuarries()
        {
            var tmpSession = new ConsoleSession();
            string tmpShown = "", tmpInfo = "";
            bool tmpTornDown = false;
            // How fast an economy gets going depends on the island; a game that stays stuck for
            // half an hour is started again.
            for (int tmpGame = 0; !(tmpTornDown && Regex.IsMatch(_offered(tmpInfo), @"(?!Spieler)\b\w+:[1-9]")); tmpGame++)
            {
                // At most three games are started.
                Assert.True(tmpGame < 3, "torn down: " + tmpTornDown + ", " + tmpInfo);
                if (tmpGame > 0)
                    tmpSession.Do("key escape", "press Neues Spiel");
                _startWithTwoComputerNations(tmpSession);
                var tmpQuarries = new System.Collections.Generic.HashSet<string>();
                tmpTornDown = false;
                // Up to 60 rounds of 30 s, half an hour of game time, for each game.
                for (int i = 0; i < 60 && !(tmpTornDown && Regex.IsMatch(_offered(tmpInfo), @"(?!Spieler)\b\w+:[1-9]")); i++)
                {
                    tmpShown = tmpSession.Do("wait 30", "show");
                    tmpInfo = tmpSession.Do("press !", "show Deine Waren", "press !");
                    // A quarry is known by the first line of its branch, which holds its position.
                    var tmpNow = ConsoleSession.Branches(tmpShown, "BuildingControl").Where(inItem => inItem.Contains("Quarry.png"))
                        .Select(inItem => inItem.Split('\n')[0].Trim()).ToList();
                    // A quarry seen before and missing now was torn down; the union keeps every
                    // quarry ever seen in the set.
                    tmpTornDown |= tmpQuarries.Except(tmpNow).Any();
                    tmpQuarries.UnionWith(tmpNow);
                }
            }

            var tmpTheirs = ConsoleSession.Branches(tmpShown, "BuildingControl").Where(inItem => !inItem.Contains(PlayerColor)).ToList();
            // At least five finished buildings not in the player's colour.
            Assert.True(tmpTheirs.Count(inItem => inItem.Contains(": Buildings/")) >= 5);
            // Some other nation's slime carries a worker icon.
            Assert.Contains(ConsoleSession.Branches(tmpShown, "NPC/Slime"), inItem => !inItem.Contains(PlayerColor) && Regex.IsMatch(inItem, "Icons/(Shovel|Scythe|Dough|Drill|Tongs)"));
        }

        [Fact]
        public void ClickedBuildingShowsItsStateAndOwnButtonsPauseAndDemolish()
        {
            var tmpSession = new ConsoleSession();
            tmpSession.Do("press Kleines Spiel", "wait 0.2");
            tmpSession.Do("press Lumberjack", "wait 1");
            // Place tries the marks in the same order, so the site is expected on this first
            // mark's cell.
            var tmpMark = tmpSession.Marks().First();
            tmpSession.Do("key escape");
            Assert.True(tmpSession.Place("Lumberjack"));
            // Tile gives the cell's current screen point, so the click follows the map.
            var tmpClick = "click " + tmpSession.Tile(tmpMark.X, tmpMark.Y);

            var tmpInfo = tmpSession.Do(tmpClick, "show InfoDialog.png");
            Assert.Contains("Holzfäller von Spieler | Fehlendes Baumaterial: |", tmpInfo);
            Assert.Contains("Baufortschritt: | Angeliefert: 0 von 3 |", tmpInfo);
            Assert.Contains("Status: | Warten auf Baumaterial", tmpInfo);
            // Paused, the site makes no progress; running again, it is finished.
            Assert.Contains("UI/PlayButtonNormal.png", tmpSession.Do("press PauseButtonNormal", "show PlayButton"));
            var tmpProgress = Regex.Match(tmpSession.Do(tmpClick, "show InfoDialog.png"), @"Angeliefert: \d").Value;
            // The delivery count read before the 20 s wait must still show after it.
            Assert.Contains(tmpProgress, tmpSession.Do("wait 20", tmpClick, "show InfoDialog.png"));
            Assert.Contains("UI/PauseButtonNormal.png", tmpSession.Do("press PlayButtonNormal", "show PauseButton"));
            // After 40 s running, the site is finished and waits for or has its worker.
            Assert.Matches("Holzfäller von Spieler \\| Status: \\| (Warten auf Arbeiter|Laufend)", tmpSession.Do("wait 40", tmpClick, "show InfoDialog.png"));

            // Demolished, it gives back part of what was used: a third of the beams.
            var tmpBeams = ConsoleSession.Number(tmpSession.Do("press !", "show Deine Waren", "press !"), "Holzbalken");
            Assert.Contains("UI/UndeleteButtonNormal.png", tmpSession.Do(tmpClick, "press DeleteButtonNormal", "show UndeleteButton"));
            tmpSession.Do("wait 3");
            Assert.DoesNotContain(ConsoleSession.Branches(tmpSession.Do("show"), "BuildingControl"), inItem => inItem.Contains(PlayerColor));
            // The site had 3 beams delivered; a third, 1 beam, comes back.
            Assert.Equal(tmpBeams + 1, ConsoleSession.Number(tmpSession.Do("press !", "show Deine Waren"), "Holzbalken"));

            // Another nation's building shows its owner and no buttons.
            var tmpOther = ConsoleSession.Branches(tmpSession.Do("wait 30", "show"), "BuildingControl").First(inItem => inItem.Contains(": Buildings/"));
            // Turns the node's pixel position back into a cell: y = (py + 45) / 30, and odd rows
            // are shifted by 17 pixels before dividing by 35. At (85, 75): y = 120 / 30 = 4, x =
            // 105 / 35 = 3.
            var tmpPixel = Regex.Match(tmpOther, @"at \((-?\d+), (-?\d+)\)");
            int tmpY = (int.Parse(tmpPixel.Groups[2].Value) + 45) / 30;
            int tmpX = (int.Parse(tmpPixel.Groups[1].Value) + 20 - (tmpY % 2) * 17) / 35;
            tmpInfo = tmpSession.Do("click " + tmpSession.Tile(tmpX, tmpY), "show InfoDialog.png");
            Assert.Matches(@"\| Status: \|", tmpInfo);
            Assert.DoesNotContain("von Spieler", tmpInfo);
            // No pause or delete button is shown for a building the player does not own.
            Assert.DoesNotContain("ButtonNormal", tmpInfo);
        }

        [Fact]
        public void GameInfoListsNationsByIronWithTheWinnerAndThePlayersGoods()
        {
            var tmpSession = new ConsoleSession();
            _startWithTwoComputerNations(tmpSession);

            var tmpInfo = tmpSession.Do("press !", "show Deine Waren");
            Assert.Contains("Spieler:0", tmpInfo);
            // The player's start goods, the same counts GameDataTests reads from the generated
            // world.
            Assert.Contains("Deine Waren:Stein:15 | Holzbalken:18 | Hammer:3 | Brot:5 | Weizen:5 | Schwert:3 | Speer:3", tmpInfo);
            // The label is drawn 1.3 times its size, so it is sized to fill the frame's content.
            var tmpSizes = Regex.Match(tmpInfo, @"Control at \(15, 15\) size \(([\d.]+), [\d.]+\)\s+RichTextLabel at \(0, 0\) size \(([\d.]+), ");
            Assert.Equal(float.Parse(tmpSizes.Groups[1].Value), float.Parse(tmpSizes.Groups[2].Value) * 1.3f, 1);
            // The open panel follows the goods: a site uses up beams.
            Assert.True(tmpSession.Place("Sawmill"));
            // The panel stays open and its goods update: after 30 s fewer than 18 beams.
            Assert.True(ConsoleSession.Number(tmpSession.Do("wait 30", "show Deine Waren"), "Holzbalken") < 18);

            // Up to three games; from the second one, the game restarts and the panel is opened
            // again before waiting.
            for (int tmpGame = 0; !tmpInfo.Contains("Winner"); tmpGame++)
            {
                Assert.True(tmpGame < 3, tmpInfo);
                if (tmpGame > 0)
                {
                    tmpSession.Do("key escape", "press Neues Spiel");
                    _startWithTwoComputerNations(tmpSession);
                    tmpSession.Do("press !");
                }
                // Up to 60 waits of 30 s, half an hour of game time, for a winner.
                for (int i = 0; i < 60 && !tmpInfo.Contains("Winner"); i++)
                    tmpInfo = tmpSession.Do("wait 30", "show Deine Waren");
            }
            var tmpOffered = Regex.Matches(_offered(tmpInfo), @"(\w+):(\d+)").Select(inItem => int.Parse(inItem.Groups[2].Value)).ToList();
            // The nations' numbers are listed from highest to lowest.
            Assert.Equal(tmpOffered.OrderByDescending(inItem => inItem), tmpOffered);
            // The winner's number has at least two digits.
            Assert.Matches(@"\w+:(\d\d+) Winner", tmpInfo);
            // "!" again closes the panel.
            Assert.DoesNotContain("Deine Waren", tmpSession.Do("press !", "show"));
        }

        [Fact]
        public void ItemStatisticsShowTheGraphWithItsScale()
        {
            var tmpSession = new ConsoleSession();
            // Waits 10 s so that one interval of the statistics has passed.
            tmpSession.Do("press Kleines Spiel", "wait 10");

            var tmpShown = tmpSession.Do("press S", "show InfoDialog.png");
            Assert.Matches(@"""Item Statistik: \| Item Erstellungen \| alle 10s \| \d+ \| 0""", tmpShown);
            // The graph line passes through at least three points.
            Assert.Matches(@"Line2D at \(-90, -90\): line through( \([\d.]+, [\d.]+\)){3,}", tmpShown);
            // Each refresh frees the graph it replaces.
            var tmpNodes = new System.Collections.Generic.List<Godot.Node>();
            tmpSession.Tree.Root.CollectInTreeOrder(tmpNodes);
            var tmpGraph = tmpNodes.OfType<Godot.Line2D>().Single();
            tmpSession.Do("wait 2");
            // After 2 s the graph is refreshed and the Line2D found before has been freed.
            Assert.True(tmpGraph.IsFreed);
            // The other panel closes this one; pressed again, it closes.
            Assert.DoesNotContain("Statistik", tmpSession.Do("press !", "show"));
            Assert.DoesNotContain("Statistik", tmpSession.Do("press S", "press S", "show"));
        }

        [Fact]
        public void TutorialShowsFinishedStepsStepsOnAndCloses()
        {
            var tmpSession = new ConsoleSession();
            tmpSession.Do("press Kleines Spiel", "wait 0.2");

            var tmpShown = tmpSession.Do("press T", "show");
            Assert.Contains("Willkommen! Baue zuerst einen Holzfäller", tmpShown);
            // The step button ">" appears only once a step is finished.
            Assert.DoesNotContain("\">\"", tmpShown);
            Assert.True(tmpSession.Place("Lumberjack"));
            Assert.Contains("\">\"", tmpSession.Do("show"));
            // A second one finishes no step again.
            Assert.True(tmpSession.Place("Lumberjack"));
            // The second lumberjack adds no ">", and the quarry then makes it ">>".
            Assert.DoesNotContain("\">>\"", tmpSession.Do("show"));
            Assert.True(tmpSession.Place("Quarry"));
            Assert.Contains("\">>\"", tmpSession.Do("show"));

            // Each ">" moves to the next tutorial text; "X" closes the tutorial.
            Assert.Contains("Gut! Ein Steinbruch", tmpSession.Do("press >", "show"));
            Assert.Contains("Ein Sägewerk macht", tmpSession.Do("press >", "show"));
            Assert.DoesNotContain("Ein Sägewerk macht", tmpSession.Do("press X", "show"));
        }

        [Fact]
        public void MapPansAndZoomsByMouseAndTouch()
        {
            var tmpSession = new ConsoleSession();
            tmpSession.Do("press Kleines Spiel", "wait 0.2");
            (float, float) _point(string inText) => (float.Parse(inText.Split(' ')[0]), float.Parse(inText.Split(' ')[1]));

            var tmpStart = _point(tmpSession.Tile(50, 40));
            tmpSession.Do("drag 500 300 550 320");
            // A drag by (50, 20) moves the tile by (100, 40): the map moves twice the mouse
            // distance, which is why CentreOn halves its drag.
            Assert.Equal((tmpStart.Item1 + 100, tmpStart.Item2 + 40), _point(tmpSession.Tile(50, 40)));
            tmpSession.Do("click 500 300 middle", "drag 500 300 450 280");
            // After a middle click, the opposite drag brings the tile back to its start.
            Assert.Equal(tmpStart, _point(tmpSession.Tile(50, 40)));

            // The point under the mouse stays where it is while zooming.
            var tmpUnderMouse = _point(tmpSession.Tile(50, 40));
            tmpSession.Do($"wheel up {tmpUnderMouse.Item1} {tmpUnderMouse.Item2}");
            // One wheel step up scales by 1.3.
            Assert.Contains("scale (1.3, 1.3)", tmpSession.Do("show GameWorldMap"));
            var tmpZoomed = _point(tmpSession.Tile(50, 40));
            // The tile under the mouse moves by at most 30 pixels during the zoom.
            Assert.InRange(tmpZoomed.Item1 - tmpUnderMouse.Item1, -30, 30);
            Assert.InRange(tmpZoomed.Item2 - tmpUnderMouse.Item2, -30, 30);
            tmpSession.Do("wheel up 512 300", "wheel up 512 300", "wheel up 512 300", "wheel up 512 300");
            // Five steps up in all end at 2.856, which is 1.3 to the fourth (2.8561), so the scale
            // does not pass that value.
            Assert.Contains("scale (2.856", tmpSession.Do("show GameWorldMap"));
            for (int i = 0; i < 12; i++)
                tmpSession.Do("wheel down 512 300");
            // Twelve steps down end at a scale of 0.2 and a few hundredths.
            Assert.Matches(@"scale \(0\.2\d*, ", tmpSession.Do("show GameWorldMap"));
            tmpSession.Do("wheel up 512 300", "wheel up 512 300", "wheel up 512 300", "wheel up 512 300", "wheel up 512 300", "wheel up 512 300");

            var tmpScale = Regex.Match(tmpSession.Do("show GameWorldMap"), @"scale \(([\d.]+),").Groups[1].Value;
            var tmpBefore = _point(tmpSession.Tile(50, 40));
            // A swipe of one finger by (10, 5) pans by (20, 10), twice the finger's distance, like
            // the mouse drag.
            tmpSession.Do("touch 0 300 300", "swipe 0 10 5");
            var tmpPanned = _point(tmpSession.Tile(50, 40));
            Assert.Equal(tmpBefore.Item1 + 20, tmpPanned.Item1, 1);
            Assert.Equal(tmpBefore.Item2 + 10, tmpPanned.Item2, 1);
            tmpSession.Do("touch 1 400 300", "swipe 0 -10 0");
            // A second finger makes the swipe a pinch, which changes the scale.
            Assert.DoesNotContain($"scale ({tmpScale},", tmpSession.Do("show GameWorldMap"));
            // After a pinch, one finger left does not pan until all are lifted.
            var tmpPinched = tmpSession.Tile(50, 40);
            tmpSession.Do("untouch 1", "swipe 0 10 0");
            // After the pinch the remaining finger's swipe does not pan.
            Assert.Equal(tmpPinched, tmpSession.Tile(50, 40));
        }

        [Fact]
        public void EscapeOpensTheInGameMenuThatReturnsToTheMainMenu()
        {
            var tmpSession = new ConsoleSession();
            tmpSession.Do("press Kleines Spiel", "wait 0.2");

            // Escape opens and closes the in-game menu.
            Assert.Contains("\"Neues Spiel\"", tmpSession.Do("key escape", "show"));
            Assert.DoesNotContain("\"Neues Spiel\"", tmpSession.Do("key escape", "show"));
            tmpSession.Do("key escape", "press Neues Spiel");
            var tmpShown = tmpSession.Do("show");
            Assert.Contains("MainMenu", tmpShown);
            Assert.Contains("\"Not Safe for Web\"", tmpShown);
            // Back in the main menu, the in-game building selector is gone.
            Assert.DoesNotContain("InGameLeftSelector", tmpShown);
        }

        [Fact]
        public void ResizingLaysOutTheMenuAndThePanelsAgain()
        {
            var tmpSession = new ConsoleSession();
            // At 800 by 500 the menu button is placed from the new size.
            Assert.Contains("MenuLongClickButton at (133.33333, 50) size (525, 50)", tmpSession.Do("resize 800 500", "show Kleines"));

            tmpSession.Do("press Kleines Spiel", "wait 0.2");
            var tmpShown = tmpSession.Do("resize 1300 700", "show");
            Assert.Contains("Panel at (0, 0) size (1300, 700)", tmpShown);
            Assert.Contains("GridContainer at (0, 0) size (270, 700)", tmpShown);
            // The right side sits 100 pixels from the right edge (1200 at width 1300, 924 at the
            // default 1024), and the "!" button 75 pixels above the bottom (625 at 700, 525 at
            // 600).
            Assert.Contains("InGameRightSide at (1200, 0) size (0, 700)", tmpShown);
            Assert.Contains("MenuLongClickButton at (-125, 625)", tmpShown);
            Assert.Contains("InfoDialog at (275, 25) size (900, 50)", tmpShown);
        }
    }
}
