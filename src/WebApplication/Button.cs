/*
 * Implements a square button that fires OnAction and plays a sound when a mouse click or a touch
 * both starts and ends over it. Update samples pointer state each frame, converts screen pixels to
 * virtual units with Resolution.Scale, and keeps the previous frame's state to detect presses and
 * releases. Draw shows the pressed look from the same state, so Update must run before Draw in
 * each frame. LoadContent must be called first to supply the textures and sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Sokoban.WebApplication
{
  public class Button : DrawableGameComponent
  {
    public delegate void InputEvent();

    /// <summary>
    /// Top-left corner in virtual units. VerticalOffsetTransition is added to Y in every hit test
    /// and every draw.
    /// </summary>
    private Vector2 _position;
    private readonly float _iconScale;
    private readonly string _iconName;
    private Texture2D2 _backdrop;
    private Texture2D2 _backdrop2;
    private Texture2D2 _icon;
    private bool _intersectingMouse = false;
    private bool _intersectingMousePrev = false;
    private bool _isLeftMouseButtonDown = false;
    private bool _isLeftMouseButtonDownPrev = false;
    /// <summary>
    /// Set when the left button goes down over the button. A release counts only while this is set,
    /// so dragging in from outside does not click.
    /// </summary>
    private bool _isMouseInitiallyClickInBounds = false;

    private bool _intersectingTouch = false;
    private bool _intersectingTouchPrev = false;
    private bool _isTouchDown = false;
    private bool _isTouchDownPrev = false;
    private bool _isTouchInitiallyClickInBounds = false;
    private PrimitiveLine _brush;
    private SoundEffect _buttonSound;

    public float VerticalOffsetTransition { get; set; } = 0;

    public Button(Game game, Vector2 centerPos, string iconName = "barsHorizontal", int width = 60, float iconScale = 1) : base(game)
    {
      // Turns the given center into the top-left corner, so center 100,100 with width 60 gives
      // 70,70.
      this._position = new Vector2(centerPos.X - (width / 2f), centerPos.Y - (width / 2f));
      this.Width = width;
      this._iconScale = iconScale;
      this._iconName = iconName;
      _brush = new PrimitiveLine(game.Content, Color.White);
    }

    /// <summary>
    /// This is a public overload, not the base LoadContent, so the owner has to call it with its
    /// content manager. Draw reads these textures.
    /// </summary>
    public void LoadContent(ContentManager content)
    {
      _buttonSound = content.Load<SoundEffect>("Audio/switch12");

      var contentManager = new ContentManager2(content);

      _backdrop = contentManager.Load<Texture2D>("Assets/ui/buttonSquare_grey");
      _backdrop2 = contentManager.Load<Texture2D>("Assets/ui/buttonSquare_grey_pressed");
      _icon = contentManager.Load<Texture2D>("Assets/icons/" + _iconName);
    }

    private readonly Oscillator _osc = new Oscillator(1.6f);

    public float Width { get; }

    /// <summary>
    /// Starts with an empty handler so it can be invoked when nothing is subscribed.
    /// </summary>
    public event InputEvent OnAction = delegate { };

    public override void Update(GameTime gameTime)
    {
      UpdateMouseState();
      UpdateTouchState();

      // A click is a release this frame over the button after a press that began inside. Clearing
      // the flag stops it from firing again.
      if (_intersectingMouse && _isLeftMouseButtonDownPrev && !_isLeftMouseButtonDown && _isMouseInitiallyClickInBounds) {
        OnAction();
        PlaySound();
        _isMouseInitiallyClickInBounds = false;
      }
      if (_intersectingTouch && _isTouchDownPrev && !_isTouchDown && _isTouchInitiallyClickInBounds) {
        OnAction();
        PlaySound();
        _isTouchInitiallyClickInBounds = false;
      }

      _osc.Update(gameTime);
    }

    public void PlaySound()
    {
      if (Options.Sound) {
        _buttonSound.Play();
      }
    }

    private void UpdateTouchState()
    {
      // Keeps last frame's down state for edge detection. If no touches are reported, both states
      // stay as they were.
      _isTouchDownPrev = _isTouchDown;

      var touchCollection = TouchPanel2.GetState();
      foreach (TouchLocation touch in touchCollection) {
        switch (touch.State) {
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
        // Only the first touch in the collection is used.
        break;
      }
    }

    private void CheckTouchIntersect(TouchLocation touch)
    {
      var pos = _position + new Vector2(0, VerticalOffsetTransition);
      Vector2 mousePos = new Vector2(touch.Position.X, touch.Position.Y) / Resolution.Scale;
      _intersectingTouchPrev = _intersectingTouch;
      // Half-open square test in virtual units: the left and top edges count as inside, the right
      // and bottom edges do not.
      _intersectingTouch = mousePos.X >= pos.X && mousePos.X < pos.X + Width && mousePos.Y >= pos.Y && mousePos.Y < pos.Y + Width;

      if (!_intersectingTouchPrev && _intersectingTouch && _isTouchDown && !_isTouchInitiallyClickInBounds) {
        _isTouchInitiallyClickInBounds = false;
      }

      if (!_intersectingTouch && !_isTouchDown) {
        _isTouchInitiallyClickInBounds = false;
      }

      // A press that starts this frame over the button arms the click. A press that starts outside
      // never arms it.
      if (_intersectingTouch && !_isTouchDownPrev && _isTouchDown) {
        _isTouchInitiallyClickInBounds = true;
      }
    }

    private void UpdateMouseState()
    {
      _isLeftMouseButtonDownPrev = _isLeftMouseButtonDown;

      var pos = _position + new Vector2(0, VerticalOffsetTransition);
      var mouseState = Mouse.GetState();
      Vector2 mousePos = new Vector2(mouseState.Position.X, mouseState.Position.Y) / Resolution.Scale;
      _intersectingMousePrev = _intersectingMouse;
      _intersectingMouse = mousePos.X >= pos.X && mousePos.X < pos.X + Width && mousePos.Y >= pos.Y && mousePos.Y < pos.Y + Width;
      _isLeftMouseButtonDown = mouseState.LeftButton == ButtonState.Pressed;

      if (!_intersectingMousePrev && _intersectingMouse && _isLeftMouseButtonDown && !_isMouseInitiallyClickInBounds) {
        _isMouseInitiallyClickInBounds = false;
      }

      // Being outside the button with the pointer up disarms the click.
      if (!_intersectingMouse && !_isLeftMouseButtonDown) {
        _isMouseInitiallyClickInBounds = false;
      }

      if (_intersectingMouse && !_isLeftMouseButtonDownPrev && _isLeftMouseButtonDown) {
        _isMouseInitiallyClickInBounds = true;
      }
    }

    public void Draw(SpriteBatch spriteBatch, Color color)
    {
      if (ObjectNotInView()) {
        return;
      }

      float scaleMultiplier = _iconScale;
      // While an armed press is held, the oscillator varies the icon scale.
      if ((_intersectingMouse && _isMouseInitiallyClickInBounds && _isLeftMouseButtonDown) ||
        (_intersectingTouch && _isTouchInitiallyClickInBounds && _isTouchDown)) {
        scaleMultiplier = _iconScale + _osc.GetOscillation(.06f);
      }

      var pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition);

      var backdrop = _backdrop;
      var width = Width + 4;
      if ((_intersectingMouse && _isMouseInitiallyClickInBounds && _isLeftMouseButtonDown) ||
        (_intersectingTouch && _isTouchInitiallyClickInBounds && _isTouchDown)) {
        // When pressed, the button is drawn 4 units lower with the pressed backdrop, and the size
        // passed to the panel drops from Width+4 to Width.
        pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition + 4);
        backdrop = _backdrop2;
        width = Width;
      }

      int corner = 10;
      PanelDrawer.DrawPanel(spriteBatch, corner, backdrop, pos, Width, width, color);
      // The origin is the icon's center, so the icon is drawn centered on the button at 40 percent
      // of the given color.
      spriteBatch.Draw(_icon, pos + Vector2.One * Width / 2, new Rectangle(0, 0, _icon.Texture.Width, _icon.Texture.Height), color * 0.4f, 0, new Vector2(_icon.Texture.Width / 2f, _icon.Texture.Height / 2f), scaleMultiplier, SpriteEffects.None, 0);
      // Outlines the full square, then its left half and its top half.
      _brush.DrawRectangle(spriteBatch, new Rectangle(new Point((int)pos.X, (int)pos.Y), new Point((int)Width, (int)Width)), Color.White, 1, 0f);
      _brush.DrawRectangle(spriteBatch, new Rectangle(new Point((int)pos.X, (int)pos.Y), new Point((int)Width / 2, (int)Width)), Color.White, 1, 0f);
      _brush.DrawRectangle(spriteBatch, new Rectangle(new Point((int)pos.X, (int)pos.Y), new Point((int)Width, (int)Width / 2)), Color.White, 1, 0f);
    }

    private bool ObjectNotInView()
    {
      var pos = new Vector2(_position.X, _position.Y + VerticalOffsetTransition);
      // Skips drawing only once the corner is at least a full width beyond a screen edge, measured
      // in virtual units.
      return pos.Y >= Resolution.ScreenHeight + Width
             || pos.Y <= 0 - Width
             || pos.X <= 0 - Width
             || pos.X >= Resolution.ScreenWidth + Width;
    }
  }
}
