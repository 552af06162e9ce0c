/*
 * Shows a dimmed, fading-in tutorial overlay over the game once a frame-based countdown runs out,
 * and hides it again on the first click, tap or key press. Update must run each frame: it advances
 * the countdown, the fade and a looping hint animation, and polls mouse, touch and keyboard. Draw
 * renders only while the lock flag is set, using the fade and motion values Update keeps. After a
 * dismissal, a short cooldown keeps LockedShowingTutorialAndOff true, so callers can hold back the
 * same input from the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Sokoban.WebApplication.ScreenManagement
{
    public class TutorialOverlay
    {
        /// <summary>
        /// Counts down in 60ths of a second, because elapsed seconds are scaled by 60 each update.
        /// The default of 30 shows the overlay after about half a second.
        /// </summary>
        private float _countDown;
        /// <summary>
        /// Set to 10 (about a sixth of a second) on each dismissal, and decays to 0 in Update even
        /// after the overlay is done.
        /// </summary>
        private float _lockCoolDown;

        public bool LockedShowingTutorialAndOff => LockedShowingTutorial || _lockCoolDown > 0;

        private readonly string _text1;
        private readonly string _text2;
        private readonly string _texture1;
        private readonly string _texture2;
        private readonly bool _motion1;
        private bool _countDownReached;
        private Texture2D2 _cursor;
        private Texture2D2 _swipe;
        private Texture2D2 _space;
        private Texture2D _transitionOverlay;
        /// <summary>
        /// Starts at MAX_TRANSITION_OFFSET when shown and decays toward 0. The draw alpha is (30 -
        /// transitionOffset) / 30, so the overlay fades from invisible to opaque.
        /// </summary>
        private float transitionOffset;
        public bool LockedShowingTutorial;
        private KeyboardState _keyboardStateCurrent;
        private KeyboardState _keyboardStatePrevious;
        private bool _isLeftMouseButtonDown;
        private bool _isLeftMouseButtonDownPrev;
        private bool _isTouchButtonDown;
        private bool _isTouchButtonDownPrev;
        /// <summary>
        /// Phase of the hint animation, in 0..1, and wraps every full cycle.
        /// </summary>
        private double offset=0.0;
        private SpriteFont2 spriteFont20;
        private SpriteFont2 spriteFont38;
        private float MAX_TRANSITION_OFFSET = 30;
        private Vector2 distance = new Vector2(0, 0);
        /// <summary>
        /// When _motion1 is false, selects whether the current cycle moves the hint along X or
        /// along Y.
        /// </summary>
        private bool xAxis = true;
        public TutorialOverlay(string text1, string text2, float countDown = 30f, string texture1 = "cursor", string texture2 = "swipe1", bool motion1 = true)
        {
            _countDown = countDown;
            _text1 = text1;
            _text2 = text2;
            _texture1 = texture1;
            _texture2 = texture2;
            _motion1 = motion1;
            _countDownReached = false;
            // Taking the keyboard state here means a key already held at construction does not
            // count as a new press. It must be released and pressed again to dismiss.
            _keyboardStateCurrent = Keyboard.GetState();
            _keyboardStatePrevious = _keyboardStateCurrent;
            _lockCoolDown = 0;
        }
        private void Show()
        {
            transitionOffset = MAX_TRANSITION_OFFSET;
            LockedShowingTutorial = true;
        }
        /// <summary>
        /// Marks the countdown as reached, so the overlay never appears and Update stops everything
        /// but the cooldown.
        /// </summary>
        public void Disable()
        {
            LockedShowingTutorial = false;
            _countDownReached = true;
        }
        public void LoadContent(ContentManager content)
        {
            ContentManager2 contentManager2 = new ContentManager2(content);
            ContentManager3 contentManager3 = new ContentManager3(content);
            _cursor = contentManager2.Load<Texture2D>("Assets/ui/" + _texture1);
            _swipe = contentManager2.Load<Texture2D>("Assets/ui/" + _texture2);
            _space = contentManager2.Load<Texture2D>("Assets/ui/space");
            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-grey");
            spriteFont20 = contentManager3.Load<SpriteFont>("Roboto-Bold20");
            spriteFont38 = contentManager3.Load<SpriteFont>("Roboto-Bold38");
        }
        public void Update(GameTime gameTime)
        {
            // Always runs, even after the overlay is finished, so the post-dismissal cooldown
            // still expires.
            _lockCoolDown -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            _lockCoolDown = Math.Max(_lockCoolDown, 0);

            // Skips work only after the overlay was shown and dismissed, or disabled. Before the
            // countdown ends, input is still polled, and a press then also starts the cooldown.
            if (!LockedShowingTutorial && _countDownReached)
            {
                return;
            }

            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            // The phase grows 0.007 per 60th of a second, so one cycle takes about 143 frames, or
            // about 2.4 seconds at 60 fps.
            offset = Math.Min(offset + 0.007f*(float)gameTime.ElapsedGameTime.TotalSeconds * 60, 1.0);
            if (offset >= 1)
            {
                offset = 0.0;
                xAxis = !xAxis;
            }

            // With _motion1 set, only X swings by ±20 pixels, and Y keeps its initial 0.
            // Otherwise, cycles alternate between a horizontal and a vertical swing.
            if (_motion1)
            {
                distance.X = (float)Math.Sin(offset * Math.PI * 2) * 20;
            }
            else
            {
                if (xAxis)
                {
                    distance.X = (float)Math.Sin(offset * Math.PI * 2) * 20;
                    distance.Y = 0;
                }
                else
                {
                    distance.Y = (float)Math.Sin(offset * Math.PI * 2) * 20;
                    distance.X = 0;
                }
            }

            UpdateMouseState();
            UpdateTouchState();
            UpdateKeyboardState();
            // Shrinks the value by delta/5 of itself: at delta 1, 30 becomes 24, then 19.2, and so
            // on. The decay is geometric, so it eases out, and Math.Max clamps it at 0.
            transitionOffset = Math.Max(transitionOffset - 6*delta * (transitionOffset / MAX_TRANSITION_OFFSET), 0);
            _countDown -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            _countDown = Math.Max(_countDown, 0);
            // Show runs only once. It runs after the fade step, so the first drawn frame has
            // transitionOffset 30 and alpha 0.
            if (!_countDownReached && _countDown <= 0)
            {
                _countDownReached = true;
                Show();
            }
        }

        private void UpdateMouseState()
        {
            _isLeftMouseButtonDownPrev = _isLeftMouseButtonDown;

            MouseState mouseState = Mouse.GetState();
            _isLeftMouseButtonDown = mouseState.LeftButton == ButtonState.Pressed;

            // Dismisses on a button release, not a press, so the press that started the click has
            // already passed.
            if (_isLeftMouseButtonDownPrev && !_isLeftMouseButtonDown)
            {
                LockedShowingTutorial = false;
                _lockCoolDown = 10;
            }
        }

        private void UpdateKeyboardState()
        {
            _keyboardStatePrevious = _keyboardStateCurrent;
            _keyboardStateCurrent = Keyboard.GetState();

            // Dismisses only on the edge from no keys pressed to some key pressed. A held key does
            // not re-trigger.
            if (_keyboardStatePrevious.GetPressedKeys().Length == 0 && _keyboardStateCurrent.GetPressedKeys().Length != 0)
            {
                LockedShowingTutorial = false;
                _lockCoolDown = 10;
            }
        }
        private void UpdateTouchState()
        {
            TouchCollection collection = TouchPanel2.GetState();
            // With no touches, the previous down state is kept, so a release is seen only through
            // a Released entry.
            if (collection.Count == 0)
            {
                return;
            }
            TouchLocation touch = collection[0];
            // Moved entries are skipped, so a drag leaves the down state unchanged until the
            // finger is lifted.
            if (touch.State == TouchLocationState.Moved)
            {
                return;
            }

            _isTouchButtonDownPrev = _isTouchButtonDown;
            // Only the first touch point is tracked.
            _isTouchButtonDown = touch.State == TouchLocationState.Pressed;

            if (_isTouchButtonDownPrev && !_isTouchButtonDown)
            {
                LockedShowingTutorial = false;
                _lockCoolDown = 10;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!LockedShowingTutorial)
            {
                return;
            }

            Color color = Color.White*((MAX_TRANSITION_OFFSET-transitionOffset) / MAX_TRANSITION_OFFSET);

            // Stretches a single source pixel over the full screen at 80% of the fade alpha to dim
            // the game behind the overlay.
            spriteBatch.Draw(_transitionOverlay, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), color*0.8f, 0, Vector2.Zero, new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight), SpriteEffects.None, 0f);

            if (Options.iOSOrAndroid)
            {
                spriteBatch.Draw(_swipe, new Vector2(Resolution.VirtualWidth / 2f, Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale), null, color, 0, new Vector2(_swipe.Texture.Width / 2f, _swipe.Texture.Height / 2f), 1, SpriteEffects.None, 0f);
                // The cursor sits on the swipe image and is shifted by the animated distance, so
                // it sweeps ±20 pixels around the center.
                spriteBatch.Draw(_cursor, new Vector2(Resolution.VirtualWidth / 2f, Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale)+ distance, null, color, 0, new Vector2(_cursor.Texture.Width / 2f, _cursor.Texture.Height / 2f), 1, SpriteEffects.None, 0f);
            }
            else
            {
                // With _motion1 false, the swipe image is raised by 20 pixels, and an undo hint
                // and the space image are drawn below it. The animated distance is not used on
                // this path.
                bool hasBeenMoved = !_motion1;
                int offsetMoved = hasBeenMoved ? -20 : 0;

                spriteBatch.Draw(_swipe, new Vector2((int)(Resolution.VirtualWidth / 2f), (int)(Resolution.VirtualHeight / 2f + offsetMoved)), null, color, 0, new Vector2(_swipe.Texture.Width / 2f, _swipe.Texture.Height / 2f), 1, SpriteEffects.None, 0f);
                if (hasBeenMoved)
                {
                    DrawText(spriteBatch, "SPACE TO UNDO MOVE", new Vector2(0, 80));
                    spriteBatch.Draw(_space, new Vector2((int)(Resolution.VirtualWidth / 2f), (int)(Resolution.VirtualHeight / 2f) + 140), null, color, 0, new Vector2(_space.Texture.Width / 2f, _space.Texture.Height / 2f), 1, SpriteEffects.None, 0f);
                }
            }

            DrawText(spriteBatch, _text1, new Vector2(0, -140));
            DrawText(spriteBatch, _text2, new Vector2(0, -100));
            string pressAnyKeyToContinue = "PRESS ANY KEY TO CONTINUE";
            if (Options.iOSOrAndroid)
            {
                pressAnyKeyToContinue = "TAP TO CONTINUE";
            }
            Color c2 = new Color(255, 255, 255);
            Color c1 = new Color(0, 0, 0);

            // Centered horizontally in virtual space, but placed relative to ScreenHeight, so the
            // prompt sits near the bottom edge.
            Vector2 posP = new Vector2(Resolution.VirtualWidth / 2f - spriteFont20.MeasureString(pressAnyKeyToContinue).X / 2,
                    Resolution.ScreenHeight - spriteFont20.MeasureString(pressAnyKeyToContinue).Y / 2 - 40 * Resolution.VerticalOffsetScale);
            // Truncating to whole pixels keeps the text from blurring between pixels.
            posP = new Vector2((int)posP.X, (int)posP.Y);
            // A black copy at 20% of the fade alpha, offset by 2 pixels, acts as a drop shadow
            // under the white text drawn next.
            spriteBatch.DrawString(spriteFont20, pressAnyKeyToContinue, posP + new Vector2(2, 2), c1*0.2f*((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET), 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(spriteFont20, pressAnyKeyToContinue, posP, c2*((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET), 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Draws text in the larger font, centered on the vertically scaled middle of the virtual
        /// screen and shifted by offSet, with the same shadow and fade as the bottom prompt.
        /// </summary>
        private void DrawText(SpriteBatch spriteBatch, string text, Vector2 offSet)
        {
            Color c2 = new Color(255,255,255);
            Color c1 = new Color(0, 0, 0);

            var posP = new Vector2(Resolution.VirtualWidth / 2f - spriteFont38.MeasureString(text).X / 2,
                        Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale - spriteFont38.MeasureString(text).Y / 2) + offSet;
            posP = new Vector2((int)posP.X, (int)posP.Y);
            spriteBatch.DrawString(spriteFont38, text, posP + new Vector2(2, 2), c1*0.2f * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET), 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(spriteFont38, text, posP, c2 * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET), 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);

        }

    }
}
