/*
 * Runs a portrait Sokoban game that owns every screen and popup and routes their button events
 * into screen transitions. LoadContent builds the screens, registers them as components, hides
 * them and hands the start screen to an ActiveScreenHandler, which every later transition goes
 * through. The number of unlocked levels is loaded at construction, raised and saved when a level
 * is completed, and passed to the level select screen. Update advances input, touch and transition
 * state each frame. Draw renders the visible components in reverse registration order inside one
 * sprite batch scaled to the virtual resolution, then draws the cursor and an optional debug
 * overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using Microsoft.Xna.Framework.Input.Touch;
using Sokoban.WebApplication.ScreenManagement;
using Sokoban.WebApplication;

namespace Sokoban
{
    public class Game1 : Game
    {
        /// <summary>
        /// Passed by ref to Resolution.Init in LoadContent, and also used directly in Draw to clear
        /// the device.
        /// </summary>
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private readonly InputHandler _ih;
        private readonly InputHandler _ih2;
        private SpriteFont font;
        private readonly FpsCounter _fps = new FpsCounter();
        /// <summary>
        /// Drawn at the mouse position in Draw, which is why the system pointer is hidden in the
        /// constructor.
        /// </summary>
        private Texture2D2 _cursor;
        private Texture2D _backgroundColor;
        private PopUpScreen _pausePopup;
        private LevelCompletePopUpScreen _levelCompletePopup;
        private StartScreen _startScreen;
        private ThanksScreen _thanksScreen;
        private CreditsScreen _creditsScreen;
        private LevelSelectScreen _levelSelectScreen;
        private GameplayScreen _gameplayScreen;
        private ActiveScreenHandler _activeScreenHandler;
        private PrimitiveLine _brush;
        private bool _fullscreen;
        /// <summary>
        /// Highest level the player may start; kept between 1 and _maxLevels by the constructor and
        /// GameplayScreen_OnLevelComplete.
        /// </summary>
        private int _unlockedLevels = 1;
        /// <summary>
        /// Upper bound on _unlockedLevels; finishing this level unlocks nothing further, which
        /// sends Continue to the thanks screen.
        /// </summary>
        private int _maxLevels = 60;
        private readonly GameSaver _gameSaver;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
			graphics.SupportedOrientations = DisplayOrientation.Portrait | DisplayOrientation.PortraitDown;			
            IsMouseVisible = false;
            Content.RootDirectory = "Content";

            _ih = new InputHandler();
            _ih2 = new InputHandler();
            // Only _ih2 drives the debug texture scale cycle; _ih gets no handlers here.
            _ih2.OnToggle1 += ToggleScale;

            _gameSaver = new GameSaver();
            // Math.Max keeps level 1 open even when the loaded value is zero or negative.
            _unlockedLevels = Math.Max(1, _gameSaver.LoadGame());

        }

        /// <summary>
        /// Flips the fullscreen flag, mirrors it into Options, picks a resolution and then a
        /// texture and font scale tier from the resulting height. The tier rules match those in
        /// LoadContent, so a change to one must be made in both. With the 570 virtual height, a
        /// height of 570 or less gives 1 and 1, 800 gives 3 and 2, and 1080 gives 5 and 3.
        /// RecreateScaleMatrix runs last so the matrix reflects the new size.
        /// </summary>
        private void ToggleFullScreen()
        {
            _fullscreen = !_fullscreen;
            WebApplication.Options.FullScreen = _fullscreen;
            if (_fullscreen)
            {
                Resolution.SetResolutionFullScreen();
            }
            else
            {
                Resolution.SetResolutionBasedOnHeight(Resolution.VirtualHeight, false);
            }
            if (Resolution.Height <= Resolution.VirtualHeight)
            {
                WebApplication.Options.TextureScale2 = 1;
                WebApplication.Options.FontScale2 = 1;
            }
            else if (Resolution.Height >= 1000)
            {
                WebApplication.Options.TextureScale2 = 5;
                WebApplication.Options.FontScale2 = 3;
            }
            else
            {
                WebApplication.Options.TextureScale2 = 3;
                WebApplication.Options.FontScale2 = 2;
            }
            Resolution.RecreateScaleMatrix();
        }

        protected override void LoadContent()
        {
            // The virtual size has to be set before Init and before the resolution choice, because
            // both the windowed height and the scale tier below read VirtualHeight.
            Resolution.SetVirtualResolution(480, 570);
            Resolution.Init(ref graphics);
         
            if (_fullscreen)
            {
                Resolution.SetResolutionFullScreen();
            }
            else
            {
                Resolution.SetResolutionBasedOnHeight(Resolution.VirtualHeight, false);
            }
            if (Resolution.Height <= Resolution.VirtualHeight)
            {
                WebApplication.Options.TextureScale2 = 1;
                WebApplication.Options.FontScale2 = 1;
            }
            else if (Resolution.Height >= 1000)
            {
                WebApplication.Options.TextureScale2 = 5;
                WebApplication.Options.FontScale2 = 3;
            }
            else
            {
                WebApplication.Options.TextureScale2 = 3;
                WebApplication.Options.FontScale2 = 2;
            }
            Resolution.RecreateScaleMatrix();
            
            spriteBatch = new SpriteBatch(GraphicsDevice);
            var contentManager = new ContentManager2(Content);

            font = Content.Load<SpriteFont>("File");
            _cursor = contentManager.Load<Texture2D>("Assets/ui/cursor");
            _backgroundColor = Content.Load<Texture2D>("Assets/pixel8-grey");
            _brush = new PrimitiveLine(Content, Color.White);
            
            // Created before the pause popup because the popup constructor takes this screen's
            // TriggerGameSolve as a callback.
            _gameplayScreen = new GameplayScreen(this, spriteBatch, Content, _unlockedLevels);
            _pausePopup = new PopUpScreen(this, spriteBatch, _gameplayScreen.TriggerGameSolve);
            _pausePopup.LoadContent(Content);
            // Registration order matters: Draw walks Components backwards, so the pause popup,
            // added first, is drawn last and appears above every screen added after it.
            Components.Add(_pausePopup);
            // Every screen starts hidden; the handler built at the end of this method is given the
            // start screen.
            _pausePopup.Hide();
            _pausePopup.OnContinueClick += PausePopup_ContinueClick;
            _pausePopup.OnExitClick += PausePopup_ExitClick;
            _pausePopup.OnFullScreenToggleClick += ToggleFullScreen;
            _pausePopup.OnSoundToggleClick += ToggleSound;
            _levelCompletePopup = new LevelCompletePopUpScreen(this, spriteBatch);
            _levelCompletePopup.LoadContent(Content);
            Components.Add(_levelCompletePopup);
            _levelCompletePopup.Hide();
            _levelCompletePopup.OnExitClick += PausePopup_ExitClick;
            _levelCompletePopup.OnContinueClick += LevelCompletePopup_ContinueClick;
            _levelCompletePopup.OnReplayClick += LevelCompletePopup_ReplayClick;
            _startScreen = new StartScreen(this, spriteBatch, Content);
            Components.Add(_startScreen);
            _startScreen.LoadContent(Content);
            _startScreen.Hide();
            _startScreen.OnPlayClick += StartScreen_PlayClick;
            _thanksScreen = new ThanksScreen(this, spriteBatch, Content);
            Components.Add(_thanksScreen);
            _thanksScreen.LoadContent(Content);
            _thanksScreen.Hide();
            _thanksScreen.OnMenuClick += ThanksScreen_MenuClick;
            _creditsScreen = new CreditsScreen(this, spriteBatch, Content);
            Components.Add(_creditsScreen);
            _creditsScreen.LoadContent(Content);
            _creditsScreen.Hide();
            _creditsScreen.OnPlayClick += CreditsScreen_PlayClick;
            _levelSelectScreen = new LevelSelectScreen(this, spriteBatch);
            Components.Add(_levelSelectScreen);
            _levelSelectScreen.LoadContent(Content);
            _levelSelectScreen.Hide();
            // Both the level select and gameplay screens skip the tutorial once any level beyond
            // the first has been unlocked.
            _levelSelectScreen.SetUnlockedLevels(_unlockedLevels);
            if (_unlockedLevels > 1)
            {
                _levelSelectScreen.DisableTute();
            }
            _levelSelectScreen.OnHomeClick += LevelSelectScreen_HomeClick;
            _levelSelectScreen.OnContinueClick += LevelSelectScreen_ContinueClick;
            _levelSelectScreen.OnInformationClick += LevelSelectScreen_InformationClick;
            _levelSelectScreen.OnLevelButtonClick += LevelSelectScreen_LevelButtonClick;
            _gameplayScreen.LoadContent(Content);
            Components.Add(_gameplayScreen);
            _gameplayScreen.Hide();
            if (_unlockedLevels > 1)
            {
                _gameplayScreen.DisableTute();
            }
            _gameplayScreen.OnMenuClick += GameplayScreen_MenuClick;
            _gameplayScreen.OnLevelComplete += GameplayScreen_OnLevelComplete;
            // Built last, after every screen exists and has loaded its content, since all
            // transitions go through it.
            _activeScreenHandler = new ActiveScreenHandler(Content, _startScreen);
        }

        private void LevelSelectScreen_InformationClick()
        {
            _activeScreenHandler.TransitionTo(_creditsScreen);
        }

        private void CreditsScreen_PlayClick()
        {
           _activeScreenHandler.TransitionTo(_levelSelectScreen);
        }

        private void ThanksScreen_MenuClick()
        {
            _activeScreenHandler.TransitionTo(_startScreen);
        }

        /// <summary>
        /// Raises the unlock count to one past the completed level, caps it at _maxLevels and saves
        /// it. Finishing level 5 with 3 unlocked gives max(6, 3) = 6; replaying level 2 with 6
        /// unlocked leaves 6; finishing level 60 gives 61, clamped back to 60. The completed number
        /// is stored on the popup so Replay and Continue can read it later.
        /// </summary>
        private void GameplayScreen_OnLevelComplete(int completeLevelNumber)
        {
            _unlockedLevels = Math.Max(completeLevelNumber + 1, _unlockedLevels);
            _unlockedLevels = Math.Min(_unlockedLevels, _maxLevels);
            _gameSaver.SaveGame(_unlockedLevels);
            _levelSelectScreen.SetUnlockedLevels(_unlockedLevels);
            _levelCompletePopup.CompleteLevel = completeLevelNumber;
            _activeScreenHandler.TransitionToPopup(_levelCompletePopup);
        }

        /// <summary>
        /// Reloads the same level number that GameplayScreen_OnLevelComplete stored on the popup.
        /// </summary>
        private void LevelCompletePopup_ReplayClick()
        {
            _gameplayScreen.Hide();
            ResetGameScreen(_levelCompletePopup.CompleteLevel);
            _activeScreenHandler.TransitionTo(_gameplayScreen);
        }

        /// <summary>
        /// A next level above the unlock count means no further level exists; because the count is
        /// capped at 60, finishing level 60 gives 61 &gt; 60 and shows the thanks screen. Finishing
        /// level 4 with 5 unlocked resets the gameplay screen to level 5.
        /// </summary>
        private void LevelCompletePopup_ContinueClick(int completeLevelNumber)
        {
            _gameplayScreen.Hide();
            if (completeLevelNumber + 1 > _unlockedLevels)
            {
                _activeScreenHandler.TransitionTo(_thanksScreen);
                return;
            }
            ResetGameScreen(completeLevelNumber + 1);
            _activeScreenHandler.TransitionTo(_gameplayScreen);
        }

        private void ResetGameScreen(int levelNumber)
        {
            _gameplayScreen.ResetLevel(levelNumber);
        }

        private void LevelSelectScreen_LevelButtonClick(int levelNumber)
        {
            ResetGameScreen(levelNumber);
            _activeScreenHandler.TransitionTo(_gameplayScreen);
        }

        /// <summary>
        /// Starts the highest unlocked level rather than the last one played.
        /// </summary>
        private void LevelSelectScreen_ContinueClick()
        {            
            ResetGameScreen(_unlockedLevels);
            _activeScreenHandler.TransitionTo(_gameplayScreen);
        }

        private void LevelSelectScreen_HomeClick()
        {
            _activeScreenHandler.TransitionTo(_startScreen);
        }

        /// <summary>
        /// Only runs in debug mode. Moves TextureScale2 to the next entry of TextureScales,
        /// wrapping to the start, and takes FontScale2 from the same index of FontScales, so that
        /// list must be at least as long. If the list held 1, 3 and 5 and the current scale were 3,
        /// the loop stops at index 1, which becomes 2, selecting 5. If the current value is missing
        /// from the list, the loop ends at Count, the increment passes Count, and the index wraps
        /// to 0.
        /// </summary>
        private void ToggleScale()
        {
            if (!WebApplication.Options.DebugMode)
            {
                return;
            }

            int index = 0;
            foreach (var scalar in WebApplication.Options.TextureScales)
            {
                if (WebApplication.Options.TextureScale2 == scalar)
                {
                    break;
                }
                index++;
            }
            index++;
            if (index >= WebApplication.Options.TextureScales.Count)
            {
                index = 0;
            }
            WebApplication.Options.TextureScale2 = WebApplication.Options.TextureScales[index];
            WebApplication.Options.FontScale2 = WebApplication.Options.FontScales[index];
        }

        private void ToggleSound()
        {
            WebApplication.Options.Sound = !WebApplication.Options.Sound;
        }

        /// <summary>
        /// Also handles Exit on the level complete popup; both leave the popup for the level select
        /// screen.
        /// </summary>
        private void PausePopup_ExitClick()
        {
            _activeScreenHandler.TransitionFromPopup(_levelSelectScreen);
        }

        private void GameplayScreen_MenuClick()
        {
            _activeScreenHandler.TransitionToPopup(_pausePopup);
        }

        private void StartScreen_PlayClick()
        {
            _activeScreenHandler.TransitionTo(_levelSelectScreen);
        }

        private void PausePopup_ContinueClick()
        {
            // Leaves the popup without naming a target screen, unlike the exit handler.
            _activeScreenHandler.TransitionFromPopup();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Touch state is refreshed first so the input and transition updates later in the
            // frame see the current touches.
            TouchPanel2.Update();
            _fps.Update(gameTime);
            _ih2.Update();
            _activeScreenHandler.UpdateTransition(gameTime);
            _ih.UpdateBefore();
            _ih.UpdateAfter();
            // The gamepad Back button or the Escape key ends the game from any screen.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            // base.Update updates the registered components, after the transition and input state
            // above has advanced.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            // BeginDraw is only called in fullscreen mode.
            if (_fullscreen) Resolution.BeginDraw();
            // Every later draw call, including the components' Draw calls, happens between this
            // Begin and the End below, under the scaling matrix.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.TransformationMatrix);
            // Stretches a one-pixel source rectangle by the screen width and height to fill the
            // background.
            spriteBatch.Draw(_backgroundColor, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), Color.White, 0f, Vector2.Zero, new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight), SpriteEffects.None, 0f);

            // base.Draw is not called, so components are drawn only by this loop, last registered
            // first, skipping hidden ones.
            for (int index = Components.Count - 1; index >= 0; index--)
            {
                if (Components[index] is DrawableGameComponent && ((DrawableGameComponent)Components[index]).Visible)
                {
                    ((DrawableGameComponent)Components[index]).Draw(gameTime);
                }
            }

            _activeScreenHandler.Draw(spriteBatch);

            var myMouseState = Mouse.GetState();
            // Mouse coordinates are in window pixels; dividing by Resolution.Scale converts them
            // into the virtual space the transform matrix scales back up.
            var MousePosition = new Vector2(myMouseState.Position.X, myMouseState.Position.Y) / Resolution.Scale;
            spriteBatch.Draw(_cursor, MousePosition, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            if (WebApplication.Options.DebugMode)
            {
                DrawDebug();
            }

            spriteBatch.End();
        }

        private void DrawDebug()
        {
            _fps.Draw(spriteBatch);

            var fpspos = new Vector2(0, Resolution.ScreenHeight - 25);
            // FPS text is red below 40, yellow from 40 up to 49 and white otherwise; 45 fps shows
            // yellow.
            DrawShadowedString(font, "FPS: " + _fps.Fps.ToString("0.00"), new Vector2(Resolution.ScreenWidth - 85, fpspos.Y), _fps.Fps < 49 ? (_fps.Fps < 40 ? Color.Red : Color.Yellow) : Color.White);

            var touches = TouchPanel.GetState();

            // Each touch is labelled at its scaled position with its virtual coordinates, and with
            // its raw coordinates 15 pixels below, both at half size.
            foreach (var touch in touches)
            {
                spriteBatch.DrawString(font, $"{(int)(touch.Position.X / Resolution.Scale)},{(int)(touch.Position.Y / Resolution.Scale)}", new Vector2(touch.Position.X / Resolution.Scale, touch.Position.Y / Resolution.Scale), Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

                spriteBatch.DrawString(font, $"{touch.Position.X},{touch.Position.Y}", new Vector2(touch.Position.X / Resolution.Scale, touch.Position.Y / Resolution.Scale) + new Vector2(0, 15), Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            }

            //Bounds of the game and its drawing area
            _brush.DrawRectangle(spriteBatch, new Rectangle(0, 0, Resolution.ScreenWidth, Resolution.ScreenHeight), Color.Cyan, 6, 0);
            // The cyan outline marks the screen size and the blue one the virtual size, so any gap
            // between them is visible.
            _brush.DrawRectangle(spriteBatch, new Rectangle(0, 0, Resolution.VirtualWidth, Resolution.VirtualHeight), Color.Blue, 4, 0);


            // Each text row is 15 pixels below the previous one starting at y = 50, giving rows at
            // 50, 65, 80 and 95.
            int line = 0;
            int lineheight = 15;
            spriteBatch.DrawString(font, $"VirtualResolution: {Resolution.VirtualWidth}x{Resolution.VirtualHeight}", new Vector2(10, 50 + lineheight * line++), Color.White);
            spriteBatch.DrawString(font, $"Resolution: {Resolution.Width}x{Resolution.Height}", new Vector2(10, 50 + lineheight * line++), Color.White);
            spriteBatch.DrawString(font, $"Scale: {Resolution.Scale}", new Vector2(10, 50 + lineheight * line++), Color.White);
            spriteBatch.DrawString(font, $"TextureScale: {WebApplication.Options.TextureScale2}", new Vector2(10, 50 + lineheight * line++), Color.White);
            // Outlining the full virtual area, its top half and its left half draws the centre
            // lines that split it into quarters.
            _brush.DrawRectangle(spriteBatch, new Rectangle(new Point(0, 0), new Point(Resolution.VirtualWidth, Resolution.VirtualHeight)), Color.White, 1);
            _brush.DrawRectangle(spriteBatch, new Rectangle(new Point(0, 0), new Point(Resolution.VirtualWidth, Resolution.VirtualHeight / 2)), Color.White, 1);
            _brush.DrawRectangle(spriteBatch, new Rectangle(new Point(0, 0), new Point(Resolution.VirtualWidth / 2, Resolution.VirtualHeight)), Color.White, 1);
        }

        /// <summary>
        /// Draws the text in black one pixel down and right first, then in the given colour on top,
        /// so the black copy shows as a shadow.
        /// </summary>
        private void DrawShadowedString(SpriteFont font, string value, Vector2 position, Color color)
        {
            spriteBatch.DrawString(font, value, position + new Vector2(1, 1), Color.Black, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, value, position, color, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
        }
    }
}
