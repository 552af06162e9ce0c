/*
 * Turns keyboard state into game actions through a table that maps each action to one key. Update
 * compares this frame's state with the last one and raises a press event when a key goes from up
 * to down. For MovementJump only, it also raises hold and release events. Callers can also ask
 * about one action directly between UpdateBefore and UpdateAfter.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Sokoban.WebApplication
{
    public class InputHandler
    {
        public enum InputActions
        {
            Back,
            Escape,
            Enter,
            Space,
            ToggleFullScreen,
            Toggle1,
            MovementJump,
            Left,
            Right,
            Up,
            Down,
        }

        /// <summary>
        /// Edge detection depends on keeping both snapshots: a press is down now and up in the
        /// previous state.
        /// </summary>
        private KeyboardState _keyboardStateCurrent;
        private KeyboardState _keyboardStatePrevious;
        Dictionary<InputActions, Keys> _keyboardBindings;

        public delegate void InputEvent();

        /// <summary>
        /// Every event starts with an empty handler, so it can be invoked without a null check even
        /// when no one has subscribed.
        /// </summary>
        public event InputEvent OnJumpHold = delegate{ };
        public event InputEvent OnJumpRelease = delegate{ };
        public event InputEvent OnJumpPress = delegate{ };
        public event InputEvent OnLeftPress = delegate{ };
        public event InputEvent OnRightPress = delegate{ };
        public event InputEvent OnUpPress = delegate{ };
        public event InputEvent OnDownPress = delegate{ };
        public event InputEvent OnEnterPress = delegate{ };
        public event InputEvent OnSpacePress = delegate{ };
        public event InputEvent OnBackPress = delegate{ };
        public event InputEvent OnEscapePress = delegate{ };
        public event InputEvent OnToggleFullScreen = delegate{ };
        public event InputEvent OnToggle1 = delegate{ };

        public InputHandler()
        {
            // Seeding the previous state means a key already held at construction is not reported
            // as a fresh press on the first poll.
            _keyboardStatePrevious = Keyboard.GetState();
            
            ResetBindings();
        }

        private void PollKeyboard()
        {
            _keyboardStateCurrent = Keyboard.GetState();

            foreach (KeyValuePair<InputActions, Keys> inputMap in _keyboardBindings)
            {
                // A key bound to several actions would fire each of those actions, in the order
                // the bindings are enumerated.
                if (_keyboardStateCurrent.IsKeyDown(inputMap.Value) && _keyboardStatePrevious.IsKeyUp(inputMap.Value))
                {
                    switch (inputMap.Key)
                    {
                        case InputActions.ToggleFullScreen:
                            OnToggleFullScreen();

                            break;

                        case InputActions.Toggle1:
                            OnToggle1();

                            break;
                                        
                        case InputActions.MovementJump:
                            OnJumpPress();

                            break;
                    
                        case InputActions.Left:
                            OnLeftPress();

                            break;
                    
                        case InputActions.Right:
                            OnRightPress();

                            break;

                        case InputActions.Up:
                            OnUpPress();

                            break;

                        case InputActions.Down:
                            OnDownPress();

                            break;

                        case InputActions.Enter:
                            OnEnterPress();

                            break;
                
                        case InputActions.Space:
                            OnSpacePress();

                            break;
                
                        case InputActions.Back:
                            OnBackPress();

                            break;
                            
                        case InputActions.Escape:
                            OnEscapePress();

                            break;
                    }
                }
                else if (_keyboardStateCurrent.IsKeyDown(inputMap.Value) && _keyboardStatePrevious.IsKeyDown(inputMap.Value))
                {
                    // A key held across two polls counts as a hold, and only MovementJump reports
                    // it.
                    switch (inputMap.Key)
                    {
                        case InputActions.MovementJump:
                            OnJumpHold();

                            break;
                    }
                }
                else if (_keyboardStateCurrent.IsKeyUp(inputMap.Value) && _keyboardStatePrevious.IsKeyDown(inputMap.Value))
                {
                    // A key that was down and is now up counts as a release, and again only
                    // MovementJump reports it.
                    switch (inputMap.Key)
                    {
                        case InputActions.MovementJump:
                            OnJumpRelease();

                            break;
                    }
                }
            }

            // Advancing the previous snapshot at the end makes the next poll compare against this
            // one, so a held key gives one press and then holds.
            _keyboardStatePrevious = _keyboardStateCurrent;
        }

        public bool PollActionPressed(InputActions action)
        {
            return PollActionPressedKeyboard(action);
        }

        /// <summary>
        /// Returns false for an action with no binding, instead of throwing.
        /// </summary>
        private bool PollActionPressedKeyboard(InputActions action)
        {
            if(!_keyboardBindings.ContainsKey(action))
                return false;
            
            if (_keyboardStateCurrent.IsKeyDown(_keyboardBindings[action]) && _keyboardStatePrevious.IsKeyUp(_keyboardBindings[action]))
            {
                // A positive answer consumes the edge. Because previous now equals current, a
                // second query in the same frame, for this or any other action, returns false, and
                // so does a following PollKeyboard.
                _keyboardStatePrevious = _keyboardStateCurrent;
                
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// UpdateBefore and UpdateAfter bracket the PollActionPressed calls in a frame. Calling
        /// UpdateBefore without UpdateAfter would leave the previous state stale, so one press
        /// would keep reporting true.
        /// </summary>
        public void UpdateBefore()
        {
            _keyboardStateCurrent = Keyboard.GetState();
        }   
        
        public void UpdateAfter()
        {
            _keyboardStatePrevious = _keyboardStateCurrent;
        }

        public void Update()
        {
            PollKeyboard();
        }

        /// <summary>
        /// Replaces the whole table, which undoes every ChangeBinding made so far.
        /// </summary>
        public void ResetBindings()
        {
            _keyboardBindings = new Dictionary<InputActions, Keys>
            {
                {InputActions.Back, Keys.Back},
                {InputActions.Escape, Keys.Escape},
                {InputActions.Enter, Keys.Enter},
                {InputActions.Space, Keys.Space},
				{InputActions.ToggleFullScreen, Keys.F2},
				{InputActions.Toggle1, Keys.F1},
				{InputActions.MovementJump, Keys.P},
                {InputActions.Left, Keys.Left},
				{InputActions.Right, Keys.Right},
				{InputActions.Up, Keys.Up},
				{InputActions.Down, Keys.Down},
            };
        }

        #region Input Settings

        // Used to change individual bindings
        public void ChangeBinding(InputActions inputAction, Keys key)
        {
            // Actions missing from the table are ignored rather than added. Nothing prevents two
            // actions from sharing a key.
            if (_keyboardBindings.ContainsKey(inputAction))
            {
                _keyboardBindings[inputAction] = key;
            }
        }

        // Used to change input through the settings screen
        public void ChangeBinding(List<KeyValuePair<InputActions, Keys>> list)
        {
            foreach (KeyValuePair<InputActions, Keys> keyPair in list)
            {
                if (_keyboardBindings.ContainsKey(keyPair.Key))
                {
                    _keyboardBindings[keyPair.Key] = keyPair.Value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the first pressed key in enum order, or Keys.None when no key is down, so only
        /// one key is reported when several are held.
        /// </summary>
        public static Keys IsAnyKeyPressed()
        {
            KeyboardState state = Keyboard.GetState();
            
            Array values = Enum.GetValues(typeof(Keys));

            Keys result = Keys.None;

            foreach (Object keyObject in values)
            {
                Keys key = (Keys)keyObject;

                if(key == Keys.None)
                    continue;

                if (state.IsKeyDown(key))
                {
                    result = key;
                    
                    break;
                }
            }

            return result;
        }
    }
}
