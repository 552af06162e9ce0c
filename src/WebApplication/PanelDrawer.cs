/*
 * Draws a resizable panel from one backdrop texture as a nine-slice grid. The corners are drawn
 * unscaled, the edges stretch along one axis, and the centre stretches along both, so the panel
 * fills width by height at the given position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication
{
    public static class PanelDrawer
    {
        /// <summary>
        /// sq is the on-screen size of one border cell. The source cell is sq times
        /// Options.TextureScale2, so with sq 8 and scale 5, each slice is taken from a 40-pixel
        /// square.
        /// </summary>
        public static void DrawPanel(SpriteBatch spriteBatch, int sq, Texture2D2 backdrop, Vector2 position,
            float width, float height, 
            Color color)
        {
            int sourceSize = sq * Options.TextureScale2;

            // This is the interior area between the borders. For example, width 100 and sq 8 give
            // 84, which is a horizontal stretch of 84/8 = 10.5 cells.
            float panelWidth = width - sq * 2;
            float panelHeight = height - sq * 2;
            
            // corners, edges and centre
            spriteBatch.Draw(backdrop, new Vector2(position.X, position.Y), new Rectangle(0, 0, sourceSize, sourceSize), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            // The top edge samples the second source cell and is stretched horizontally by
            // panelWidth/sq.
            spriteBatch.Draw(backdrop, new Vector2(position.X + sq, position.Y),
                new Rectangle(sourceSize, 0, sourceSize, sourceSize), color, 0f, Vector2.Zero, new Vector2(panelWidth / sq, 1),
                SpriteEffects.None, 0);
            // sq * (panelWidth / sq) reduces to panelWidth, so the right column starts at
            // position.X + width - sq. Its source is the last cell of the texture.
            spriteBatch.Draw(backdrop, new Vector2(position.X + sq + sq * (panelWidth / sq), position.Y), new Rectangle(backdrop.Texture.Width - sourceSize, 0, sourceSize, sourceSize), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(backdrop, new Vector2(position.X, position.Y + sq), new Rectangle(0, sourceSize, sourceSize, sourceSize), color, 0f, Vector2.Zero, new Vector2(1, panelHeight / sq), SpriteEffects.None, 0);
            spriteBatch.Draw(backdrop, new Vector2(position.X + sq, position.Y + sq), new Rectangle(sourceSize, sourceSize, sourceSize, sourceSize), color, 0f, Vector2.Zero, new Vector2(panelWidth / sq, panelHeight / sq), SpriteEffects.None, 0);
            spriteBatch.Draw(backdrop, new Vector2(position.X + sq + sq * (panelWidth / sq), position.Y + sq), new Rectangle(backdrop.Texture.Width - sourceSize, sourceSize, sourceSize, sourceSize), color, 0f, Vector2.Zero, new Vector2(1, panelHeight / sq), SpriteEffects.None, 0);
            // The bottom row is sourced from the last cell row of the texture and placed at
            // position.Y + height - sq.
            spriteBatch.Draw(backdrop, new Vector2(position.X, position.Y + sq + sq * (panelHeight / sq)), new Rectangle(0, backdrop.Texture.Height - sourceSize, sourceSize, sourceSize), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(backdrop, new Vector2(position.X + sq, position.Y + sq + sq * (panelHeight / sq)), new Rectangle(sourceSize, backdrop.Texture.Height - sourceSize, sourceSize, sourceSize), color, 0f, Vector2.Zero,
                new Vector2(panelWidth / sq, 1), SpriteEffects.None, 0);
            spriteBatch.Draw(backdrop, new Vector2(position.X + sq + sq * (panelWidth / sq), position.Y + sq + sq * (panelHeight / sq)), new Rectangle(backdrop.Texture.Width - sourceSize, backdrop.Texture.Height - sourceSize, sourceSize, sourceSize), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// The black copy is drawn first and offset by one pixel down and right, so it sits beneath
        /// the coloured text as a shadow.
        /// </summary>
        private static void DrawShadowedString(SpriteBatch spriteBatch, SpriteFont font, string value,
            Vector2 position,
            Color color)
        {
            spriteBatch.DrawString(font, value, position + new Vector2(1, 1), Color.Black);
            spriteBatch.DrawString(font, value, position, color);
        }
    }
}
