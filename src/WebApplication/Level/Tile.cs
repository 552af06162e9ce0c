using Microsoft.Xna.Framework.Input.Touch;

namespace Sokoban.WebApplication.Level
{
    public enum TileType
    {
        Empty = 0,
        Ground = 2,
        Wall = 1,
        Crate = 3,
        CrateGoal = 4
    }

    public struct Tile
    {
        public Texture2D2 Texture;
        public TileType TileType;

        public static int VWidth
        {
            get { return 45; }
        }

        // Remember x and y are reversed as the level is represented by a 2d array and because
        // Vs is column-row order /facepalm
        public Tile(Texture2D2 texture, TileType tileType)
        {
            Texture = texture;
            TileType = tileType;
        }
        public static int VHeight = VWidth;
    }
}
