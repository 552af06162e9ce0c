/*
 * Title screen: floating background blocks, the player face, an outlined title and a play button.
 * The button, Enter or Space raise OnPlayClick while the screen is visible. Arrow keys and swipes
 * append L, R, U or D to a combo string. Update trims that string to the last eight moves and,
 * when it matches the stored sequence, flips Options.DebugMode and clears it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication.ScreenManagement
{
   public class StartScreen : GameScreen
   {
      private readonly Button _button;
      private Texture2D2 _playerFace;
      private BackgroundFloatingBlocks _backgroundFloatingBlocks;
      private readonly InputHandler _ih;
      private readonly TouchInputHandler _tih;
      private SpriteFont2 spriteFont;
      private SpriteFont2 spriteFont2;

      public event InputEvent OnPlayClick = delegate {};

      private int buttonOffet = 40;
      /// <summary>
      /// Recent direction inputs from keyboard and touch, one letter per move, cut to eight by
      /// Update.
      /// </summary>
      private string currTouchCombo = "";
      private string _uuddlrlr = "UUDDLRLR"; // T O G G L E   D E B U G   M O D E
      public StartScreen(Game game, SpriteBatch spriteBatch, ContentManager content) : base(game, spriteBatch)
      {
         ContentManager2 cm2 = new ContentManager2(content);
         _playerFace = cm2.Load<Texture2D>("Assets/sokoban/playerFace");
         // The button sits buttonOffet below the scaled vertical centre; Draw places the face 80
         // above that same point.
         _button = new Button(game, new Vector2(Resolution.VirtualWidth / 2.0f, Resolution.VirtualHeight/ 2.0f * Resolution.VerticalOffsetScale + buttonOffet), "forward", 60, 1f);
         _button.OnAction += () =>
         {
            if (!Visible)
               return;
            OnPlayClick();
         };
         Components.Add(_button);
         _backgroundFloatingBlocks = new BackgroundFloatingBlocks();
         _ih = new InputHandler();
         _ih.OnEnterPress += () =>
         {
            if (!Visible)
               return;
            // Keyboard triggers play the button's sound themselves because the button was not
            // clicked.
            _button.PlaySound();
            OnPlayClick();
         };
         _ih.OnSpacePress += () =>
         {
            if (!Visible)
               return;
            _button.PlaySound();
            OnPlayClick();
         };

         // Direction handlers skip the Visible check, so every press is appended.
         _ih.OnLeftPress += () => currTouchCombo += "L";
         _ih.OnRightPress += () => currTouchCombo += "R";
         _ih.OnUpPress += () => currTouchCombo += "U";
         _ih.OnDownPress += () => currTouchCombo += "D";

         _tih = new TouchInputHandler(30);
         _tih.MoveLeftTrigger += () => currTouchCombo += "L";
         _tih.MoveRightTrigger += () => currTouchCombo += "R";
         _tih.MoveUpTrigger += () => currTouchCombo += "U";
         _tih.MoveDownTrigger += () => currTouchCombo += "D";
      }

      public void LoadContent(ContentManager content)
      {
         _backgroundFloatingBlocks.LoadContent(game.Content, 1);
         _button.LoadContent(content);
         ContentManager3 cm3 = new ContentManager3(content);
         spriteFont = cm3.Load<SpriteFont>("Roboto-Bold70");
         spriteFont2 = cm3.Load<SpriteFont>("Roboto-Bold20");
      }

      public override void Update(GameTime gameTime)
      {
         _ih.Update();
         _tih.Update();
         _backgroundFloatingBlocks.Update(gameTime);
         _button.Update(gameTime);
         // Keeps only the last eight letters. For example, "LUUDDLRLR" becomes "UUDDLRLR" and
         // matches; shorter strings are kept whole.
         currTouchCombo = currTouchCombo.Substring(System.Math.Max(0, currTouchCombo.Length - 8));
         if (currTouchCombo == _uuddlrlr)
         {
            // Clearing the combo stops the same eight moves from toggling the mode again on the
            // next frame.
            currTouchCombo = "";
            Options.DebugMode = !Options.DebugMode;
         }
         base.Update(gameTime);
      }
      public override void Draw(GameTime gameTime)
      {
         _backgroundFloatingBlocks.Draw(spriteBatch);
         // The origin at half the texture size centres the face on the given point.
         spriteBatch.Draw(_playerFace, new Vector2(
             Resolution.VirtualWidth / 2.0f,
             Resolution.VirtualHeight / 2.0f * Resolution.VerticalOffsetScale - 80f + buttonOffet),
             null, Color.White,
             0, new Vector2(_playerFace.Texture.Width / 2.0f, _playerFace.Texture.Height / 2.0f), 1, SpriteEffects.None, 0);
         _button.Draw(spriteBatch, Color.White);

         float verticalPos = Resolution.VirtualHeight / 2 * Resolution.VerticalOffsetScale - 80f - 80f;
         Color fontOpacity = new Color(229, 229, 229);
         string text = "SOKOBAN";
         Vector2 size = spriteFont.MeasureString(text);
         Vector2 loc = new Vector2(
             Resolution.VirtualWidth / 2.0f - size.X / 2.0f,
             verticalPos
         );
         Color fontOpacity2 = new Color(131, 135, 150);
         float offset = 1.5f;
         // Four copies in the darker colour, shifted 1.5 units diagonally each way, form an
         // outline; the main text is drawn last.
         spriteBatch.DrawString(spriteFont, 
            text, loc + new Vector2(offset,offset), fontOpacity2, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);
         spriteBatch.DrawString(spriteFont, 
            text, loc + new Vector2(offset,-offset), fontOpacity2, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);
         spriteBatch.DrawString(spriteFont, 
            text, loc + new Vector2(-offset,offset), fontOpacity2, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);
         spriteBatch.DrawString(spriteFont, 
            text, loc + new Vector2(-offset,-offset), fontOpacity2, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);
         spriteBatch.DrawString(spriteFont,
            text, loc, fontOpacity, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);

         string text2 = "Press ESC at any time to Exit";
         float scale2 = 1;
         // Anchors the hint at the bottom-left corner. Subtracting (-10, 10) then moves it 10
         // right and 10 up.
         Vector2 loc2 = new Vector2(
             0,
             Resolution.VirtualHeight * Resolution.VerticalOffsetScale - (spriteFont2.MeasureString(text2) * scale2).Y
         );
         spriteBatch.DrawString(spriteFont2,
            text2, loc2 - new Vector2(-10f,10f), fontOpacity, 0f, new Vector2(0,0), scale2, SpriteEffects.None, 0f);

         base.Draw(gameTime);
      }

      public delegate void InputEvent();
   }
}
