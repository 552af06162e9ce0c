/*
 * Move codes kept in the undo history; values 1–4 match solution digits.
 */
namespace Sokoban.WebApplication.Level
{
    public enum PlayerMove
    {
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
        LeftWithBlock = 5,
        RightWithBlock = 6,
        UpWithBlock = 7,
        DownWithBlock = 8
    }
}
