/*
 * Stores one TouchPanel snapshot per Update, so every GetState call until the next Update sees the
 * same touches. Before the first Update it returns a default collection.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace Sokoban.WebApplication
{
    public static class TouchPanel2
    {
        private static TouchCollection state;


        public static TouchCollection GetState()
        {
            return state;
        }

        public static void Update()
        {
            state = TouchPanel.GetState();
        }
    }
}
