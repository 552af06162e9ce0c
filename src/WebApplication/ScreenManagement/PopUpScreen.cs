/*
 * Pause popup drawn over the game: a sliding, fading panel with continue, exit, sound and
 * full-screen toggles, plus a separate solve button with a limited token count. Show resets two
 * transition offsets. Update shrinks the first one, and only when it has nearly settled does it
 * start shrinking the second, which drives the solve button and its token label. Every button and
 * key handler checks Visible and ignores input until its offset drops below a tenth of the
 * maximum, then raises the public events or, for solve, spends a token. Each toggle pair shares
 * one position, and Options picks which twin is updated and drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication.ScreenManagement
{
   public class PopUpScreen : GameScreen
   {
      private readonly Button _continueButton;
      private readonly Button _exitButton;
      private readonly Button _toggleSoundButtonOn;
      private readonly Button _toggleSoundButtonOff;
      private readonly Button _solveButton;
      private readonly Button _toggleFullScreenButtonOn;
      private readonly Button _toggleFullScreenButtonOff;
      private Texture2D2 _backdrop;
      private Texture2D2 _backdrop2;
      private Texture2D _transitionOverlay;
      private SpriteFont2 spriteFont;
      private SpriteFont2 spriteFont2;
      /// <summary>
      /// Distance the panel still has to slide. It is 30 when shown and decays toward 0, and Draw
      /// also turns it into the panel's fade factor.
      /// </summary>
      private float transitionOffset;
      /// <summary>
      /// Second-stage offset for the solve button and token label, so they slide and fade in after
      /// the panel has settled.
      /// </summary>
      private float transitionOffset2;
      private readonly InputHandler _ih;

      /// <summary>
      /// Starting each event with an empty delegate lets the handlers raise it with no subscriber
      /// and no null check.
      /// </summary>
      public event InputEvent OnContinueClick = delegate {};
      public event InputEvent OnExitClick = delegate {};
      public event InputEvent OnSoundToggleClick = delegate {};
      public event InputEvent OnFullScreenToggleClick = delegate {};
      private float MAX_TRANSITION_OFFSET = 30;
      /// <summary>
      /// Vertical centre of the popup in virtual coordinates, scaled by
      /// Resolution.VerticalOffsetScale like the other screens.
      /// </summary>
      private readonly float _verticalPos = Resolution.VirtualHeight / 2.0f * Resolution.VerticalOffsetScale;
     
      /// <summary>
      /// Shared by the inner panel and both toggle pairs so they stay aligned; the negative value
      /// raises them above centre.
      /// </summary>
      private int innerPanelYOffset = -30;

      /// <summary>
      /// Remaining solve uses for the life of this object; Show does not refill it.
      /// </summary>
      private int _solveTokens = 3;

      public PopUpScreen(Game game, SpriteBatch spriteBatch, Action triggerGameSolveAction) : base(game, spriteBatch)
      {
         transitionOffset = MAX_TRANSITION_OFFSET;
         transitionOffset2 = transitionOffset;

         int GAP = 65;
         _continueButton = new Button(game, new Vector2(Resolution.VirtualWidth/2.0f + 50, _verticalPos + GAP), "forward", 60, 1f);
         _continueButton.OnAction += () =>
         {
            if (!Visible) return;
            // A click counts only once the slide is within 10% of its end, meaning an offset below
            // 3 with the maximum of 30.
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            OnContinueClick();
         };

         _exitButton = new Button(game, new Vector2(Resolution.VirtualWidth/2.0f - 50, _verticalPos + GAP), "barsHorizontal", 60, 1f);
         _exitButton.OnAction += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            OnExitClick();
         };
         
         int off = 40;
         _toggleSoundButtonOn = new Button(game, new Vector2(Resolution.VirtualWidth/2.0f - off, _verticalPos + innerPanelYOffset), "audioOn", 60, 1f);
         _toggleSoundButtonOn.OnAction += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            OnSoundToggleClick();
         };
         
         _toggleSoundButtonOff = new Button(game, new Vector2(Resolution.VirtualWidth/2.0f - off, _verticalPos + innerPanelYOffset), "audioOff", 60, 1f);
         _toggleSoundButtonOff.OnAction += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            OnSoundToggleClick();
         };
         
         _toggleFullScreenButtonOn = new Button(game, new Vector2(Resolution.VirtualWidth/2.0f + off, _verticalPos + innerPanelYOffset), "larger", 60, 1f);
         _toggleFullScreenButtonOn.OnAction += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            OnFullScreenToggleClick();
         };
         
         _toggleFullScreenButtonOff = new Button(game, new Vector2(Resolution.VirtualWidth/2.0f + off, _verticalPos + innerPanelYOffset), "smaller", 60, 1f);
         _toggleFullScreenButtonOff.OnAction += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            OnFullScreenToggleClick();
         };

         // Bottom-left placement. DrawSolveTokens uses the same y formula so the token label lines
         // up beside the button.
         _solveButton = new Button(game, new Vector2(30, (Resolution.VirtualHeight - 4 - 30f) * Resolution.VerticalOffsetScale), "next", 40, 0.7f);
         _solveButton.OnAction += () =>
         {
            if (!Visible) return;
            // Gated on the second offset, which starts moving only after the panel has settled.
            if (Math.Abs(transitionOffset2) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            // With no tokens left the click does nothing. Otherwise one token is spent, the solve
            // action runs, and the popup closes through OnContinueClick.
            if (_solveTokens <= 0) return;

            _solveTokens--;
            triggerGameSolveAction();
            OnContinueClick();
         };

         _ih = new InputHandler();
         // Keyboard shortcuts play the matching button's sound because no button was pressed.
         // Enter, Space and Escape all continue; only the back key exits.
         _ih.OnEnterPress += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            _continueButton.PlaySound();
            OnContinueClick();
         };
         _ih.OnSpacePress += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            _continueButton.PlaySound();
            OnContinueClick();
         };
         _ih.OnEscapePress += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            _continueButton.PlaySound();
            OnContinueClick();
         };
         _ih.OnBackPress += () =>
         {
            if (!Visible) return;
            if (Math.Abs(transitionOffset) >= MAX_TRANSITION_OFFSET * 0.1f) return;
            _exitButton.PlaySound();
            OnExitClick();
         };
      }

      public void LoadContent(ContentManager content)
      {
         ContentManager2 cm2 = new ContentManager2(content);
         ContentManager3 cm3 = new ContentManager3(content);
         _backdrop = cm2.Load<Texture2D>("Assets/ui/panel_beige");
         _backdrop2 = cm2.Load<Texture2D>("Assets/ui/panelInset_beigeLight");
         _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-grey");
         _continueButton.LoadContent(content);
         _exitButton.LoadContent(content);
         _toggleSoundButtonOn.LoadContent(content);
         _toggleSoundButtonOff.LoadContent(content);
         _solveButton.LoadContent(content);
         _toggleFullScreenButtonOn.LoadContent(content);
         _toggleFullScreenButtonOff.LoadContent(content);
         spriteFont = cm3.Load<SpriteFont>("Roboto-Bold25");
         spriteFont2 = cm3.Load<SpriteFont>("Roboto-Bold16");
      }

      public override void Show()
      {
         // Resetting both offsets replays the slide-in on every showing and blocks input again
         // until it settles.
         transitionOffset = MAX_TRANSITION_OFFSET;
         transitionOffset2 = MAX_TRANSITION_OFFSET;
         base.Show();
      }

      public override void Update(GameTime gameTime)
      {
         _ih.Update();
         // Frame-rate scale: 1.0 at 60 frames per second and 2.0 at 30, so the decay runs at the
         // same speed per second.
         float ts = ((float) gameTime.ElapsedGameTime.TotalSeconds) * 60.0f;
         // At ts 1 each step removes 20% of the current offset (6 × offset / 30), an ease-out: 30,
         // 24, 19.2 and so on. It falls below 3 on the 11th frame at 60 fps. Math.Max clamps at 0
         // when a long frame would overshoot.
         transitionOffset = Math.Max(transitionOffset - 6.0f * ts * (transitionOffset/MAX_TRANSITION_OFFSET), 0);
         // 30 × 0.8^n first reaches 1 or less at n = 16, so the solve button starts its own slide
         // about 16 frames after the panel.
         if(transitionOffset <= 1)
            transitionOffset2 = Math.Max(transitionOffset2 - 6.0f * ts * (transitionOffset2/MAX_TRANSITION_OFFSET), 0);
         _continueButton.Update(gameTime);
         _exitButton.Update(gameTime);
         _solveButton.Update(gameTime);
         // Only the twin that matches the current option is updated, the same one Draw shows; both
         // twins sit at one position.
         if (Options.Sound)
         {
            _toggleSoundButtonOff.Update(gameTime);
         }
         else
         {
            _toggleSoundButtonOn.Update(gameTime);
         }
         if (Options.FullScreen)
         {
            _toggleFullScreenButtonOff.Update(gameTime);
         }
         else
         {
            _toggleFullScreenButtonOn.Update(gameTime);
         }
         base.Update(gameTime);
      }
      public override void Draw(GameTime gameTime)
      {
         // Alpha rises from 0 at offset 30 to 1 at offset 0; an offset of 15, for example, gives
         // half-opacity white.
         Color TRANSITION_COLOR = Color.White * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
         // Stretches a 1×1 source pixel to the full screen at half the fade alpha, dimming the
         // game behind the popup.
         spriteBatch.Draw(_transitionOverlay, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), TRANSITION_COLOR * 0.5f,
             0, Vector2.Zero, new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight), SpriteEffects.None, 0f);

            int borderSize = 10;
            float heightBackDrop = 95f;
            float widthBackDrop = 200-30;
            float width = widthBackDrop+borderSize*3;
            string text = "PAUSE";
            // Outer panel height fits the title, inner panel and button row: 50 + 95 + button
            // width + measured title height. Its width is 170 + 30 = 200.
            float height = 50 + heightBackDrop + _continueButton.Width + spriteFont.MeasureString(text).Y;

            // backdrop
            PanelDrawer.DrawPanel(spriteBatch, borderSize, _backdrop, new Vector2(
                Resolution.VirtualWidth / 2.0f - width / 2.0f,
                _verticalPos - height / 2.0f + transitionOffset * 0.5f
            ), width, height, TRANSITION_COLOR);
            // Inset panel is shifted by innerPanelYOffset, the same shift used for the toggle
            // buttons placed inside it.
            PanelDrawer.DrawPanel(spriteBatch, borderSize, _backdrop2, new Vector2(
                Resolution.VirtualWidth / 2.0f - widthBackDrop / 2.0f,
                _verticalPos - heightBackDrop / 2.0f + transitionOffset * 0.5f + innerPanelYOffset
            ), widthBackDrop, heightBackDrop, TRANSITION_COLOR);

            // buttons
            _continueButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            // Buttons slide by the same half offset as the panels. The offset is set every frame
            // just before they draw.
            _exitButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            _toggleSoundButtonOn.VerticalOffsetTransition = transitionOffset * 0.5f;
            _toggleSoundButtonOff.VerticalOffsetTransition = transitionOffset * 0.5f;
            _toggleFullScreenButtonOn.VerticalOffsetTransition = transitionOffset * 0.5f;
            _toggleFullScreenButtonOff.VerticalOffsetTransition = transitionOffset * 0.5f;
            _continueButton.Draw(spriteBatch, TRANSITION_COLOR);
            _exitButton.Draw(spriteBatch, TRANSITION_COLOR);
            // The solve button and its label take both fade and slide from the second offset.
            Color TRANSITION_COLOR2 = Color.White * ((MAX_TRANSITION_OFFSET - transitionOffset2) / MAX_TRANSITION_OFFSET);
            _solveButton.VerticalOffsetTransition = transitionOffset2 * 0.5f;
            _solveButton.Draw(spriteBatch, TRANSITION_COLOR2);
            if (Options.Sound)
            {
               _toggleSoundButtonOff.Draw(spriteBatch, TRANSITION_COLOR);
            }
            else
            {
               _toggleSoundButtonOn.Draw(spriteBatch, TRANSITION_COLOR);
            }
            if (Options.FullScreen)
            {
               _toggleFullScreenButtonOff.Draw(spriteBatch, TRANSITION_COLOR);
            }
            else
            {
               _toggleFullScreenButtonOn.Draw(spriteBatch, TRANSITION_COLOR);
            }
            // Text
            Color fontOpacity = new Color(228, 215, 186) * ((MAX_TRANSITION_OFFSET - transitionOffset) / MAX_TRANSITION_OFFSET);
            // It is subtracted below, so -7 moves the title 7 units down from the outer panel's
            // top edge.
            int textYOffset = -7;
            spriteBatch.DrawString(spriteFont, text, new Vector2(
             Resolution.VirtualWidth / 2.0f - spriteFont.MeasureString(text).X/2.0f,
             _verticalPos - height / 2.0f - textYOffset + transitionOffset * 0.5f
            ), fontOpacity, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);

            DrawSolveTokens(spriteBatch);
         base.Draw(gameTime);
      }
      /// <summary>
      /// Draws the token count beside the solve button, fading and sliding with transitionOffset2.
      /// </summary>
      private void DrawSolveTokens(SpriteBatch spriteBatch)
      {
            Color fontOpacity = new Color(219, 219, 219) * ((MAX_TRANSITION_OFFSET - transitionOffset2) / MAX_TRANSITION_OFFSET);
            Color fontOpacity2 = new Color(64, 64, 64) * ((MAX_TRANSITION_OFFSET - transitionOffset2) / MAX_TRANSITION_OFFSET);
            string text = "SOLVE TOKENS: " + _solveTokens.ToString();
            Vector2 loc = new Vector2(
               60,
               (Resolution.VirtualHeight - 4 - 30f) * Resolution.VerticalOffsetScale + transitionOffset2 * 0.5f - spriteFont2.MeasureString(text).Y + 12f
            );
            // A dark copy shifted one unit right and down serves as a drop shadow for the light
            // text drawn next.
            spriteBatch.DrawString(spriteFont2, 
               text, loc + new Vector2(1f,1f), fontOpacity2, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(spriteFont2,
               text, loc, fontOpacity, 0f, new Vector2(0,0), 1f, SpriteEffects.None, 0f);
         }
      public delegate void InputEvent();
   }
}
