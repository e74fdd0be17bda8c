/*
 * Button that steps through a list of ToogleButtonState entries on each short click, wrapping at
 * the end, and emits Changed with the new index. ToogleButtonState carries the text, help text and
 * icon applied to the inner MenuLongClickButton.
 */
using Godot;
using HexagonGameProject.Data.Code.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HexagonGameProject.Data.Code.UI
{
    public class ToggleLongClickButton : Godot.Control
    {
        [Signal]
        public delegate int Changed();

        private MenuLongClickButton _button;

        private List<ToogleButtonState> _buttonStateList = new List<ToogleButtonState>();
        private int _currentPosition;

        /// <summary>
        /// Holds a timer support set before _Ready; _Ready applies and clears it.
        /// </summary>
        private ITimerSupport _tempTimerSupport;

        public override void _Ready()
        {
            _button = this.GetChild<MenuLongClickButton>(0);
            _button.Connect("ShortClick", this, "callShortClick");
            if (_tempTimerSupport != null)
            {
                _button.SetTimerSupport(_tempTimerSupport);
                _tempTimerSupport = null;
            }
        }

        /// <summary>
        /// Needs _Ready to have run, since it writes to the inner button. The position starts one
        /// below the start because _updateButtonState increments first, e.g. start 0 becomes -1 and
        /// then 0. An empty list makes the index fail.
        /// </summary>
        public void SetConfiguration(List<ToogleButtonState> inButtonState, int inStartPosition = 0)
        {
            _buttonStateList.Clear();
            _buttonStateList.AddRange(inButtonState);
            _currentPosition = inStartPosition - 1;
            _updateButtonState();
        }

        private void callShortClick()
        {
            _updateButtonState();
            // The new index is emitted after the button shows its state.
            EmitSignal("Changed", _currentPosition);
        }

        private void _updateButtonState()
        {
            // Wraps past the end, e.g. with three states index 2 goes to 0.
            _currentPosition++;
            if (_currentPosition >= _buttonStateList.Count)
                _currentPosition = 0;

            _button.ButtonConfiguration = _buttonStateList[_currentPosition];
        }

        public void SetTimerSupport(ITimerSupport inTimerSupport)
        {
            if (_button == null)
                _tempTimerSupport = inTimerSupport;
            else
                _button.SetTimerSupport(inTimerSupport);
        }
    }

    public class ToogleButtonState
    {
        public ToogleButtonState(string inText, string inHelpText = null)
        {
            this.Text = inText;
            this.HelpText = inHelpText;
        }
        public ToogleButtonState(string inText, string inHelpText, Texture inIcon)
                    : this(inText, inHelpText)
        {
            this.Icon = inIcon;
        }

        /// <summary>
        /// Icon-only state; Text stays null.
        /// </summary>
        public ToogleButtonState(Texture icon, string inHelpText = null)
        {
            this.Icon = icon;
            this.HelpText = inHelpText;
        }

        public Texture Icon { get; set; }
        public string Text { get; set; }
        public string HelpText { get; set; }
    }
}
