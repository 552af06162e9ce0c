/*
 * Drives the shared game tick by tick. After start-up there are seven GameScreen components, and
 * of those checked only the start screen is visible. Solving level 1 opens the level-complete
 * popup and saves level 2.
 */
using System.Linq;
using Sokoban.WebApplication;
using Sokoban.WebApplication.ScreenManagement;
using Xunit;

namespace Sokoban.Tests
{
    [Collection("Game")]
    public class GameTests
    {
        private readonly GameFixture _fixture;

        public GameTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void StartsOnTheStartScreenWithEveryScreenLoaded()
        {
            var game = _fixture.Game;
            // Ten ticks let the game run its first frames before the components are inspected.
            for (var frame = 0; frame < 10; frame++)
            {
                game.Tick();
            }

            var screens = game.Components.OfType<GameScreen>().ToList();
            Assert.Equal(7, screens.Count);
            Assert.True(screens.OfType<StartScreen>().Single().Visible);
            Assert.False(screens.OfType<LevelSelectScreen>().Single().Visible);
            Assert.False(screens.OfType<CreditsScreen>().Single().Visible);
            Assert.False(screens.OfType<ThanksScreen>().Single().Visible);
        }

        [Fact]
        public void CompletingALevelSavesTheNextOneAndOpensTheLevelCompletePopup()
        {
            var game = _fixture.Game;
            var gameplay = game.Components.OfType<GameplayScreen>().Single();
            var popup = game.Components.OfType<LevelCompletePopUpScreen>().Single();
            gameplay.ResetLevel(1);
            gameplay.DisableTute();
            gameplay.Show();
            gameplay.TriggerGameSolve();
            // The loop stops as soon as the popup shows. 3000 frames, about 50 s at 1/60 s, is
            // only an upper bound on the solve and any fade, and the assert below reports the case
            // where it runs out.
            for (var frame = 0; frame < 3000 && !popup.Visible; frame++)
            {
                game.Tick();
            }

            Assert.True(popup.Visible);
            Assert.Equal(1, popup.CompleteLevel);
            // The save holds the next level, 2, not the level just completed.
            Assert.Equal(2, new GameSaver().LoadGame());
        }
    }
}
