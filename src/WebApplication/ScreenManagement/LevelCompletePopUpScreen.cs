/*
 * A pop-up shown after a level is finished. It dims the screen and draws a beige panel with an
 * inset, a LEVEL n title with a checkmark, the word COMPLETE, and continue, exit and replay
 * buttons; sound and full-screen toggle buttons are also built and wired. Show resets
 * transitionOffset to its maximum, and each Update eases it toward zero, which slides the panel up
 * into place and fades it in. Every button and key handler checks Visible and ignores input until
 * the offset falls below a tenth of its maximum, so the pop-up cannot be dismissed mid-animation.
 * Continue passes CompleteLevel on, so the owner sets it before showing the pop-up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using Sokoban.WebApplication;

namespace Sokoban.WebApplication.ScreenManagement
{
    public class LevelCompletePopUpScreen : GameScreen
    {
        public delegate void InputEvent();
        public delegate void InputEventWithInt(int levelNumber);

        /// <summary>
        /// The level number shown in the title and handed to OnContinueClick.
        /// </summary>
        public int CompleteLevel { get; set; }

        private readonly Button _continueButton;
        private readonly Button _exitButton;
        private readonly Button _replayButton;
        private readonly Button _toggleSoundButton;
        private readonly Button _toggleFullScreenButtonOn;
        
        public event InputEventWithInt OnContinueClick = delegate { };
        public event InputEvent OnExitClick = delegate { };
        public event InputEvent OnReplayClick = delegate { };
        
        public event InputEvent OnSoundToggleClick = delegate { };
        public event InputEvent OnFullScreenToggleClick = delegate { };
        
        private Texture2D2 _backdrop;
        private Texture2D2 _backdrop2;
        /// <summary>
        /// Starting value of the slide; input is accepted once the offset falls below 10% of this,
        /// i.e. 3 units.
        /// </summary>
        private float MAX_TRANSITION_OFFSET = 30f;
        private Texture2D _transitionOverlay;
        private readonly InputHandler _ih;
        /// <summary>
        /// Computed from Resolution when the screen is constructed, so later changes to the virtual
        /// size do not move the pop-up.
        /// </summary>
        private readonly float _verticalPos = Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale;
        private Texture2D2 _checkmark;
        /// <summary>
        /// Vertical shift of the inset panel and the toggle buttons from the vertical centre.
        /// </summary>
        private int innerPanelYOffset = -30;
        SpriteFont2 spriteFont;
        private float transitionOffset;

        public LevelCompletePopUpScreen(Game game, SpriteBatch spriteBatch) : base(game, spriteBatch)
        {
            // Begins fully offset, matching what Show sets.
            transitionOffset = MAX_TRANSITION_OFFSET;
            int extendVertically = 45;
            int buttonHorizontalOffset = 70;
            // Bottom row: exit at centre - 70, replay at centre and continue at centre + 70, all
            // 45 units below the vertical centre.
            _continueButton = new Button(game, new Vector2(Resolution.VirtualWidth / 2f + buttonHorizontalOffset, _verticalPos + extendVertically), "fastForward", 60);
            _continueButton.OnAction += () =>
                    {
                        if (!Visible) return;

                        // Input gate: with a maximum of 30, the action only fires once
                        // transitionOffset has dropped below 3.
                        if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                        {
                            OnContinueClick(CompleteLevel);
                        }
                    };

            _exitButton = new Button(game, new Vector2(Resolution.VirtualWidth / 2f - buttonHorizontalOffset, _verticalPos + extendVertically), "barsHorizontal", 60);
            _exitButton.OnAction += () =>
                    {
                        if (!Visible) return;

                        if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                        {
                            OnExitClick();
                        }
                    };

            _replayButton = new Button(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + extendVertically), "return", 60);
            _replayButton.OnAction += () =>
                            {
                                if (!Visible) return;

                                if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                                {
                                    OnReplayClick();
                                }
                            };
            
            int buttonHorizontalOffset2 = 40;
            // The toggles sit in the inset panel, 40 units either side of centre and 30 above the
            // vertical centre.
            _toggleSoundButton = new Button(game, new Vector2(Resolution.VirtualWidth / 2f - buttonHorizontalOffset2, _verticalPos + innerPanelYOffset), "audioOn", 60);
            _toggleSoundButton.OnAction += () =>
                                       {
                                           if (!Visible) return;

                                           if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                                           {
                                               OnSoundToggleClick();
                                           }
                                       };
                                       
            _toggleFullScreenButtonOn = new Button(game, new Vector2(Resolution.VirtualWidth / 2f + buttonHorizontalOffset2, _verticalPos + innerPanelYOffset), "larger", 60);
            _toggleFullScreenButtonOn.OnAction += () =>
                                       {
                                           if (!Visible) return;

                                           if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                                           {
                                               OnFullScreenToggleClick();
                                           }
                                       };

            _ih = new InputHandler();

            // Enter and Space both continue with the continue button's sound; Escape below exits
            // with the exit button's sound.
            _ih.OnEnterPress += () =>
            {
                if (!Visible) return;

                if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    _continueButton.PlaySound();

                    OnContinueClick(CompleteLevel);
                }
            };

            _ih.OnSpacePress += () =>
            {
                if (!Visible) return;
                
                if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET*0.1f)
                {
                    _continueButton.PlaySound();

                    OnContinueClick(CompleteLevel);
                }
            };

            _ih.OnEscapePress += () =>
                                    {
                                        if (!Visible) return;
                                
                                        if (Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET*0.1f)
                                        {
                                            _exitButton.PlaySound();

                                            OnExitClick();
                                        }
                                    };

        }

        public void LoadContent(ContentManager content)
        {
            // The panel and checkmark textures load through ContentManager2 and the font through
            // ContentManager3, while the overlay pixel comes straight from the given manager as a
            // plain Texture2D.
            var contentManager = new ContentManager2(content);
            var contentManager2 = new ContentManager3(content);
            this._backdrop = contentManager.Load<Texture2D>("Assets/ui/panel_beige");
            this._backdrop2 = contentManager.Load<Texture2D>("Assets/ui/panelInset_beigeLight");
            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-grey");
            this._checkmark = contentManager.Load<Texture2D>("Assets/icons/checkmark");
            _continueButton.LoadContent(content);
            _exitButton.LoadContent(content);
            _replayButton.LoadContent(content);
            _toggleSoundButton.LoadContent(content);
            _toggleFullScreenButtonOn.LoadContent(content);
            this.spriteFont = contentManager2.Load<SpriteFont>("Roboto-Bold25");
        }

        public override void Show()
        {
            // Restarts the slide each time the pop-up opens; without this, a second showing would
            // appear already settled and accept input at once.
            transitionOffset = MAX_TRANSITION_OFFSET;
            
            base.Show();
        }

        public override void Update(GameTime gameTime)
        {
            _ih.Update();

            // amt is the elapsed time measured in 60 fps frames (1 at 60 fps, 2 at 30 fps), so the
            // easing takes the same time at any frame rate.
            float amt = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            // Each step removes 6 * amt / 30 of the current offset, which is 20% per 60 fps frame:
            // 30, 24, 19.2 and so on, falling under 3 after about 11 frames. Math.Max clamps it at
            // zero when amt is 5 or more, where the step would overshoot.
            transitionOffset = Math.Max(transitionOffset - 6 * amt * (transitionOffset / MAX_TRANSITION_OFFSET), 0);

            _continueButton.Update(gameTime);
            _exitButton.Update(gameTime);
            _replayButton.Update(gameTime);
            _toggleSoundButton.Update(gameTime);
            _toggleFullScreenButtonOn.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Alpha goes from 0 at full offset to 1 at rest, e.g. an offset of 15 gives 0.5;
            // multiplying the Color scales all four channels.
            Color fontOpacity = Color.White * ((MAX_TRANSITION_OFFSET-transitionOffset)/MAX_TRANSITION_OFFSET);

            // Stretches a 1x1 region of the grey pixel over the whole screen at half the fade; it
            // uses ScreenWidth and ScreenHeight rather than the virtual size.
            spriteBatch.Draw(_transitionOverlay, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), fontOpacity*0.5f, 0f, Vector2.Zero, new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight), SpriteEffects.None, 0f);

            int borderPadding = 10;

            float innerWidth = 200;
            
            float innerHeight = 45;
            float width = innerWidth+30;
            
            string levelText = "LEVEL " + CompleteLevel;
            
            // Outer panel height is 50 plus the inset's 45 plus one button width plus the title
            // height, e.g. 185 for a 60-wide button and a 30-high title.
            var panelFullHeight = 50 + innerHeight + _continueButton.Width + spriteFont.MeasureString(levelText).Y;
            
            

            // Both panels drop by half the offset, so the pop-up starts 15 units low and rises
            // into place as the offset eases to zero.
            PanelDrawer.DrawPanel(spriteBatch, borderPadding, _backdrop,
                new Vector2(Resolution.VirtualWidth / 2f - width / 2, _verticalPos - panelFullHeight / 2 + transitionOffset * 0.5f),
                width, panelFullHeight, fontOpacity);
            PanelDrawer.DrawPanel(spriteBatch, borderPadding, _backdrop2,
                new Vector2(Resolution.VirtualWidth / 2f - innerWidth / 2, _verticalPos - innerHeight / 2 + transitionOffset * 0.5f + innerPanelYOffset),
                innerWidth, innerHeight,  fontOpacity);

            // Draw buttons
            _continueButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            // The buttons take the same half offset as the panels, set just before drawing so they
            // move with them this frame.
            _exitButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            _replayButton.VerticalOffsetTransition = transitionOffset * 0.5f;

            _continueButton.Draw(spriteBatch, fontOpacity);
            _exitButton.Draw(spriteBatch, fontOpacity);
            _replayButton.Draw(spriteBatch, fontOpacity);
            
            //LEVEL complete text
            float completionTextHeight = spriteFont.MeasureString(levelText).Y/2 - 63;
            // The title's top lands 63 minus half its height below the panel's top (48 for a
            // 30-high title), at a fixed x rather than a measured centre; the checkmark sits 110
            // to the right and 8 up, at 0.8 scale and 40% of the fade.
            Color mesColor = new Color(154, 148, 134) * ((MAX_TRANSITION_OFFSET-transitionOffset)/MAX_TRANSITION_OFFSET);
            Vector2 pos = new Vector2(Resolution.VirtualWidth / 2f - 50 - 20, _verticalPos - panelFullHeight / 2 - completionTextHeight + transitionOffset * 0.5f);
            spriteBatch.DrawString(spriteFont, levelText, pos, mesColor, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(_checkmark, pos + new Vector2(110, -8), null, fontOpacity*0.4f, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);

            // textYOffset = -7 moves "COMPLETE" 7 units below the panel's top edge, because it is
            // subtracted.
            int textYOffset = -7;
            // COMPLETE is centred by half its measured width and fades along with the rest of the
            // pop-up.
            Color mesColor2 = new Color(228, 215, 186) * ((MAX_TRANSITION_OFFSET-transitionOffset)/MAX_TRANSITION_OFFSET);
            string levelComp = "COMPLETE";
            spriteBatch.DrawString(spriteFont, levelComp, new Vector2(Resolution.VirtualWidth / 2f - spriteFont.MeasureString(levelComp).X/2, _verticalPos - panelFullHeight / 2 - textYOffset + transitionOffset * 0.5f), mesColor2, 0, new Vector2(0, 0), 1f, SpriteEffects.None, 0);

            base.Draw(gameTime);
        }
    }
}
