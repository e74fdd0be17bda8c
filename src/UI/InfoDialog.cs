/*
 * Dialog control made of a tile-map frame, a row of top buttons and a content area, which shows
 * either a rich-text label or other children. Calls that need a child node before _EnterTree has
 * looked it up are queued in _actionList and replayed there after the first Resize. Resize keeps
 * the bar, content area, label and buttons laid out whenever the size or the button list changes.
 */
using Godot;
using HexagonGameProject.Data.Code.Helper;
using System;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code.UI
{
    public class InfoDialog : Godot.Control
    {
        /// <summary>
        /// Kept in the order added; Resize places the first button rightmost.
        /// </summary>
        private List<MenuLongClickButton> _topButtonList = new List<MenuLongClickButton>();

        private TextureRect _backgroundTexture;
        private TileMap _tileMap;

        /// <summary>
        /// Passed to every top button at creation, so all of them share one timer source.
        /// </summary>
        public ITimerSupport ButtonTimerSupport = new TimerSupport();

        private Godot.Control _topButtonControl;
        private Godot.Control _contentControl;

        private Godot.RichTextLabel _textLabel;

        /// <summary>
        /// Actions deferred while their target node is still null. They run once in _EnterTree and
        /// are then cleared.
        /// </summary>
        private List<Action> _actionList = new List<Action>();

        public override void _EnterTree()
        {
            // Assumes this child order: background 0, tile map 1, content 2, top bar 3.
            _backgroundTexture = GetChild<TextureRect>(0);
            _tileMap = GetChild<TileMap>(1);
            _topButtonControl = GetChild<Godot.Control>(3);
            _contentControl = GetChild<Godot.Control>(2);

            // Runs before the queued actions, so a deferred SetText can size its label from an
            // already laid-out content area.
            Resize(this.RectSize);

            _actionList.ForEach(inItem => inItem());
            _actionList.Clear();
        }

        public void SetText(string inText)
        {
            // Once a label exists, only its text is replaced; otherwise the content is cleared and
            // a new label is built, deferred if needed.
            if (_textLabel != null)
                _textLabel.BbcodeText = inText;
            else
            {
                _setValueInternaly(
                    () =>
                    {
                        // QueueFree removes the old children at the end of the frame, not at once.
                        _clear();

                        _textLabel = new Godot.RichTextLabel();

                        _textLabel.MouseFilter = Godot.Control.MouseFilterEnum.Ignore;

                        _textLabel.RectScale = new Vector2(1.3f, 1.3f);
                        // Dividing by the scale makes the scaled label exactly fill the content
                        // area.
                        _textLabel.SetSize(_contentControl.RectSize / _textLabel.RectScale);
                        _textLabel.BbcodeEnabled = true;

                        _textLabel.BbcodeText = inText;
                        _contentControl.AddChild(_textLabel);
                    },
                    _contentControl);
            }
        }

        private void _clear()
        {
            _setValueInternaly(
                    () =>
                    {
                        foreach (var tmpItem in _contentControl.GetChildren())
                            (tmpItem as Node).QueueFree();
                    },
                    _contentControl);

        }

        public void AddTopButton(string inText, Action inAction, string inHelpText = null)
        {
            _setValueInternaly(
                                () =>
                                {
                                    MenuLongClickButton tmpButton = SceneLoaderHelper.LoadMenuButton(ButtonTimerSupport);
                                    tmpButton.SetText(inText);
                                    tmpButton.ShortClickAction = inAction;


                                    if (!string.IsNullOrEmpty(inHelpText))
                                        tmpButton.SetHelpText(inHelpText);

                                    _topButtonList.Add(tmpButton);

                                    _topButtonControl.AddChild(tmpButton);

                                    // Relayout is needed because adding the first button makes the
                                    // top bar appear and pushes the content down.
                                    Resize(this.RectSize);
                                },
                                _topButtonControl
                            );
        }

        /// <summary>
        /// The content area is inset 15 pixels and starts below a 65-pixel bar when there are
        /// buttons. For example, 400x300 with buttons puts the content at (15,80) with size
        /// (370,205).
        /// </summary>
        public void Resize(Vector2 inNewSize)
        {
            _setSizeInternaly(inNewSize);

            float tmpMargin = 15;

            float tmpButtonSize = 50;
            float tmpTopControlHeight = tmpButtonSize + tmpMargin;

            if (_topButtonList.Count > 0)
            {
                _topButtonControl.RectSize = new Vector2(this.RectSize.x, tmpTopControlHeight);
                _contentControl.RectPosition = new Vector2(tmpMargin, tmpTopControlHeight + tmpMargin);
            }
            else
            {
                _topButtonControl.RectSize = new Vector2(this.RectSize.x, 0);
                _contentControl.RectPosition = new Vector2(tmpMargin, tmpMargin);
            }

            _contentControl.RectSize = this.RectSize - _contentControl.RectPosition - new Vector2(tmpMargin, tmpMargin);

            if (_textLabel != null)
                _textLabel.RectSize = _contentControl.RectSize / _textLabel.RectScale;

            // Buttons run right to left with a 65-pixel pitch, e.g. at width 400 the first starts
            // at x 335 and the second at x 270.
            int tmpIndex = 1;
            foreach (var tmpButton in _topButtonList)
            {
                tmpButton.SetFontSize(20);

                tmpButton.SetSize(new Vector2(tmpButtonSize, tmpButtonSize));
                tmpButton.RectPosition = new Vector2(this.RectSize.x - tmpTopControlHeight * tmpIndex, tmpMargin);
                tmpIndex++;
            }
        }

        private void _setSizeInternaly(Vector2 inSize)
        {
            // The size is rounded down to multiples of 50, e.g. 430x270 becomes 400x250, with one
            // tile per 50-pixel cell. Integer division gives the unrounded input the same cell
            // count.
            this.RectSize = new Vector2((int)(inSize.x / 50) * 50, (int)(inSize.y / 50) * 50);

            _tileMap.Clear();
            for (int tmpX = (int)inSize.x / 50 - 1; tmpX >= 0; tmpX--)
            {
                for (int tmpY = (int)inSize.y / 50 - 1; tmpY >= 0; tmpY--)
                    _tileMap.SetCell(tmpX, tmpY, 0);
            }

            // Recomputes autotile borders for the cells just set.
            _tileMap.UpdateBitmaskRegion();
            _backgroundTexture.RectSize = this.RectSize - new Vector2(2, 2) * 3;
        }

        /// <summary>
        /// Runs the action now when its target exists; otherwise it waits for _EnterTree.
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
