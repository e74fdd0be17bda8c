/*
 * Texture button that tells a short click from a long press or a long hover. A press or
 * mouse-enter starts one timer through the timer support, and that timer fires EmitLongClick after
 * the hold or hover time. A release within the hold time emits ShortClick, and release or
 * mouse-exit stops the timer and resets the long-click flag.
 */
using Godot;
using System;

namespace HexagonGameProject.Data.Code.UI
{
    public class LongPressButton : TextureButton
    {
        [Signal]
        public delegate void LongClick();

        [Signal]
        public delegate void ShortClick();

        /// <summary>
        /// Times in seconds: a press held 0.33 s, or a hover of 0.6 s, produces LongClick.
        /// </summary>
        private static float _holdButtonDuration = 0.33F;
        private static float _hoverButtonDuration = 0.6F;

        /// <summary>
        /// Limits LongClick to one emission per timer run; _stopTimer resets it.
        /// </summary>
        private bool _longEventCalled = false;
        private DateTime _startTime;
        private ITimerSupport _timerSupport;
        private GameTimer _timer;
        /// <summary>
        /// Time of the first press in the current hold; null while the button is not pressed.
        /// </summary>
        private DateTime? _clickStartTime = null;

        public LongPressButton()
        {
            _timerSupport = new TimerSupport();
        }

        public LongPressButton(ITimerSupport inTimerSupport)
        {
            SetTimerSupport(inTimerSupport);
        }

        /// <summary>
        /// Throws while a timer runs, because that timer was started by the old support and is
        /// stopped through whichever support is set.
        /// </summary>
        public void SetTimerSupport(ITimerSupport inTimerSupport)
        {
            if (_timer != null)
                throw new Exception("Cannot Switch TimerSupport at Click-Hold-Time");

            _timerSupport = inTimerSupport;
        }

        public override void _GuiInput(InputEvent inEvent)
        {
            if (inEvent is InputEventMouseButton)
            {
                InputEventMouseButton tmpEvent = inEvent as InputEventMouseButton;
                
                // Only the left mouse button counts; touch events count whatever their index.
                if (tmpEvent.ButtonIndex == (int)ButtonList.Left)
                    _handlePressEvent(tmpEvent.Pressed);
            }
            else if (inEvent is InputEventScreenTouch)
            {
                InputEventScreenTouch tmpEvent = inEvent as InputEventScreenTouch;
                
                _handlePressEvent(tmpEvent.Pressed);
            }

            base._Input(inEvent);
        }

        /// <summary>
        /// Because _startTimer ignores calls while a timer exists, a press during a hover keeps the
        /// 0.6 s hover timer instead of starting the 0.33 s one.
        /// </summary>
        public override void _Notification(int inNotificationType)
        {
            if (inNotificationType == NotificationMouseEnter)
            {
                _startTimer(_hoverButtonDuration);
            }
            else if (inNotificationType == NotificationMouseExit)
            {
                _stopTimer();
            }
        }

        private void _handlePressEvent(bool inPressedDown)
        {
            if (inPressedDown)
            {
                _startTimer(_holdButtonDuration);
                if (_clickStartTime == null)
                    _clickStartTime = DateTime.Now;
            }
            else
            {
                // After a LongClick the field is still set, so the release still reaches
                // _stopTimer and resets the flag.
                if (_timer != null)
                {

                    // Released within 0.33 s of the press counts as a short click; a later release,
                    // or one with no press on this button, gives no ShortClick.
                    if (_clickStartTime?.AddSeconds(_holdButtonDuration) > DateTime.Now)
                        EmitSignal("ShortClick");

                    _stopTimer();
                }

                _clickStartTime = null;
            }
        }

        private void _startTimer(float inDuration)
        {
            // At most one timer exists at a time; repeated presses or enters do not restart it.
            if (_timer == null)
            {
                _startTime = DateTime.Now;
                _timer = _timerSupport.StartNewTimer(inDuration, EmitLongClick);
            }
        }

        private void _stopTimer()
        {
            if (_timer != null)
            {
                _timerSupport.StopTimer(_timer);
                _timer = null;
                _longEventCalled = false;
            }
        }

        /// <summary>
        /// Stops the timer that fired but leaves _timer set, so no new timer starts until release
        /// or mouse-exit clears it.
        /// </summary>
        public void EmitLongClick(GameTimer inTimer)
        {
            if (!_longEventCalled)
            {
                EmitSignal("LongClick");
                _longEventCalled = true;
            }

            _timerSupport.StopTimer(inTimer);
        }
    }
}
