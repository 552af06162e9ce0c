/*
 * Holds global settings shared across the game: a platform flag, debug, sound and fullscreen
 * switches, and the texture and font caches read by the content loaders.
 */
namespace Sokoban.WebApplication
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public static class Options
    {
        /// <summary>
        /// Always false in this build, so any code that checks it takes the desktop path.
        /// </summary>
        public static bool iOSOrAndroid
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// These are keyed by asset name plus the scale suffix. The loaders read from them but
        /// never add to them.
        /// </summary>
        public static Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();
        public static Dictionary<string, SpriteFont> spriteFontCache = new Dictionary<string, SpriteFont>();

        public static bool DebugMode { get; set; } = false;

        public static string Version = "1.0.2";

        public static bool Sound = true;

        public static bool FullScreen = false;

        /// <summary>
        /// TextureScale2 multiplies the source cell size in PanelDrawer, and 5 matches the largest
        /// entry in TextureScales. FontScale2 likewise matches the largest entry in FontScales.
        /// </summary>
        public static int TextureScale2 { get; set; } = 5;
        public static List<int> TextureScales = new List<int>() { 1, 3, 5 };
        public static int FontScale2 { get; set; } = 3;
        public static List<int> FontScales = new List<int>() { 1, 2, 3 };
    }
}
