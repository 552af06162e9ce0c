/*
 * Switches between game screens behind a grey overlay that fades in, swaps the screen while fully
 * covered, then fades out; it can also lay one popup over a disabled screen. TransitionTo arms the
 * fade. UpdateTransition must run every frame to advance the timer and make the swap. Draw paints
 * the overlay from the same timer and phase flags, so it covers whatever the batch drew before it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication.ScreenManagement
{
    class ActiveScreenHandler
    {
        public GameScreen ActiveScreen { get; set; }
        public GameScreen PrevActiveScreen { get; set; }
        Texture2D _transitionOverlay;

        public bool isTransitioning = false;
        /// <summary>
        /// Frame-scaled countdown. UpdateTransition subtracts elapsed seconds times 60, so the 5 of
        /// TTLMAX lasts about five 60 Hz frames (about 0.083 s) per phase.
        /// </summary>
        float TTL = 0;
        readonly float TTLMAX = 5;

        GameScreen transitionScreen;

        bool secondTransitionPhase = false;

        public ActiveScreenHandler(ContentManager content, GameScreen activeScreen)
        {
            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-grey");
            ActiveScreen = activeScreen;
            ActiveScreen.Show();
        }

        public void UpdateTransition(GameTime gameTime)
        {
            if (!isTransitioning)
            {
                return;
            }

            // The second phase has finished, so the fade ends. TTL is still decremented below zero
            // in this call, but TransitionTo resets it before it is used again.
            if (TTL <= 0 && secondTransitionPhase)
            {
                secondTransitionPhase = false;
                isTransitioning = false;
            }
            else if (TTL <= 0)
            {
                // The first phase ends with the overlay fully opaque, so the screen is swapped
                // while hidden and the countdown restarts for the fade out.
                secondTransitionPhase = true;
                TTL = TTLMAX;
                ToggleScreen(transitionScreen);
            }


            TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
        }

        private void ToggleScreen(GameScreen screen)
        {
            ActiveScreen.Hide();
            ActiveScreen = screen;
            ActiveScreen.Show();
        }

        public void TransitionTo(GameScreen screen)
        {
            // A request made while a transition is running is dropped, not queued.
            if (isTransitioning)
            {
                return;
            }
            TTL = TTLMAX;
            isTransitioning = true;
            transitionScreen = screen;
        }

        public void Draw(SpriteBatch _spriteBatch)
        {
            float opacity = 1.0f;

            // In phase two opacity equals TTL and falls from 5 to 0; in phase one it is TTLMAX
            // minus TTL and rises from 0 to 5. Divided by TTLMAX this gives an alpha of 0 to 1,
            // e.g. TTL 2 in phase one gives 3/5 = 0.6.
            if (isTransitioning && secondTransitionPhase)
            {
                opacity = TTLMAX - (TTLMAX - TTL);
            }
            else
            {
                opacity = TTLMAX - TTL;
            }

            if (isTransitioning)
            {
                // The 1x1 source pixel is stretched across the whole screen by the scale vector.
                _spriteBatch.Draw(_transitionOverlay, new Vector2(0, 0), new Rectangle(0, 0, 1, 1), Color.White * (opacity / TTLMAX), 0f, Vector2.Zero,
                        new Vector2(Resolution.ScreenWidth, Resolution.ScreenHeight), SpriteEffects.None, 0f);
            }
        }

        public void TransitionToPopup(GameScreen popupScreen)
        {
            PrevActiveScreen = ActiveScreen;
            // The underlying screen is disabled but not hidden, and it is kept as PrevActiveScreen
            // to return to.
            ActiveScreen.Enabled = false;
            ActiveScreen = popupScreen;
            ActiveScreen.Show();
        }

        public void TransitionFromPopup(GameScreen gameScreen)
        {
            // Goes back to the stored screen, then fades from it to gameScreen through the normal
            // transition.
            ActiveScreen.Hide();
            ActiveScreen = PrevActiveScreen;
            TransitionTo(gameScreen);
        }

        public void TransitionFromPopup()
        {
            ActiveScreen.Hide();
            ActiveScreen = PrevActiveScreen;
            ActiveScreen.Show();
        }
    }
}
