/*
 * Turns a single-finger swipe into one of four move events, judged on release from the distance
 * between the press and release points in virtual units. Update must run every frame. Only the
 * first touch counts, and Moved samples are skipped so the press position stays fixed until
 * release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace Sokoban.WebApplication
{
    public class TouchInputHandler
    {
        public delegate void InputEvent();

        public event InputEvent MoveLeftTrigger = () => { };
        public event InputEvent MoveRightTrigger = () => { };
        public event InputEvent MoveUpTrigger = () => { };
        public event InputEvent MoveDownTrigger = () => { };

        bool _isTouchDownPrev = false;
        bool _isTouchDown = false;
        /// <summary>
        /// Minimum travel on the dominant axis, 30 by default; shorter swipes raise no event.
        /// </summary>
        readonly int _tolerance;

        private Vector2 _touchDownPos;
        private Vector2 _touchUpPos;

        public TouchInputHandler(int tolerance = 30)
        {
            _tolerance = tolerance;
        }

        public void Update()
        {
            TouchCollection tc = TouchPanel2.GetState();

            if (tc.Count == 0)
            {
                return;
            }

            TouchLocation touch = tc[0];

            if (touch.State == TouchLocationState.Moved)
            {
                return;
            }

            // Moved returns before this line, so the previous-down flag changes only on Pressed,
            // Released or other states.
            _isTouchDownPrev = _isTouchDown;

            Vector2 newPosition = new Vector2(touch.Position.X, touch.Position.Y) / Resolution.Scale;

            _isTouchDown = touch.State == TouchLocationState.Pressed;

            if (_isTouchDownPrev && !_isTouchDown)
            {
                _touchUpPos = newPosition;
                float movementX = _touchUpPos.X - _touchDownPos.X;
                float movementY = _touchUpPos.Y - _touchDownPos.Y;

                // The larger axis wins and ties go to the vertical branch. With a press at
                // (100,100) and a release at (150,120), 50 > 20 and 50 > 30, so MoveRightTrigger
                // fires.
                if (Math.Abs(movementX) > Math.Abs(movementY))
                {
                    if (Math.Abs(movementX) > this._tolerance)
                    {
                        if (movementX > 0)
                        {
                            MoveRightTrigger();
                        }
                        else
                        {
                            MoveLeftTrigger();
                        }
                    }
                }
                else
                {
                    if (Math.Abs(movementY) > this._tolerance)
                    {
                        // Screen Y grows downward, so positive movement is a downward swipe.
                        if (movementY > 0)
                        {
                            MoveDownTrigger();
                        }
                        else
                        {
                            MoveUpTrigger();
                        }
                    }
                }
            }

            // Checked after the release branch, so a press only records the start point for the
            // next release.
            if (!_isTouchDownPrev && _isTouchDown)
            {
                _touchDownPos = newPosition;
            }
        }
    }
}
