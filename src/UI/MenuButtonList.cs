/*
 * Control that holds menu buttons sharing one timer support and centers them on a five-row grid
 * sized from the window. Its Process must be called from outside for the buttons' long-press
 * timers to advance.
 */
using Godot;
using HexagonGameProject.Data.Code.Helper;
using System;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code.UI
{
    public class MenuButtonList : Godot.Control
    {
        private List<MenuLongClickButton> _buttonList = new List<MenuLongClickButton>();
        private TimerSupport _buttonTimerSupport = new TimerSupport();
        private VBoxContainer _container;

        public override void _EnterTree()
        {
            // The container is the first child of the first child; buttons are added to this
            // control itself.
            _container = this.GetChild(0).GetChild<VBoxContainer>(0);
        }

        public void AddButton(string inText, Action inAction, string inHelpText = null)
        {
            MenuLongClickButton tmpButton = SceneLoaderHelper.LoadMenuButton(_buttonTimerSupport);

            tmpButton.SetText(inText);
            tmpButton.ShortClickAction = inAction;
            
            if (!string.IsNullOrEmpty(inHelpText))
                tmpButton.SetHelpText(inHelpText);

            _buttonList.Add(tmpButton);

            this.AddChild(tmpButton);
            // Relayout re-centers all buttons for the new count.
            Resize();
        }

        public void ButtonShortClick(Action inAction)
        {
            inAction();
        }

        public void Process(float inDelta)
        {
            _buttonTimerSupport.Process(inDelta);
        }

        /// <summary>
        /// The window is split into five rows, and buttons are half as wide and a seventh as tall,
        /// starting at row 2 - Count/2 (integer). For example, 3 buttons in 1000x700 sit at x 250,
        /// y 140, 280 and 420, size 500x100, font 46.
        /// </summary>
        public void Resize()
        {
            var tmpViewport = OS.WindowSize;

            int tmpButtons = 5;
            
            float tmpButtonWidth = tmpViewport.x / 2;
            float tmpButtonHeight = tmpViewport.y / tmpButtons;
            int tmpFontSize = (int)tmpButtonHeight / 3;
            float tmpUsedHeight = tmpViewport.y / 7;

            int tmpButtonStartPos = tmpButtons / 2 - _buttonList.Count / 2;

            foreach (MenuLongClickButton tmpButton in _buttonList)
            {
                tmpButton.SetFontSize(tmpFontSize);
                tmpButton.SetSize(new Vector2(tmpButtonWidth, tmpUsedHeight));

                tmpButton.RectPosition = new Vector2(tmpButtonWidth / 2, tmpButtonHeight * tmpButtonStartPos);
                tmpButtonStartPos++;
            }
        }
    }
}
