/*
 * Checks ActiveScreenHandler with three screens built against the shared game. A fade transition
 * keeps the old screen active until the fade ends, and after that only the new screen is visible
 * and enabled. A popup leaves the screen under it drawn but disabled, and closing the popup gives
 * that screen back its input.
 */
using Microsoft.Xna.Framework.Graphics;
using Sokoban.WebApplication.ScreenManagement;
using Xunit;

namespace Sokoban.Tests
{
    [Collection("Game")]
    public class ActiveScreenHandlerTests
    {
        private readonly GameFixture _fixture;

        public ActiveScreenHandlerTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SwapsScreensAfterTheFadeAndKeepsTheScreenUnderAPopupShownButDisabled()
        {
            var game = _fixture.Game;
            var spriteBatch = new SpriteBatch(game.GraphicsDevice);
            var thanks = new ThanksScreen(game, spriteBatch, game.Content);
            var credits = new CreditsScreen(game, spriteBatch, game.Content);
            var popup = new PopUpScreen(game, spriteBatch, () => { });
            var handler = new ActiveScreenHandler(game.Content, thanks);
            // Credits and popup start hidden, so the Visible checks below show only what the
            // handler itself changes.
            credits.Hide();
            popup.Hide();

            handler.TransitionTo(credits);
            // One frame into the fade the swap has not happened yet, so thanks still reads as the
            // active screen.
            handler.UpdateTransition(GameFixture.Frame);
            Assert.Same(thanks, handler.ActiveScreen);
            // Twenty more frames of 1/60 s are enough for the fade to end here; the test does not
            // fix the exact frame on which it ends.
            for (var frame = 0; frame < 20; frame++)
            {
                handler.UpdateTransition(GameFixture.Frame);
            }
            Assert.Same(credits, handler.ActiveScreen);
            Assert.False(handler.isTransitioning);
            Assert.False(thanks.Visible);
            Assert.True(credits.Visible && credits.Enabled);

            handler.TransitionToPopup(popup);
            Assert.True(credits.Visible);
            Assert.False(credits.Enabled);
            Assert.True(popup.Visible && popup.Enabled);

            handler.TransitionFromPopup();
            Assert.Same(credits, handler.ActiveScreen);
            Assert.False(popup.Visible);
            Assert.True(credits.Visible && credits.Enabled);
        }
    }
}
