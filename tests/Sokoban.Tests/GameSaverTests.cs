/*
 * Round-trips a level number through GameSaver and reads the raw save file to check what was
 * written. Deleting the file, or filling it with text that is not a number, both load as -1.
 */
using System;
using System.IO;
using Sokoban.WebApplication;
using Xunit;

namespace Sokoban.Tests
{
    [Collection("Game")]
    public class GameSaverTests
    {
        /// <summary>
        /// The path is rebuilt here to match where GameSaver writes, so the test can read the raw
        /// file and overwrite it.
        /// </summary>
        private static string SavePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pinewood Studio", "Sokoban", "savefile.txt");

        [Fact]
        public void SavedLevelLoadsBack()
        {
            var saver = new GameSaver();
            saver.SaveGame(7);

            Assert.Equal(7, saver.LoadGame());
            Assert.Equal("7", File.ReadAllText(SavePath).Trim());
        }

        [Fact]
        public void MissingOrUnreadableSaveReadsAsMinusOne()
        {
            var saver = new GameSaver();
            saver.SaveGame(3);
            saver.DeleteGame();
            Assert.Equal(-1, saver.LoadGame());

            // Text that does not parse as a number loads as -1, the same value as a missing file.
            File.WriteAllText(SavePath, "level three\n");
            Assert.Equal(-1, saver.LoadGame());
        }
    }
}
