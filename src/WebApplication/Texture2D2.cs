/*
 * Holds one texture per scale factor and uses the one for Options.TextureScale2. Width and Height
 * divide by that factor, so a 120-pixel texture at scale 2 reports 60.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication
{

  public class Texture2D2
  {
    private readonly Dictionary<int, Texture2D> textures;

    public Texture2D Texture => textures[Options.TextureScale2];

    public int Width => textures[Options.TextureScale2].Width / Options.TextureScale2;

    public int Height => textures[Options.TextureScale2].Height / Options.TextureScale2;

    public Texture2D2(Dictionary<int, Texture2D> textures)
    {
      this.textures = textures;
    }
  }
}
