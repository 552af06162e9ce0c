/*
 * Turns a left-button drag into one of four move events. Pressing the button records a start
 * point, and releasing it compares the end point with that start. The larger axis of the drag
 * picks the direction, and the drag must pass a tolerance to count.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Sokoban.WebApplication
{
    public class MouseInputHandler
    {
        public delegate void InputEvent();

        public event InputEvent MoveLeftTrigger = delegate{ };
        public event InputEvent MoveRightTrigger = delegate{ };
        public event InputEvent MoveUpTrigger = delegate{ };
        public event InputEvent MoveDownTrigger = delegate{ };
        
        /// <summary>
        /// Minimum drag length, in scaled units, along the dominant axis before a move fires. It
        /// defaults to 30.
        /// </summary>
        private readonly int _tolerance;
        private bool _isLeftMouseButtonDownPrev;
        private bool _isLeftMouseButtonDown;
        private Vector2 _mouseDownPos;
        private Vector2 _mouseUpPos;

        public MouseInputHandler(int tolerance = 30)
        {
            _tolerance = tolerance;
        }

        public void Update()
        {
            _isLeftMouseButtonDownPrev = _isLeftMouseButtonDown;

            var mouseState = Mouse.GetState();
            // The position is divided by Resolution.Scale, so both the distances and the tolerance
            // are measured in that scaled space.
            var mousePos = new Vector2(mouseState.Position.X, mouseState.Position.Y) / Resolution.Scale;
            _isLeftMouseButtonDown = mouseState.LeftButton == ButtonState.Pressed;

            // mouse up
            if (_isLeftMouseButtonDownPrev && !_isLeftMouseButtonDown)
            {
                _mouseUpPos = mousePos;

                var mouseDist = _mouseUpPos - _mouseDownPos;

                // horizontal
                if (Math.Abs(mouseDist.X) > Math.Abs(mouseDist.Y))
                {
                    if (Math.Abs(mouseDist.X) > _tolerance)
                    {
                        if (mouseDist.X > 0)
                        {
                            MoveRightTrigger();
                        }
                        else
                        {
                            MoveLeftTrigger();
                        }
                    }
                }
                // vertical
                else
                {
                    if (Math.Abs(mouseDist.Y) > _tolerance)
                    {
                        if (mouseDist.Y > 0)
                        {
                            // Screen Y grows downward, so a positive Y distance means a downward
                            // drag.
                            MoveDownTrigger();
                        }
                        else
                        {
                            MoveUpTrigger();
                        }
                    }
                }
            }
            // mouse down
            else if (!_isLeftMouseButtonDownPrev && _isLeftMouseButtonDown)
            {
                // The start point is set only when the button goes down, so a release with no
                // recorded press compares against the last stored start point, which is zero at
                // first.
                _mouseDownPos = mousePos;
            }
        }
    }
}
