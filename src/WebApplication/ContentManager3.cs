/*
 * Builds a multi-resolution font wrapper. For each scale in Options.FontScales it takes the font
 * from Options.spriteFontCache when the key is present, and otherwise loads it through the wrapped
 * ContentManager. It then passes the scale-to-font map to SpriteFont2.
 */
using Microsoft.Xna.Framework.Content;
using Sokoban;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication
{
    public class ContentManager3
    {
        readonly ContentManager content;

        public ContentManager3(ContentManager content)
        {
            this.content = content;
        }

        /// <summary>
        /// T is ignored, and newly loaded fonts are not stored in the cache. A duplicate entry in
        /// FontScales would make Dictionary.Add throw.
        /// </summary>
        public SpriteFont2 Load<T>(string assetName)
        {
            var fonts = new Dictionary<int, SpriteFont>();

            foreach (int scale in Options.FontScales)
            {
                if(scale == 1)
                {
                    if (Options.spriteFontCache.ContainsKey(assetName))
                        fonts.Add(1, Options.spriteFontCache[assetName]);
                    else
                        fonts.Add(1, content.Load<SpriteFont>(assetName));
                }
                else
                {
                    // Unlike textures, font variants put an underscore before the scale, so scale
                    // 2 of "font" becomes "font_2x".
                    if (Options.spriteFontCache.ContainsKey(assetName + "_" + scale.ToString() + "x"))
                        fonts.Add(scale, Options.spriteFontCache[assetName + "_" + scale.ToString() + "x"]);
                    else
                        fonts.Add(scale, content.Load<SpriteFont>(assetName + "_" + scale.ToString() + "x"));
                }
            }

            return new SpriteFont2(fonts);
        }
    }
}
