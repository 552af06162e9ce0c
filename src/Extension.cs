using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Sokoban.WebApplication;

namespace Sokoban
{
  /// <summary>
  /// Draws the texture or font that a Texture2D2 or SpriteFont2 holds for the current scale.
  /// Origins and source rectangles are in that texture's own pixels; the scale is in virtual
  /// units, so it is divided by the texture or font scale, as Texture2D2.Width and
  /// SpriteFont2.MeasureString divide.
  /// </summary>
  public static class Extension
  {
    public static void Draw(this SpriteBatch spriteBatch, Texture2D2 texture, Vector2 position, Rectangle? sourceRectangle, Color color,
      float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
    {
      Draw(spriteBatch, texture, position, sourceRectangle, color, rotation, origin, new Vector2(scale), effects, layerDepth);
    }

    public static void Draw(this SpriteBatch spriteBatch, Texture2D2 texture, Vector2 position, Rectangle? sourceRectangle, Color color,
      float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
    {
      spriteBatch.Draw(texture.Texture, position, sourceRectangle, color, rotation, origin, scale / Options.TextureScale2, effects, layerDepth);
    }

    public static void DrawString(this SpriteBatch spriteBatch, SpriteFont2 spriteFont, string text, Vector2 position, Color color,
      float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
    {
      spriteBatch.DrawString(spriteFont.SpriteFont, text, position, color, rotation, origin, scale / Options.FontScale2, effects, layerDepth);
    }
  }
}
