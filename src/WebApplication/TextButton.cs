/*
 * Draws a square text button in virtual coordinates and raises OnAction when a mouse click or
 * touch both starts and ends on it. Each Update samples the mouse and the first touch, keeping
 * previous and current press and hover flags. It fires only on the release edge after a press that
 * began inside the button, and Draw reads the same flags to show a pressed look. Nothing fires
 * until ToggleOn has been called. The transition offsets shift both drawing and hit testing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Sokoban.WebApplication
{
    public class TextButton : DrawableGameComponent
    {
        /// <summary>
        /// These are added to _position in hit tests, drawing and the view check, so a button can
        /// be moved while staying clickable.
        /// </summary>
        public float VerticalOffsetTransition, HorizontalOffsetTransition;
        private readonly Oscillator _osc = new Oscillator(1.6f);

        private Vector2 _position = new Vector2();

        private float _width;
        private int _fontSize;

        // strings
        public readonly string Text;

        // textures
        Texture2D2 _backdrop, _backdrop2, _backdropActive, _backdrop2Active;
        bool _intersectingMouse;
        bool _intersectingMousePrev = false;
        bool _isLeftMouseButtonDown;
        bool _isLeftMouseButtonDownPrev = false;
        /// <summary>
        /// Set only by a press edge that happens over the button. The release that follows fires
        /// OnAction only while this is true, so dragging onto the button with the mouse already
        /// held does nothing.
        /// </summary>
        bool _isMouseInitiallyClickInBounds = false;

        // touch overlay
        bool _intersectingTouch;
        bool _intersectingTouchPrev = false;
        bool _isTouchDown;
        bool _isTouchDownPrev = false;
        bool _isTouchInitiallyClickInBounds = false;

        // misc
        private PrimitiveLine _brush;
        private SoundEffect _buttonSound;

        public delegate void InputEvent();
        /// <summary>
        /// Starts with an empty handler, so the event can be invoked with no subscribers.
        /// </summary>
        public event InputEvent OnAction = () => { };

        private SpriteFont2 spriteFont;

        public float Width => _width;

        public TextButton(Game game, Vector2 centerPos, string text = "1", int width = 40, int fontSize = 20) : base(game)
        {
            Text = text;
            // The button is a square with side width, so both axes subtract width/2: center
            // (100,100) with width 40 gives a top-left of (80,80).
            _position = new Vector2(centerPos.X - width / 2f, centerPos.Y - width / 2f);
            _width = width;
            _fontSize = fontSize;
            _brush = new PrimitiveLine(game.Content, Color.White);
        }

        public void LoadContent(ContentManager content)
        {
            _buttonSound = content.Load<SoundEffect>("Audio/switch12");

            var tempContentManager3 = new ContentManager3(content);
            // The font asset is chosen by size, e.g. fontSize 20 loads Roboto-Bold20.
            spriteFont = tempContentManager3.Load<SpriteFont>($"Roboto-Bold{_fontSize}");

            var tempContentManager2 = new ContentManager2(content);
            _backdrop = tempContentManager2.Load<Texture2D>("Assets/ui/buttonSquare_blue");
            _backdropActive = tempContentManager2.Load<Texture2D>("Assets/ui/buttonSquare_grey");
            _backdrop2 = tempContentManager2.Load<Texture2D>("Assets/ui/buttonSquare_blue_pressed");
            _backdrop2Active = tempContentManager2.Load<Texture2D>("Assets/ui/buttonSquare_grey_pressed");

        }

        /// <summary>
        /// Off by default, and Update fires OnAction only when it is set. It also switches the
        /// button to the grey textures and the darker text color.
        /// </summary>
        private bool _active = false;

        public void ToggleOn()
        {
            _active = true;
        }

        public override void Update(GameTime gameTime)
        {
            UpdateMouseState();
            UpdateTouchState();

            if (_active && _intersectingMouse && _isLeftMouseButtonDownPrev && !_isLeftMouseButtonDown && _isMouseInitiallyClickInBounds)
            {
                OnAction();
                PlaySound();
                // Cleared so that one press yields one action.
                _isMouseInitiallyClickInBounds = false;
            }

            if (_active && _intersectingTouch && _isTouchDownPrev && !_isTouchDown && _isTouchInitiallyClickInBounds)
            {
                OnAction();
                PlaySound();
                _isTouchInitiallyClickInBounds = false;
            }

            _osc.Update(gameTime);
        }

        public void PlaySound()
        {
            if (Options.Sound)
            {
                _buttonSound.Play();
            }
        }

        private void UpdateTouchState()
        {

            _isTouchDownPrev = _isTouchDown;
            // Only the first touch in the collection is used, because of the break at the end of
            // the loop. A Moved state keeps the previous down flag. With no touches, both down
            // flags end up equal, so no edge is seen.
            TouchCollection tc = TouchPanel2.GetState();

            foreach (TouchLocation touch in tc)
            {
                switch (touch.State)
                {
                    case TouchLocationState.Pressed:
                        _isTouchDown = true;
                        break;
                    case TouchLocationState.Released:
                        _isTouchDown = false;
                        break;
                    case TouchLocationState.Moved:
                        break;
                }
                CheckTouchIntersect(touch);
                break;
            }
        }

        private void CheckTouchIntersect(TouchLocation touch)
        {
            Vector2 pos = _position + new Vector2(HorizontalOffsetTransition, VerticalOffsetTransition);
            // Dividing by Resolution.Scale turns screen pixels into virtual units, e.g. a touch at
            // 300 with scale 1.5 is tested at 200.
            Vector2 newPosition = new Vector2(touch.Position.X, touch.Position.Y) / Resolution.Scale;
            _intersectingTouchPrev = _intersectingTouch;
            _intersectingTouch = newPosition.X >= pos.X && newPosition.X < pos.X + _width && newPosition.Y >= pos.Y && newPosition.Y < pos.Y + _width;


            if (!_intersectingTouchPrev && _intersectingTouch && _isTouchDown && !_isTouchInitiallyClickInBounds)
            {
                _isTouchInitiallyClickInBounds = false;
            }
            // Releasing outside drops any pending press, so a later release inside cannot fire it.
            if (!_intersectingTouch && !_isTouchDown)
            {
                _isTouchInitiallyClickInBounds = false;
            }
            // A press edge over the button arms the click.
            if (_intersectingTouch && !_isTouchDownPrev && _isTouchDown)
            {
                _isTouchInitiallyClickInBounds = true;
            }
        }

        private void UpdateMouseState()
        {
            _isLeftMouseButtonDownPrev = _isLeftMouseButtonDown;

            Vector2 pos = _position + new Vector2(HorizontalOffsetTransition, VerticalOffsetTransition);

            MouseState ms = Mouse.GetState();
            Vector2 newPosition = new Vector2(ms.Position.X, ms.Position.Y) / Resolution.Scale;
            _intersectingMousePrev = _intersectingMouse;
            // Bounds are half-open: x must lie in [pos.X, pos.X + width), and y likewise.
            _intersectingMouse = newPosition.X >= pos.X && newPosition.X < pos.X + _width && newPosition.Y >= pos.Y && newPosition.Y < pos.Y + _width;

            _isLeftMouseButtonDown = ms.LeftButton == ButtonState.Pressed;

            if (!_intersectingMousePrev && _intersectingMouse && _isLeftMouseButtonDown && !_isMouseInitiallyClickInBounds)
            {
                _isMouseInitiallyClickInBounds = false;
            }
            if (!_intersectingMouse && !_isLeftMouseButtonDown)
            {
                _isMouseInitiallyClickInBounds = false;
            }
            if (_intersectingMouse && !_isLeftMouseButtonDownPrev && _isLeftMouseButtonDown)
            {
                _isMouseInitiallyClickInBounds = true;
            }
        }

        public void Draw(SpriteBatch spriteBatch, Color color)
        {

            if (ObjectNotInView())
            {
                return;
            }

            Vector2 intersectPos = new Vector2(_position.X + HorizontalOffsetTransition, _position.Y + VerticalOffsetTransition);
            Texture2D2 texture = _active ? _backdropActive : _backdrop;
            // Unpressed, the panel is 4 taller. Pressed, it starts 4 lower with height equal to
            // width, so the bottom edge stays put; with width 40 it reaches y+44 either way.
            float panelHeight = _width + 4;
            if ((_intersectingMouse && _isMouseInitiallyClickInBounds && _isLeftMouseButtonDown) || (_intersectingTouch && _isTouchInitiallyClickInBounds && _isTouchDown))
            {
                intersectPos = new Vector2(_position.X + HorizontalOffsetTransition, _position.Y + VerticalOffsetTransition + 4f);
                texture = _active ? _backdrop2Active : _backdrop2;
                panelHeight = _width;
            }

            int corner = 10;
            PanelDrawer.DrawPanel(spriteBatch, corner, texture, intersectPos, _width, panelHeight, color);

            Color c1 = new Color(229, 229, 229);
            Color c2 = new Color(131, 135, 150);
            Color fontColor = _active ? c2 : c1;


            //font text position
            Vector2 textPosition = new Vector2(intersectPos.X - spriteFont.MeasureString(Text).X / 2, intersectPos.Y - spriteFont.MeasureString(Text).Y / 2);

            // The text is centered in the square by subtracting half the string size from the
            // top-left and adding half the width. With width 40 and text 10x20 it draws at x+15,
            // y+10.
            Extension.DrawString(
                spriteBatch,
                spriteFont,
                Text,
                textPosition + Vector2.One * _width / 2,
                fontColor,
                0f,
                new Vector2(0, 0),
                1f,
                SpriteEffects.None,
                0f
            );

            // white outline around button
            _brush.DrawRectangle(spriteBatch, new Rectangle(new Point((int)intersectPos.X, (int)intersectPos.Y), new Point((int)_width, (int)_width)), Color.White, 1, 0);
            // These half-size rectangles share the top-left corner, so their outlines add a
            // vertical line at half the width and a horizontal one at half the height.
            _brush.DrawRectangle(spriteBatch, new Rectangle(new Point((int)intersectPos.X, (int)intersectPos.Y), new Point((int)_width / 2, (int)_width)), Color.White, 1, 0);
            _brush.DrawRectangle(spriteBatch, new Rectangle(new Point((int)intersectPos.X, (int)intersectPos.Y), new Point((int)_width, (int)_width / 2)), Color.White, 1, 0);
        }

        private bool ObjectNotInView()
        {
            Vector2 intersectPos = new Vector2(_position.X + HorizontalOffsetTransition, _position.Y + VerticalOffsetTransition);
            // Drawing is skipped once the shifted top-left lies past the screen by at least one
            // width on any side.
            return intersectPos.Y >= Resolution.ScreenHeight + this.Width || intersectPos.Y <= 0 - this.Width || intersectPos.X <= 0 - this.Width || intersectPos.X >= Resolution.ScreenWidth + this.Width;
        }
    }
}
