/*
 * Builds a one-pixel texture of a single colour from the content manager's graphics device, then
 * draws rectangle outlines by stretching that pixel into four bars. SpriteBatch multiplies the
 * pixel's colour by the colour passed to each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban
{
  /// <summary>
  /// Draws rectangle outlines from one pixel of the given colour.
  /// </summary>
  public class PrimitiveLine
  {
    readonly Texture2D _pixel;

    public PrimitiveLine(ContentManager content, Color color)
    {
      var graphics = (IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
      // The pixel is made on the graphics device found in the content manager's services, so that
      // service must be registered before a PrimitiveLine is built.
      _pixel = new Texture2D(graphics.GraphicsDevice, 1, 1);
      _pixel.SetData(new[] { color });
    }

    /// <summary>
    /// The outline lies inside the rectangle, width units thick on every side.
    /// </summary>
    public void DrawRectangle(SpriteBatch spriteBatch, Rectangle rectangle, Color color, int width, float layerDepth = 0)
    {
      // Top and bottom bars run the full width, and the side bars run the full height, so each
      // corner is drawn twice. For example, rectangle (10,10,100,50) at width 2 gives a top bar at
      // y 10–11, a bottom bar at y 58–59 (Bottom 60 minus 2), a left bar at x 10–11 and a right
      // bar at x 108–109.
      spriteBatch.Draw(_pixel, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, width), null, color, 0f, Vector2.Zero, SpriteEffects.None, layerDepth);
      spriteBatch.Draw(_pixel, new Rectangle(rectangle.X, rectangle.Bottom - width, rectangle.Width, width), null, color, 0f, Vector2.Zero, SpriteEffects.None, layerDepth);
      spriteBatch.Draw(_pixel, new Rectangle(rectangle.X, rectangle.Y, width, rectangle.Height), null, color, 0f, Vector2.Zero, SpriteEffects.None, layerDepth);
      spriteBatch.Draw(_pixel, new Rectangle(rectangle.Right - width, rectangle.Y, width, rectangle.Height), null, color, 0f, Vector2.Zero, SpriteEffects.None, layerDepth);
    }
  }
}
