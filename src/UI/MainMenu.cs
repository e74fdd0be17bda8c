/*
 * Main menu scene. It adds the four new-game buttons, fills a background map with a random world,
 * and lays the buttons out again whenever the parent's size changes. It advances the buttons'
 * shared timer every frame, which their long-press timing needs.
 */
using Godot;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.Model;
using System;
using System.Collections.Generic;
using System.Threading;

namespace HexagonGameProject.Data.Code.UI
{
    public class MainMenu : Node2D
    {
        /// <summary>
        /// Shared by all new-game buttons; advanced only through _Process.
        /// </summary>
        private TimerSupport _timerSupport = new TimerSupport();
        private List<MenuLongClickButton> _buttonList = new List<MenuLongClickButton>();
        private GameWorldMap _backgroundMap;
        private Stack<MenuButtonList> _menuButtons = new Stack<MenuButtonList>();

        public override void _Ready()
        {
            Engine.TargetFps = 60;

            _addNewGameWithSizeButton(100, 80, 1);
            _addNewGameWithSizeButton(160, 120, 2);
            _addNewGameWithSizeButton(280, 200, 3);
            _addNewGameWithSizeButton(560, 440, 4);

            // The menu button list found in the scene becomes the first entry of the stack.
            _menuButtons.Push(NodeHelper.GetChildByTypeRecursive<MenuButtonList>(this));

            _backgroundMap = NodeHelper.GetChildByTypeRecursive<GameWorldMap>(this);
            _createMapIdleBackground();

            // The explicit call gives the first layout before any resize occurs.
            this.GetParent().Connect("size_changed", this, "SizeChanged");
            this.SizeChanged();
        }

        private void _createMapIdleBackground()
        {
            // The map starts at 0x0; the save state gives it 150x100 and a new random seed, so
            // each start shows a different background.
            _backgroundMap.Map = new GameMapInformation(0, 0, Settings.Get().AssetsConfig);
            _backgroundMap.Map.SetSaveState(new Model.GameSaveState()
            {
                MapHeight = 100,
                MapWidth = 150,
                MapSeed = new Random().Next()
            });

            GameWorldCreationHelper.AddWorldObjects(_backgroundMap.Map, GameWorldCreationHelper.CalculateNoiseFactor(new NewGameSettings(150, 100, 0)));
        }

        private void _addNewGameWithSizeButton(int inWidth, int inHeight, int inPos)
        {
            MenuLongClickButton tmpButton = SceneLoaderHelper.LoadMenuButton(_timerSupport);
            GetChild(1).AddChild(tmpButton);
            // The label is picked by the number of buttons added so far, so the fourth call gets
            // the fourth label and a fifth would index past the array.
            tmpButton.ButtonConfiguration = new ToogleButtonState(
                                                                    new string[4] {
                                                                        "Kleines Spiel",
                                                                        "Mittleres Spiel",
                                                                        "Grosses Spiel",
                                                                        "Not Safe for Web" }[_buttonList.Count],
                                                                        "Starte ein neues Spiel");

            _buttonList.Add(tmpButton);
            // Count is read after Add, so the third settings value is 2, 4, 6 and 8 for the four
            // buttons. The settings travel as a string plus this menu to StartNewGame.
            tmpButton.Connect("ShortClick",
                new GodotEventObject(),
                "StartNewGame",
                new Godot.Collections.Array() { new NewGameSettings(inWidth, inHeight, _buttonList.Count * 2).ToString(), this });
        }

        public void SizeChanged()
        {
            _backgroundMap.SizeChanged();

            var tmpViewport = GetViewportRect().Size;

            // The height is split into Count+1 rows. For example, 1280x720 with four buttons gives
            // rows 144 high, buttons 853x96 at x 213 starting at y 72, and font size 60.
            Vector2 tmpButtonSize = tmpViewport / new Vector2(2, _buttonList.Count + 1);

            float tmpButtonStartPos = tmpButtonSize.y / 2;

            foreach (MenuLongClickButton tmpButton in _buttonList)
            {
                tmpButton.RectPosition = new Vector2(tmpViewport.x / 6, tmpButtonStartPos);
                tmpButton.SetSize(tmpButtonSize / new Vector2(0.75F, 1.5F));

                tmpButtonStartPos += tmpButtonSize.y;

                tmpButton.SetFontSize((int)tmpViewport.y / 12);
            }
        }

        public override void _Process(float inDelta)
        {
            _timerSupport.Process(inDelta);
            // Blocks the main thread for 10 ms on every frame.
            Thread.Sleep(10);
            base._Process(inDelta);
        }
    }
}
