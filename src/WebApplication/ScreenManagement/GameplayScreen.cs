/*
 * Runs one level of play. It owns the Level, a tutorial overlay, menu, undo and restart buttons,
 * and keyboard input, and it passes the level's completion on through OnLevelComplete. The
 * tutorial text is chosen by Options.iOSOrAndroid. Each Update advances the overlay first and,
 * while the overlay reports LockedShowingTutorial, skips input, buttons and the level. Draw puts
 * the level under the buttons and the overlay on top. LoadContent must run before the first Draw,
 * and ResetLevel reuses the same screen for another level.
 */
using Sokoban.WebApplication.Level;

namespace Sokoban.WebApplication.ScreenManagement
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Sokoban.WebApplication;
    
    public class GameplayScreen : GameScreen
    {
        public delegate void InputEvent();
        public delegate void InputEventWithInt(int levelNumber);

        private readonly Button _menuButton;
        private readonly Button _undoButton;
        private readonly Button _restartButton;

        private readonly Level.Level _level;

        /// <summary>
        /// Set to SolveGame in the constructor; as a public field, outside code can call it or
        /// replace it.
        /// </summary>
        public System.Action TriggerGameSolve;
        
        private TutorialOverlay _tute;

        public event InputEvent OnMenuClick = delegate { };
        public event InputEventWithInt OnLevelComplete = delegate { };
        private readonly InputHandler _ih;
        
        public GameplayScreen(Game game, SpriteBatch spriteBatch, ContentManager content, int selectedLevelNumber) : base(game, spriteBatch)
        {

            if (Options.iOSOrAndroid)
            {
                _tute = new TutorialOverlay("SWIPE TO", "MOVE PLAYER", 80, "cursor", "swipe2", false);
            }
            else
            {
                _tute = new TutorialOverlay("USE ARROW KEYS TO", "MOVE PLAYER", 80, "keyboard", "keyboard", false);
            }

            
            // Calculate shared GUI position values
            int space = 15;
            int buttonWidth = 60;
            // Top row y is half the scaled virtual height minus 270, with buttons centred half a
            // width below it, e.g. a 1000 height at scale 1 gives 230 and button centres at 260.
            float verticalPos = Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale - (285 - space);
            
            _level = new Level.Level(selectedLevelNumber);
            
            _level.OnLevelComplete += number =>
            {
                OnLevelComplete(number);
            };
            
            TriggerGameSolve = SolveGame;

            // Menu button hugs the left edge: its centre x is 15 + 30 = 45.
            _menuButton = new Button(game,
                new Vector2(space + buttonWidth / 2f, verticalPos + buttonWidth / 2f),
                "pause", buttonWidth);
            _menuButton.OnAction += () =>
                                            {
                                                if (!Visible) return;
                                                OnMenuClick();
                                            };

            _undoButton = new Button(game,
                new Vector2(Resolution.VirtualWidth - space - buttonWidth/2f, verticalPos + buttonWidth / 2f),
                "backward", buttonWidth);
            _undoButton.OnAction += () =>
                            {
                                if (!Visible) return;
                                _level.Player.UndoMove();
                            };

            // Restart sits one button width plus one margin left of undo: undo is centred at width
            // - 45 and restart at width - 120, 75 units apart.
            _restartButton = new Button(game,
                new Vector2(Resolution.VirtualWidth - buttonWidth - space*2 - buttonWidth/2f, verticalPos + buttonWidth / 2f),
                "rewind", buttonWidth);
            _restartButton.OnAction += () =>
                                            {
                                                if (!Visible) return;
                                                _level.Player.UndoGame();
                                            };
            
            _ih = new InputHandler();

            // Space undoes a move without the Visible check or the sound that the buttons and
            // Escape use.
            _ih.OnSpacePress += () =>
            {
                _level.Player.UndoMove();
            };

            _ih.OnEscapePress += () =>
            {
                if (!Visible) return;

                _undoButton.PlaySound();
                OnMenuClick();
            };
                                        
                                        // Back behaves like Escape: it plays the undo button's
                                        // sound and opens the menu.
                                        _ih.OnBackPress += () =>
                                                           {
                                                               
                                                               if (!Visible) return;

                                                               _undoButton.PlaySound();
                                                               OnMenuClick();
                                                           };
        }

        public void DisableTute()
        {
            _tute.Disable();
        }

        public void LoadContent(ContentManager content)
        {
            _tute.LoadContent(content);
            
            _menuButton.LoadContent(content);
            _undoButton.LoadContent(content);
            _restartButton.LoadContent(content);
            _level.LoadContent(content);
        }
        
        /// <summary>
        /// Keeps the same Level object and reloads it under the new number from game.Content rather
        /// than from the manager passed to LoadContent.
        /// </summary>
        public void ResetLevel(int level)
        {
            _level.LevelNumber = level;
            _level.LoadContent(game.Content);
        }

        public void SolveGame()
        {
            _level.Player.SolveGame();
        }

        public override void Update(GameTime gameTime)
        {
            _tute.Update(gameTime);

            // Returning here also skips base.Update, so child components freeze while the tutorial
            // holds the screen.
            if (_tute.LockedShowingTutorial)
            {
                return;
            }

            _ih.Update();
                    
            _menuButton.Update(gameTime);
            _undoButton.Update(gameTime);
            _restartButton.Update(gameTime);
            
            _level.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            _level.Draw(spriteBatch);

            _menuButton.Draw(spriteBatch, Color.White);
            _undoButton.Draw(spriteBatch, Color.White);
            _restartButton.Draw(spriteBatch, Color.White);
            
            _tute.Draw(spriteBatch);
            
            base.Draw(gameTime);
        }
    }
}
