/*
 * Checks the level strings and the Level class against the shared game's content. Every one of the
 * 60 strings must have a valid layout, every stored solution must complete its level, and undoing
 * a played level must restore its starting board. Levels are stepped through Update one frame at a
 * time until their completion event fires or a frame limit runs out.
 */
using System.Linq;
using System.Text;
using Sokoban.WebApplication.Level;
using Xunit;

namespace Sokoban.Tests
{
    [Collection("Game")]
    public class LevelTests
    {
        private readonly GameFixture _fixture;

        public LevelTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        private Level Load(int levelNumber, out bool[] completed)
        {
            var level = new Level(levelNumber);
            // The flag sits in a one-element array so the event handler can set it and the caller
            // can read it through the out parameter. It is set only when the event reports this
            // level's own number.
            var flag = new bool[1];
            level.OnLevelComplete += number => flag[0] = number == levelNumber;
            level.LoadContent(_fixture.Game.Content);
            completed = flag;
            return level;
        }

        private static void Run(Level level, bool[] completed)
        {
            // Gives up after 5000 frames (about 83 s of game time) if the level never completes;
            // callers assert the flag afterwards.
            for (var frame = 0; frame < 5000 && !completed[0]; frame++)
            {
                level.Update(GameFixture.Frame);
            }
        }

        /// <summary>
        /// Walls, crates and the player's cell; a cell a crate has left reads Empty, which walks
        /// like Ground, so the two are not told apart.
        /// </summary>
        private static string Board(Level level)
        {
            // The player's location leads the string, so a board on which only the player moved
            // still compares as different.
            var board = new StringBuilder(level.Player.Location.ToString());
            foreach (var tile in level.CollisionTiles)
            {
                board.Append(tile.TileType == TileType.Wall ? '#' : tile.TileType == TileType.Crate ? '$' : '.');
            }
            return board.ToString();
        }

        [Fact]
        public void EveryLevelFitsTheScreenIsClosedByWallsAndHasAGoalForEachCrate()
        {
            var levels = Enumerable.Range(1, 60).Select(LevelCandidates.GetLevel).ToList();
            // Distinct on the strings checks that no two levels share a layout.
            Assert.Equal(60, levels.Distinct().Count());
            foreach (var level in levels)
            {
                // Rows are separated by commas. Each level must be 3 to 10 cells on each side and
                // contain one '@', and '3' and '4' must occur equally often, at least once each.
                var rows = level.Split(',');
                Assert.InRange(rows.Length, 3, 10);
                Assert.All(rows, row => Assert.Equal(rows[0].Length, row.Length));
                Assert.InRange(rows[0].Length, 3, 10);
                Assert.Equal(1, level.Count(c => c == '@'));
                Assert.True(level.Count(c => c == '3') > 0);
                Assert.Equal(level.Count(c => c == '3'), level.Count(c => c == '4'));
                for (var y = 0; y < rows.Length; y++)
                {
                    for (var x = 0; x < rows[y].Length; x++)
                    {
                        // Every cell other than '1' or '0' must lie off the edge and have no '0'
                        // next to it, so '1' cells stand between every other cell and both the '0'
                        // cells and the border.
                        if (rows[y][x] == '1' || rows[y][x] == '0') continue;
                        Assert.True(y > 0 && y < rows.Length - 1 && x > 0 && x < rows[y].Length - 1, level);
                        // This line runs only after the check above passes, so the neighbour
                        // indices stay inside the grid.
                        Assert.DoesNotContain('0', new[] { rows[y - 1][x], rows[y + 1][x], rows[y][x - 1], rows[y][x + 1] });
                    }
                }
            }
        }

        [Fact]
        public void EveryLevelIsCompletedByItsStoredSolution()
        {
            for (var number = 1; number <= 60; number++)
            {
                var level = Load(number, out var completed);
                // SolveGame starts the stored solution, and Run steps the level until its
                // completion event fires.
                level.Player.SolveGame();
                Run(level, completed);
                Assert.True(completed[0], $"level {number} is not completed by its solution");
            }
        }

        [Fact]
        public void RewindingAPlayedLevelRestoresItsStart()
        {
            var level = Load(30, out var completed);
            var start = Board(level);
            level.Player.SolveGame();
            Run(level, completed);
            // Checking that the board changed ensures the undo below has something to reverse.
            Assert.NotEqual(start, Board(level));

            level.Player.UndoGame();
            // A fresh flag array is passed because the first one is already set and would stop Run
            // at once.
            Run(level, new bool[1]);
            Assert.Equal(start, Board(level));
        }
    }
}
