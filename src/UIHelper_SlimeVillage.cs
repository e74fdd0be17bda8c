/*
 * Builds and updates the in-game Godot overlay: layout on resize, the statistics, help and
 * tutorial buttons, an FPS label, object pop-overs and a pause label. InGameOverlayState keeps
 * references to UI nodes. UILayer, GameMenuLayer, LeftSelector and RightSelector must be assigned
 * before CreateOverlay runs, and CreateOverlay must run before Resize, which moves the buttons it
 * creates. CreateOverlay also starts a repeating game timer that refreshes whichever statistics
 * panel is open. GodotEventObject is a Godot.Object whose methods serve as targets for button
 * "pressed" signals, forwarding each click to the overlay or to a Building. Each show method frees
 * what it replaces, so at most one object pop-over and one bottom-right panel exist at a time.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code
{
    public class InGameOverlayState
    {
        /// <summary>
        /// The map supplies the asset library, the timers, the nations and the host nation's
        /// statistics.
        /// </summary>
        private GameMapInformation _map;

        public Node UILayer;
        public Node GameMenuLayer;
        public InGameLeftSelector LeftSelector;
        public InGameRightSide RightSelector;
        public Label GamePausedLayer;
        Sprite _objectInfoPanel;
        GameTimer _timer;
        /// <summary>
        /// 200x300 divided by 1.3 gives about 153.8x230.8. The label is later scaled by 1.3, so on
        /// screen it covers about 200x300.
        /// </summary>
        private static Vector2 _popoverSize = new Vector2(200, 300) / new Vector2(1.3f, 1.3f);
        private UI.MenuLongClickButton _showGameStatistic;
        UI.InfoDialog _gameStatisticsInfoPanel;
        private UI.MenuLongClickButton _showGameItemUsageStatistics;
        Sprite _gameItemUsageStatisticsInfoPanel;
        private RichTextLabel _fpsCounter;
        Vector2 _currentScreenSize;
        /// <summary>
        /// Set once, by the first statistics refresh in which some nation has more than 9 iron, and
        /// never reset afterwards.
        /// </summary>
        private string _winnerNation = null;

        public InGameOverlayState(GameMapInformation inMap)
        {
            _map = inMap;
        }

        public List<Building> GetBuildingList()
        {
            // Builds a fresh Building in the New state for every building entry in the asset
            // library.
            return _map.AssetLibrary.BuildingList.Select(inItem => BuildingHelper.FromConfig(inItem, _map, NewBuildingState.New)).ToList();
        }

        /**
         *  Aktualisiert die FPS-Anzeige
         */
        public void UpdateGameEngineInformation()
        {
            if (this._fpsCounter != null)
            {
                this._fpsCounter.Text = "FPS: " + Godot.Engine.GetFramesPerSecond();
            }
        }

        /**
         *  ermöglicht das Plazieren eines Gebäudes auf der Karte
         */
        public void BuildingClicked(string inBuildingType)
        {
            // Any open pop-over is closed before placement mode starts, so it cannot stay over the
            // map.
            this.ClearAllElementOverlay();
            this._map.BuildingToPlace = inBuildingType;

            EscapeEventHandler.Push(new HidePlaceBuildingOnMap(this._map));
        }

        /**
         *  Anpassung an bestimmte Auflösungen
         */
        public void Resize(Vector2 inNewUISize)
        {
            // Stored so the pause label can be centred later, when the game is paused between
            // resizes.
            this._currentScreenSize = inNewUISize;
            _updatePauseTextPosition();
            // The left panel is 135 px wide by default and 270 px when the width exceeds 1200. It
            // drops to 85 px when either side is under 450; that check comes last and wins. For
            // example, 1300x400 gives 85.
            var tmpLeftSize = 135;
            if (inNewUISize.x > 1200)
            {
                tmpLeftSize = 270;
            }

            if (inNewUISize.x < 450 || inNewUISize.y < 450)
            {
                tmpLeftSize = 85;
            }

            // Relies on the UILayer's first two children being the tutorial dialog and then the
            // help dialog.
            var tmpTutorialPanel = this.UILayer.GetChild<UI.InfoDialog>(0);
            var tmpHelpTextPanel = this.UILayer.GetChild<UI.InfoDialog>(1);

            // The space between the left panel and the right edge, less 90 px. For example, width
            // 1000 with a 135 px left panel gives 775.
            var tmpNewWidthForInfoDialogs = inNewUISize.x - tmpLeftSize - 90;

            tmpTutorialPanel.RectPosition = new Vector2(tmpLeftSize + 5, 25);
            tmpTutorialPanel.Resize(new Vector2(tmpNewWidthForInfoDialogs, 50));

            tmpHelpTextPanel.RectPosition = new Vector2(tmpLeftSize + 5, 88);
            tmpHelpTextPanel.Resize(new Vector2(tmpNewWidthForInfoDialogs, inNewUISize.y - 140));

            // Puts each button 60 px in from the bottom-right corner, with the item statistics
            // button another 60 px above.
            this._showGameStatistic.RectPosition = inNewUISize - new Vector2(60, 60);

            this._showGameItemUsageStatistics.RectPosition = inNewUISize - new Vector2(60, 120);

            // The left selector's parent panel spans the whole screen, while the selector itself
            // gets only the left width.
            this.LeftSelector.GetParent<Panel>().RectSize = inNewUISize;
            this.LeftSelector.Resize(new Vector2(tmpLeftSize, inNewUISize.y));

            // The right side is a fixed 100 px strip along the right edge, as tall as the screen.
            this.RightSelector.RectPosition = new Vector2(inNewUISize.x - 100, 0);
            this.RightSelector.Resize(new Vector2(100, inNewUISize.y));

            GameEventHandler.Get().Log("Resize " + inNewUISize, null);
        }

        /// <summary>
        /// Depth-first walk: every descendant of type T gets the action, a parent before its own
        /// children, at any nesting depth.
        /// </summary>
        private void _actionOnControlRecursive<T>(Node inParent, Action<T> inElementAction)
            where T : Node
        {
            foreach (var tmpElement in inParent.GetChildren())
            {
                if (tmpElement is T)
                {
                    inElementAction((tmpElement as T));
                }

                _actionOnControlRecursive((tmpElement as Node), inElementAction);
            }
        }

        /**
         *  Erstellen der Schaltflächen für das GameInfo und das Item-Usage Panel
         */
        public void CreateOverlay()
        {
            // The button is connected to a new GodotEventObject with the button bound as the
            // argument. ToggleGameStatistics can then place the panel relative to the button that
            // was pressed.
            this._showGameStatistic = GameMenuLayer.GetChildByTypeRecursive<InGameRightSide>().AddBottomButton();
            this._showGameStatistic.Connect("pressed", new GodotEventObject() { Map = this._map }, "ToggleGameInfo", new Godot.Collections.Array() { _showGameStatistic });
            this._showGameStatistic.SetText("!");
            this._showGameStatistic.SetSize(new Vector2(50, 50));
            this._showGameStatistic.SetFontSize(30);

            this._showGameItemUsageStatistics = GameMenuLayer.GetChildByTypeRecursive<InGameRightSide>().AddBottomButton();
            this._showGameItemUsageStatistics.Connect("pressed", new GodotEventObject() { Map = this._map }, "ToggleItemInfo", new Godot.Collections.Array() { this._showGameItemUsageStatistics });
            this._showGameItemUsageStatistics.SetText("S");
            this._showGameItemUsageStatistics.SetSize(new Vector2(50, 50));
            this._showGameItemUsageStatistics.SetFontSize(30);

            var tmpHelpTextBtn = GameMenuLayer.GetChildByTypeRecursive<InGameRightSide>().AddTopButton();
            // The Map node is found by going up three parents from LeftSelector and then searching
            // down, so this depends on the scene tree's shape.
            tmpHelpTextBtn.Connect("pressed", this.LeftSelector.GetParent().GetParent().GetParent().GetChildByTypeRecursive<Map>(), "ToggleHelptext");
            tmpHelpTextBtn.SetText("?");
            tmpHelpTextBtn.SetSize(new Vector2(50, 50));
            tmpHelpTextBtn.SetFontSize(30);

            var tmpTutorialBtn = GameMenuLayer.GetChildByTypeRecursive<InGameRightSide>().AddTopButton();
            tmpTutorialBtn.Connect("pressed", this.LeftSelector.GetParent().GetParent().GetParent().GetChildByTypeRecursive<Map>(), "ToggleTutorial");
            tmpTutorialBtn.SetText("T");
            tmpTutorialBtn.SetSize(new Vector2(50, 50));
            tmpTutorialBtn.SetFontSize(30);

            this._fpsCounter = new RichTextLabel();
            // The FPS label ignores the mouse, so clicks pass through to the map;
            // UpdateGameEngineInformation fills its text.
            this._fpsCounter.MouseFilter = Control.MouseFilterEnum.Ignore;
            this._fpsCounter.RectSize = new Vector2(150, 100);
            this._fpsCounter.RectPosition = new Vector2(140, 3);
            this._fpsCounter.RectScale = new Vector2(1.5f, 1.5f);
            GameMenuLayer.AddChild(_fpsCounter);

            // The repeating callback refreshes the open statistics panel; either panel may be
            // closed at any time.
            this._map.IngameTimer.StartNewTimer(1, _updateGameStatisticsText);
        }

        private void _updateGameStatisticsText(GameTimer inTimer)
        {
            // The null-conditional means a closed statistics panel is simply skipped.
            this._gameStatisticsInfoPanel?.SetText(this._getGameStatisticsText());
            this._updateItemStatistics(this._gameItemUsageStatisticsInfoPanel);
        }

        /**
         *  Beseitigt aller Overlays, die in #ShowObjectInfo(..) erstellt werden
         */
        public void ClearAllElementOverlay()
        {
            // QueueFree deletes at the end of the frame. Clearing the field stops a second call
            // from freeing it again.
            this._objectInfoPanel?.QueueFree();
            this._objectInfoPanel = null;
        }

        /**
         *  Erstellt ein PopOver-Info, das sich an die Position des Objekts orientiert, von dem es verwendet wird
         */
        public void ShowObjectInfo(Vector2 inPixelOffset, Node inParentNode, List<Tuple<Func<BaseButton>, Action<BaseButton>, Action<BaseButton>>> inButtonsFromRight, params string[] inContentToDisplay)
        {
            // With no parent, nothing is shown and any existing pop-over is left in place.
            if (inParentNode == null)
            {
                return;
            }
            this.ClearAllElementOverlay();
            this._objectInfoPanel = new Sprite();

            var tmpLabel = _fillPopoverDialogWithTextLabel(inPixelOffset, this._objectInfoPanel);
            // Each tuple holds a factory (Item1), a look setup (Item2) and a press action (Item3).
            // Buttons go from right to left: the first at x = 153.8 - 110 ≈ 43.8, the next 70 px
            // further left at about -26.2, all at y = -150.
            if (inButtonsFromRight.Count > 0)
            {
                // Three blank lines push the text below the button row.
                tmpLabel.BbcodeText = $"\n\n\n";
                var tmpXValue = _popoverSize.x - 110;
                var tmpBtnSize = 50;
                foreach (var tmpButtonInfo in inButtonsFromRight)
                {
                    var tmpButton = tmpButtonInfo.Item1();
                    tmpButton.RectSize = new Vector2(tmpBtnSize, tmpBtnSize);
                    tmpButton.RectPosition = new Vector2(tmpXValue, -150);

                    // Item2 runs once now and again after every press, so the icon follows the
                    // state that Item3 just toggled.
                    tmpButtonInfo.Item2(tmpButton);
                    new GodotEventObject()
                    {
                        Action = (inSender) =>
                        {
                            tmpButtonInfo.Item3(inSender);
                            tmpButtonInfo.Item2(tmpButton);
                        }

                    }.SetPressedAction(tmpButton);

                    this._objectInfoPanel.AddChild(tmpButton);
                    tmpXValue -= (tmpBtnSize + 20);
                }

            }
            foreach (var tmpContent in inContentToDisplay)
            {
                // Each content string goes on its own line after the existing text.
                tmpLabel.BbcodeText += "\n" + tmpContent;
            }

            // The pop-over becomes a child of the given node, so its offset is in that node's
            // coordinates.
            inParentNode.AddChild(this._objectInfoPanel);
        }

        public void ShowObjectInfo(Vector2 inPixelOffset, Node inParentNode, params string[] inContentToDisplay)
        {
            this.ShowObjectInfo(inPixelOffset, inParentNode, new List<Tuple<Func<BaseButton>, Action<BaseButton>, Action<BaseButton>>>(), inContentToDisplay);
        }

        private static RichTextLabel _fillPopoverDialogWithTextLabel(Vector2 inPixelOffset, Sprite inObjectInfoPanel)
        {
            inObjectInfoPanel.Texture = ResourceLoader.Load("res://Data/UI/InfoDialog.png") as Texture;
            inObjectInfoPanel.Position = inPixelOffset;
            // The high ZIndex draws the pop-over above the map's nodes.
            inObjectInfoPanel.ZIndex = 2000;

            var tmpHelpText = new RichTextLabel();
            tmpHelpText.MouseFilter = Control.MouseFilterEnum.Ignore;
            tmpHelpText.RectScale = new Vector2(1.3f, 1.3f);
            // A Sprite is centred on its position by default, so these negative fractions of the
            // texture size move the label near the texture's top-left corner.
            tmpHelpText.RectPosition = inObjectInfoPanel.Texture.GetSize() * new Vector2(-0.42f, -0.43f);
            tmpHelpText.SetSize(_popoverSize);
            tmpHelpText.BbcodeEnabled = true;
            inObjectInfoPanel.AddChild(tmpHelpText);
            return tmpHelpText;
        }

        /**
         *  Gameinformation - Overlay ein-/ausschalten
         */
        public void ToggleGameStatistics(Control inSender)
        {
            // If the game statistics are open, a press closes every bottom-right panel and stops.
            // Otherwise both panels are cleared and this one opens, so it also replaces an open
            // item panel.
            if (this._gameStatisticsInfoPanel != null)
            {
                this._clearBottomRightInfo();
                return;
            }
            this._clearBottomRightInfo();
            var tmpText = this._getGameStatisticsText();
            this._gameStatisticsInfoPanel = Helper.SceneLoaderHelper.LoadInfoDialog(tmpText);
            this._gameStatisticsInfoPanel.ButtonTimerSupport = _map.ButtonTimer;

            // Each line adds 300/12 = 25 px of height, plus a 55 px margin. For example, 6
            // newlines give 6*300/12 + 55 = 205.
            var tmpLineCount = tmpText.Count(inItem => inItem == '\n');
            this._gameStatisticsInfoPanel.SetSize(new Vector2(200, tmpLineCount * 300 / 12 + 55));
            // The panel's bottom-right corner goes 15 px left of and 60 px below the button's
            // top-left corner.
            this._gameStatisticsInfoPanel.RectPosition = (inSender.RectPosition - this._gameStatisticsInfoPanel.RectSize + new Vector2(- 15, 60));
            inSender.GetParent().AddChild(this._gameStatisticsInfoPanel);
        }

        /**
         *  Itemstatistik - Overlay ein-/ausschalten
         */
        public void ToggleItemStatistics(Control inSender)
        {
            if (this._gameItemUsageStatisticsInfoPanel != null)
            {
                this._clearBottomRightInfo();
                return;
            }
            this._clearBottomRightInfo();
            var tmpGameItemUsageStatistics = this._gameItemUsageStatisticsInfoPanel = new Sprite();
            // The pop-over is centred 140 px left of and 65 px above the button.
            _fillPopoverDialogWithTextLabel(inSender.RectPosition - new Vector2(140, 65), tmpGameItemUsageStatistics);
            // The graph is added after the label, so the label stays child 0 and the graph is the
            // last child. _updateItemStatistics and _set2DLineOnItemGraph rely on that order.
            this._set2DLineOnItemGraph();
            inSender.GetParent().AddChild(tmpGameItemUsageStatistics);
        }

        /**
         *  Itemstatistik - Graph Aktualisierung
         */
        private void _set2DLineOnItemGraph()
        {
            // Draws the host nation's statistic as a graph, using the argument 10 that matches the
            // "alle 10s" text, and returns the total count used as the top axis value.
            var (tmpGraph, tmpTotalItemCount) = StatisticsGraphHelper.CreateTextureForStatistic(this._map.GetHostNation().Statistic, 10);
            tmpGraph.Position = new Vector2(-90, -90);
            this._gameItemUsageStatisticsInfoPanel.AddChild(tmpGraph);
            // The count and the 0 are split by blank lines so they sit beside the top and bottom
            // of the graph.
            this._gameItemUsageStatisticsInfoPanel.GetChild<RichTextLabel>(0).BbcodeText = $"Item Statistik:\nItem Erstellungen \nalle 10s\n{tmpTotalItemCount}\n\n\n\n\n\n\n\n\n0";
        }

        /**
         *  Entfernt alle untenrechts angezeigten Informationen
         */
        private void _clearBottomRightInfo()
        {
            // Both panels are freed and nulled, which is what lets each toggle treat a null field
            // as closed.
            this._gameStatisticsInfoPanel?.QueueFree();
            this._gameStatisticsInfoPanel = null;

            this._gameItemUsageStatisticsInfoPanel?.QueueFree();
            this._gameItemUsageStatisticsInfoPanel = null;
        }

        /**
         *  Aktualisiert Itemgraph und holt alle nötigen Informationen aus der Spiellogik
         */
        private void _updateItemStatistics(Sprite inInnerSprite)
        {
            // The caller passes the same panel field, so this only redraws while the item panel is
            // open.
            if (inInnerSprite != null)
            {
                // The graph is the last child, added after the label, so it is removed and freed
                // before a new one is drawn.
                var tmpChildren = this._gameItemUsageStatisticsInfoPanel.GetChildren();
                var tmpOldGraph = tmpChildren[tmpChildren.Count - 1] as Node;
                this._gameItemUsageStatisticsInfoPanel.RemoveChild(tmpOldGraph);
                tmpOldGraph.QueueFree();
                this._set2DLineOnItemGraph();
            }
        }

        /**
         *  Liefert alle Statistken über ein laufendes Spiel als String im Rich-Text-Label-Format
         */
        private string _getGameStatisticsText()
        {
            // Nations are sorted by iron count from highest to lowest, with ties broken by lower
            // nation id first.
            var tmpNationIronList = this._map.GetNationInformation(inItem => new Tuple<string, int, int>(inItem.NameText, inItem.NationId, inItem.GetIronCount())).OrderByDescending(inItem => inItem.Item3).ThenBy(inItem => inItem.Item2).ToList();

            if (this._winnerNation == null)
            {
                // The first match in sort order has the most iron. Once set, the winner stays even
                // if another nation later overtakes it.
                this._winnerNation = tmpNationIronList.FirstOrDefault(inItem => inItem.Item3 > 9)?.Item1;
            }

            // The winner is matched by display name; each row is one two-cell table line.
            var tmpUIString = tmpNationIronList.Select(inItem => $"[cell]{inItem.Item1}:[/cell][cell]{inItem.Item3}{(this._winnerNation == inItem.Item1 ? " Winner" : "")}[/cell]\n");
            var tmpText = "[table=2]";
            foreach (var item in tmpUIString)
            {
                tmpText += item;
            }
            // A heading table follows, then a two-column table of the host nation's inventory,
            // with item names translated.
            tmpText += $"[/table]\n\n[table=1][cell]{Settings.Get().GetLanguageText("PlayerInventar")}[/cell][/table][table=2]";


            foreach (var item in this._map.GetHostNation().GetCurrentInventar())
            {
                tmpText += $"[cell]{Settings.Get().GetLanguageText(item.Item1)}:[/cell][cell]{item.Item2}[/cell]\n";
            }
            
            tmpText += "[/table]";
            return tmpText;
        }

        private Node _getIngameOverlayLayer()
        {
            // Depends on the scene order: the second child of the first child of the UILayer's
            // parent.
            return this.UILayer.GetParent().GetChild(0).GetChild(1);
        }

        /**
         * Anzeige der Pausierung des Spieles
         */
        public void UpdateGameSpeed(float inSpeed)
        {
            GameEventHandler.Get().Log("Update Game Speed " + inSpeed, null);
            // Only an exact speed of 0 counts as paused; any other speed removes the label.
            if(inSpeed == 0.0f)
            {
                // The label shown is freed first, so only one pause label is ever on screen.
                this.GamePausedLayer?.QueueFree();
                this.GamePausedLayer = new Label();
                this.GamePausedLayer.Text = Settings.Get().GetLanguageText("GamePaused");
                // Uses the size from the last Resize; before any Resize the size is zero, which
                // places the label at (-150,-10).
                this._updatePauseTextPosition();
                this.UILayer.AddChild(this.GamePausedLayer);
                return;
            }

            this.GamePausedLayer?.QueueFree();
            this.GamePausedLayer = null;
        }

        /**
         * Aktualisierung der Position des #GamePausedLayer Labels
         */
        private void _updatePauseTextPosition()
        {
            if (this.GamePausedLayer != null)
            {
                // The label is scaled 4x and placed 150 px left of and 10 px above the screen
                // centre.
                this.GamePausedLayer.RectScale = new Vector2(4, 4);
                this.GamePausedLayer.RectPosition = new Vector2(this._currentScreenSize.x / 2 - 150, this._currentScreenSize.y / 2 - 10);
            }
        }
    }

    /**
     *  Enthält verschiedene Aktionen für Tasten
     */
    public class GodotEventObject : Godot.Object
    {
        /// <summary>
        /// Building is used by BuildingClicked and the button handlers, Map by the two toggles, and
        /// Action by CallAction.
        /// </summary>
        public Building Building;
        public GameMapInformation Map;
        public Action<BaseButton> Action;

        /**
         * Einblendung des Gebäude-ClickInformation-Overlay
         */
        public void BuildingClicked()
        {
            // Buildings of the host nation get delete and pause buttons; other nations' buildings
            // show only their info text.
            if (this.Building.Nation == this.Building.Map.GetHostNation())
            {
                // The pop-over sits 130 px right of the building node, shifted by half its texture
                // width and 0.6 of its height.
                this.Building.Map.Menu.ShowObjectInfo(this.Building.BuildingNode.Position + new Vector2(130, 0) + this.Building.BuildingNode.GetTextureSize() * new Vector2(0.5f, 0.6f), this.Building.BuildingNode?.GetParent(),
                    new List<Tuple<Func<BaseButton>, Action<BaseButton>, Action<BaseButton>>>() {
                        new Tuple<Func<BaseButton>, Action<BaseButton>, Action<BaseButton>>(() => new TextureButton(), TearDownBuildingButton_Configuration, TearDownBuildingButton_Clicked),
                        new Tuple<Func<BaseButton>, Action<BaseButton>, Action<BaseButton>>(() => new TextureButton(), PauseButton_Configuration, PauseButton_Clicked),
                    },
                    this.Building.ClickInformation.ToArray());
            }
            else
            {
                this.Building.Map.Menu.ShowObjectInfo(this.Building.BuildingNode.Position + new Vector2(130, 0) + this.Building.BuildingNode.GetTextureSize() * new Vector2(0.5f, 0.6f), this.Building.BuildingNode?.GetParent(),
                    this.Building.ClickInformation.ToArray());
            }
        }

        /**
         * Aufruf des Befehls #ToggleGameStatistics aus #InGameOverlayState
         */
        public void ToggleGameInfo(Control inSender)
        {
            this.Map.Menu.ToggleGameStatistics(inSender);
        }

        /**
         * Aufruf des Befehls #ToggleItemStatistics aus #InGameOverlayState
         */
        public void ToggleItemInfo(Control inSender)
        {
            this.Map.Menu.ToggleItemStatistics(inSender);
        }

        public void StartNewGame(string inSettings, Node2D inParentNode)
        {
            // Settings are stored before the scene change, so the new game scene can read them
            // from Settings.
            Settings.Get().NewGameSettings = new NewGameSettings(inSettings);
            inParentNode.GetTree().ChangeScene("res://Menu/Game_SlimeVillage.tscn");
        }

        public void CallAction(BaseButton inSender)
        {
            // Action has to be set before the button is pressed; SetPressedAction connects the
            // button to this method.
            this.Action(inSender);
        }

        public void TearDownBuildingButton_Configuration(BaseButton inSender)
        {
            // An unmarked building shows the delete icon; a marked one shows the undelete icon.
            _setButtonTextures(inSender as TextureButton, !this.Building.IsMarkedToDelete ? "DeleteButtonNormal.png" : "UndeleteButtonNormal.png");
        }

        public void TearDownBuildingButton_Clicked(BaseButton inSender)
        {
            // Only flips the flag; ShowObjectInfo then reruns the configuration to update the
            // icon.
            this.Building.IsMarkedToDelete = !this.Building.IsMarkedToDelete;
        }

        public void PauseButton_Configuration(BaseButton inSender)
        {
            _setButtonTextures(inSender as TextureButton, this.Building.IsPaused ? "PlayButtonNormal.png" : "PauseButtonNormal.png");
        }

        private void PauseButton_Clicked(BaseButton inSender)
        {
            this.Building.IsPaused = !this.Building.IsPaused;
        }

        private static void _setButtonTextures(TextureButton inButton, string inTexturePath)
        {
            inTexturePath = $"res://Data/UI/{inTexturePath}";
            inButton.TextureNormal = ResourceLoader.Load(inTexturePath) as Texture;
            // The pressed texture is found by replacing "Normal" with "Pressed", so
            // DeleteButtonNormal.png pairs with DeleteButtonPressed.png. A name without "Normal"
            // leaves TexturePressed unchanged.
            var tmpPressedPath = inTexturePath.Replace("Normal", "Pressed");
            if (tmpPressedPath != inTexturePath)
            {
                inButton.TexturePressed = ResourceLoader.Load(tmpPressedPath) as Texture;
            }
        }

        public GodotEventObject SetPressedAction(BaseButton inButton)
        {
            // The button is bound as the argument, so CallAction receives it as the sender;
            // returning this allows chaining after creation.
            inButton.Connect("pressed", this, "CallAction", new Godot.Collections.Array() { inButton });
            return this;
        }
    }

    public class GrassBackground : TextureRect
    {
    }
}
