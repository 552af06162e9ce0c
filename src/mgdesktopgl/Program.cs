/*
 * Runs Sokoban.GameOld when the first argument is exactly "GameOld", otherwise Sokoban.Game1,
 * disposing it after Run returns.
 */
using System;

namespace mgdesktopgl
{
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            using (var game = args.Length > 0 && args[0] == "GameOld" ? new Sokoban.GameOld() : (Microsoft.Xna.Framework.Game)new Sokoban.Game1())
            {
                game.Run();
            }
        }
    }
}
