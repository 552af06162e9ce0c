/*
 * Shows an icon at the screen center that fades out while it grows. Reset arms it at full
 * strength, Update decays the offset each frame, and Draw maps the offset to opacity and scale;
 * Stop hides it at once. LoadContent must run before Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication.Level
{
    public class IconFadePrompter
    {
        private readonly string _iconName;

        public IconFadePrompter(string iconName)
        {
            _iconName = iconName;
        }
        private Texture2D2 _texture;
        public void LoadContent(ContentManager content){
            ContentManager2 cm = new ContentManager2(content);
            _texture   = cm.Load<Texture2D>("Assets/icons/"+_iconName);
        }

        private const float MaxTransitionOffset = 90f;
        private float _transitionOffset;

        public void Update(GameTime gameTime) {

            var UpdateRateScale = (float)gameTime.ElapsedGameTime.TotalSeconds * 60.0f;

            // The decay is proportional to what remains and is scaled to 60 updates per second:
            // from 90 the first tick removes 6, leaving 84, and each later tick removes 1/15 of
            // the rest, so the fade slows and is floored at 0.
            _transitionOffset = Math.Max(_transitionOffset - 6f*UpdateRateScale * (_transitionOffset/MaxTransitionOffset), 0);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Color c = Color.White * (_transitionOffset/MaxTransitionOffset);
            // Scale grows from 1.3 at full offset to 2.4 at zero, while opacity (also multiplied
            // by 0.7 below) falls to zero.
            float scale = 1.3f + 1.1f*((MaxTransitionOffset-_transitionOffset)/MaxTransitionOffset);

            var position = new Vector2(Resolution.VirtualWidth / 2f, Resolution.VirtualHeight / 2f*Resolution.VerticalOffsetScale);
            spriteBatch.Draw(_texture, position, new Rectangle(0, 0, _texture.Texture.Width, _texture.Texture.Height),
                c*0.7f, 0.0f, new Vector2(_texture.Texture.Width / 2f, _texture.Texture.Height / 2f), scale, SpriteEffects.None, 0);
        }

        public void Reset()
        {
            _transitionOffset = MaxTransitionOffset;
        }
        public void Stop(){
            _transitionOffset=0;
        }
    }
}
