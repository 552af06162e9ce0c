/*
 * Holds one font per scale factor and uses the one for Options.FontScale2. MeasureString divides
 * by that factor, so a width of 40 at scale 2 reports 20.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication
{

  public class SpriteFont2
  {
    private readonly Dictionary<int, SpriteFont> spriteFonts;

    public SpriteFont SpriteFont => spriteFonts[Options.FontScale2];

    public Vector2 MeasureString(string text)
    {
      return spriteFonts[Options.FontScale2].MeasureString(text) / Options.FontScale2;
    }

    public SpriteFont2(Dictionary<int, SpriteFont> spriteFonts)
    {
      this.spriteFonts = spriteFonts;
    }
  }
}
