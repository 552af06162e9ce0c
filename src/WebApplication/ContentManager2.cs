/*
 * Builds a multi-resolution texture wrapper. For each scale in Options.TextureScales it takes the
 * texture from Options.textureCache when the key is present, and otherwise loads it through the
 * wrapped ContentManager. It then hands the resulting scale-to-texture map to Texture2D2.
 */
using Microsoft.Xna.Framework.Content;
using Sokoban;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication
{
    public class ContentManager2
    {
        readonly ContentManager content;

        public ContentManager2(ContentManager content)
        {
            this.content = content;
        }

        /// <summary>
        /// T is not used, because textures are always loaded as Texture2D. Newly loaded textures
        /// are not added back into Options.textureCache. A scale listed twice in TextureScales
        /// would make Dictionary.Add throw.
        /// </summary>
        public Texture2D2 Load<T>(string assetName)
        {
            var textures = new Dictionary<int, Texture2D>();
            
            foreach(int scale in Options.TextureScales)
            {
                if(scale == 1)
                {
                    if (Options.textureCache.ContainsKey(assetName))
                        textures.Add(1, Options.textureCache[assetName]);
                    else
                        textures.Add(1, content.Load<Texture2D>(assetName));
                }
                else
                {
                    // Scaled variants are named by appending the scale and "x" with no separator,
                    // so scale 3 of "box" is looked up as "box3x".
                    if (Options.textureCache.ContainsKey(assetName + scale.ToString() + "x"))
                        textures.Add(scale, Options.textureCache[assetName + scale.ToString() + "x"]);
                    else
                        textures.Add(scale, content.Load<Texture2D>(assetName + scale.ToString() + "x"));
                }
            }

            return new Texture2D2(textures);
        }
    }
}
