/*
 * Composite button: a tile-map frame, icon and label around an inner LongPressButton whose signals
 * it re-emits. A short click closes any open help popover and runs ShortClickAction. A long press
 * toggles the help popover when help text is set, and emits LongClick only when it is not. Setters
 * called before _Ready, while the children are still null, are queued and replayed there.
 */
using Godot;
using HexagonGameProject.Data.Code.UI;
using System;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code.UI
{
    public class MenuLongClickButton : Godot.Control
    {
        [Signal]
        public delegate void LongClick();

        [Signal]
        public delegate void ShortClick();

        /// <summary>
        /// Re-emitted when the inner button emits pressed.
        /// </summary>
        [Signal]
        public delegate void pressed();

        private LongPressButton _button;
        private TileMap _tileMap;
        private TextureRect _icon;
        private Label _text;
        private TextureRect _backgroundTexture;

        private string _helptext;

        private Sprite _helptextPanel;

        /// <summary>
        /// Actions waiting for their child node; replayed once in _Ready.
        /// </summary>
        private List<Action> _actionList = new List<Action>();

        public Godot.Control.LayoutPreset HelptextPanelPosition { get; set; } = Godot.Control.LayoutPreset.TopRight;

        /// <summary>
        /// Runs after the ShortClick signal is emitted.
        /// </summary>
        public Action ShortClickAction;

        public override void _Ready()
        {
            base._Ready();

            // Assumes this child order: background, tile map, inner button, icon, label.
            _backgroundTexture = this.GetChild<TextureRect>(0);
            _tileMap = this.GetChild<TileMap>(1);
            _button = this.GetChild<LongPressButton>(2);
            _icon = this.GetChild<TextureRect>(3);
            _text = this.GetChild<Label>(4);

            _button.Connect("pressed", this, "callPressed");
            _button.Connect("ShortClick", this, "callShortClick");
            _button.Connect("LongClick", this, "callLongClick");

            _actionList.ForEach(inItem => inItem());
            _actionList.Clear();
            // Reapplies the current size now that the children exist.
            SetSize(RectSize);
        }

        private void callPressed()
        {
            EmitSignal("pressed");
        }

        private void callShortClick()
        {
            // Any open help popover is closed by a short click.
            _freeHelptextPanel();
            EmitSignal("ShortClick");
            if (ShortClickAction != null)
                ShortClickAction();
        }

        private void callLongClick()
        {
            // With help text set, a long press only toggles the popover and LongClick is not
            // emitted.
            if (string.IsNullOrEmpty(_helptext))
                EmitSignal("LongClick");
            else
                toggleHelptextDialog();
        }

        private void toggleHelptextDialog()
        {
            // An existing panel is freed, which closes the popover; otherwise a new one is built.
            if (!_freeHelptextPanel())
            {
                _helptextPanel = new Godot.Sprite();
                var tmpOffset = Godot.Vector2.Zero;

                RichTextLabel tmpLabel = HelptextBuilder.FillPopoverDialogWithTextLabel(tmpOffset, _helptextPanel);
                tmpLabel.Text = _helptext;

                
                this.AddChild(_helptextPanel);

                // Set after the builder, which placed it at the zero offset, so the popover ends
                // up at (-140,160) relative to this button.
                _helptextPanel.Position = new Vector2(-140, 160);
            }
        }

        /// <summary>
        /// Returns true only when a panel was open and has now been queued for freeing.
        /// </summary>
        private bool _freeHelptextPanel()
        {
            if (_helptextPanel != null)
            {
                _helptextPanel.QueueFree();
                _helptextPanel = null;
                return true;
            }

            return false;
        }

        public void SetSize(Vector2 inSize)
        {
            _setValueInternaly(() =>
            {
                _setSizeInternaly(inSize);

            }, _tileMap);
        }

        private void _setSizeInternaly(Vector2 inSize)
        {
            // Rounds down to multiples of 25, e.g. 853x96 becomes 850x75, filled with 34x3 tiles.
            inSize = new Vector2((int)(inSize.x / 25) * 25, (int)(inSize.y / 25) * 25);

            _tileMap.Clear();
            for (int tmpX = (int)inSize.x / 25 - 1; tmpX >= 0; tmpX--)
            {
                for (int tmpY = (int)inSize.y / 25 - 1; tmpY >= 0; tmpY--)
                    _tileMap.SetCell(tmpX, tmpY, 0);
            }

            _tileMap.UpdateBitmaskRegion();


            this.RectSize = inSize;
            // Setting the minimum size too keeps containers from shrinking the button below it.
            this.RectMinSize = inSize;

            // The icon is inset by its own position on both sides.
            _icon.RectSize = inSize - _icon.RectPosition * 2;
            _text.RectSize = inSize;
            _button.RectSize = inSize;
            _backgroundTexture.RectSize = inSize;
        }

        public void SetIcon(Texture inTexture)
        {
            _setValueInternaly(() =>
            {
                _icon.Texture = inTexture;
            }, _icon);
        }

        public void SetText(string inText)
        {
            _setValueInternaly(() =>
            {
                _text.Text = inText;
            }, _text);
        }

        public void SetHelpText(string inText)
        {
            _helptext = inText;
        }

        /// <summary>
        /// The getter reads the child nodes directly, so it needs _Ready to have run. The setter
        /// stores the help text at once and defers text and icon when needed.
        /// </summary>
        public ToogleButtonState ButtonConfiguration
        {
            get => new ToogleButtonState(_text.Text, _helptext) { Icon = _icon.Texture };
            set
            {
                _helptext = value.HelpText;
                SetText(value.Text);
                SetIcon(value.Icon);
            }
        }

        public void SetFontSize(int inSize)
        {
            _setValueInternaly(() =>
            {
                // A new font resource is built on each call and set as the label's override.
                DynamicFont tmpFont = new DynamicFont();
                tmpFont.FontData = ResourceLoader.Load("res://Data/UI/Font/Cartoon1471Extended.ttf") as DynamicFontData;

                tmpFont.Size = inSize;
                tmpFont.UseFilter = true;
                _text.AddFontOverride("font", tmpFont);
            }, _text);
        }

        public void SetTimerSupport(ITimerSupport inTimerSupport)
        {
            _setValueInternaly(() =>
            {
                _button.SetTimerSupport(inTimerSupport);
            }, _button);

        }

        /// <summary>
        /// Same defer-or-run rule as in InfoDialog: a null target queues the action for _Ready.
        /// </summary>
        private void _setValueInternaly(Action inAction, object inTarget)
        {
            if (inTarget == null)
                _actionList.Add(inAction);
            else
                inAction();

        }
    }
} 
