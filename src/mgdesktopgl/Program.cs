using System;

namespace mgdesktopgl
{
    public static class Program
    {
        /// <summary>
        /// MonoGame desktop windows need a single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (var game = new Sokoban.Game1())
            {
                game.Run();
            }
        }
    }
}
