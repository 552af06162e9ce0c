using System;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Sokoban.Tests
{
    /// <summary>
    /// One game for the whole run: a second Game in one process fails in OpenAL. Saves go to a
    /// folder of the run's own, so a player's real save is left alone.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Game1 Game { get; }

        public static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        public GameFixture()
        {
            var saves = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sokoban-tests-" + Guid.NewGuid()));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", saves.FullName);
            Game = new Game1();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
