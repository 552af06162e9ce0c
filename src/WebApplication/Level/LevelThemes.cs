namespace Sokoban.WebApplication.Level
{
    /// <summary>
    /// Names the textures a level is drawn with. Each page of 20 levels on the level select
    /// screen has its own theme: levels 1 to 20 the first, 21 to 40 the second, 41 to 60 the
    /// third.
    /// </summary>
    public static class LevelThemes
    {
        private static readonly string[] Grounds =
        {
            "Assets/sokoban/Ground/ground_01", "Assets/sokoban/Ground/ground_02", "Assets/sokoban/Ground/ground_03"
        };
        private static readonly string[] Walls =
        {
            "Assets/sokoban/Blocks/block_01", "Assets/sokoban/Blocks/block_02", "Assets/sokoban/Blocks/block_03"
        };
        private static readonly string[] Crates =
        {
            "Assets/sokoban/Crates/crate_02", "Assets/sokoban/Crates/crate_04", "Assets/sokoban/Crates/crate_05"
        };
        private static readonly string[] Goals =
        {
            "Assets/sokoban/Ground/goal_01", "Assets/sokoban/Ground/goal_02", "Assets/sokoban/Ground/goal_03"
        };

        private static int Theme(int levelNumber)
        {
            return (levelNumber - 1) / 20;
        }

        public static string GetGround(int levelNumber)
        {
            return Grounds[Theme(levelNumber)];
        }

        public static string GetWall(int levelNumber)
        {
            return Walls[Theme(levelNumber)];
        }

        /// <summary>
        /// An active crate is one resting on a goal.
        /// </summary>
        public static string GetCrate(int levelNumber, bool active)
        {
            return active ? Crates[Theme(levelNumber)] + "_active" : Crates[Theme(levelNumber)];
        }

        public static string GetGoal(int levelNumber)
        {
            return Goals[Theme(levelNumber)];
        }
    }
}
