/*
 * Advances and draws one frame-strip animation: PlayAnimation picks the strip and rewinds it,
 * Update turns elapsed time into frame steps and captures the strip texture, and Draw cuts the
 * current frame out of that texture. Frames are read as square cells laid side by side, each as
 * wide as the texture is tall, and are drawn about their center. Update must run after
 * PlayAnimation and before Draw, because Draw uses the texture that Update captured.
 */
using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication.Level
{
    public struct AnimationPlayer
    {
        Animation _animation;
        public Animation Animation
        {
            get { return _animation; }
            private set { _animation = value; }
        }

        int _frameIndex;
        public int FrameIndex
        {
            get { return _frameIndex; }
            private set { _frameIndex = value; }
        }

        /// <summary>
        /// Seconds collected toward the next frame step; source holds the frame rectangle last
        /// computed by Draw.
        /// </summary>
        float time;
        Rectangle source;

        public Vector2 Origin
        {
            // Center of one square frame: both coordinates use the texture height, because each
            // frame is Height by Height.
            get { return new Vector2(Animation.Texture.Texture.Height / 2.0f, Animation.Texture.Texture.Height / 2.0f); }
        }

        public bool AnimationEnded
        {
            get
            {
                // True for a looping animation at any frame; a non-looping one counts as ended
                // once it rests on its last frame.
                return (!Animation.IsLooping && FrameIndex == Animation.FrameCount-1) || Animation.IsLooping;
            }
        }
        public bool AnimationIsLooping {
            get {
                return Animation.IsLooping;
            }
        }
        Texture2D2 _animationTexture;

        public void PlayAnimation(Animation animation)
        {
            // If this animation is already running, do not restart it.
            if (Animation == animation)
                return;

            // Start the new animation.
            this.Animation = animation;
            FrameIndex = 0;
            time = 0.0f;
        }

        public void Update(GameTime gameTime)
        {
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // One long update can cover several steps: with FrameTime 0.1 and 0.25 s collected,
            // the loop advances two frames and keeps 0.05 s.
            while (time > Animation.FrameTime)
            {
                time -= Animation.FrameTime;
                if (Animation.IsLooping)
                {
                    // Looping wraps around: with 4 frames, index 3 steps to 0.
                    FrameIndex = (FrameIndex + 1) % Animation.FrameCount;
                }
                else
                {
                    // A non-looping animation stops and holds on its last frame.
                    FrameIndex = Math.Min(FrameIndex + 1, Animation.FrameCount - 1);
                }
            }
            _animationTexture = Animation.Texture;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, Color? color = null, float scale = 1f, float angle = 0f, float sourceHeight=-1)
        {
            Draw(spriteBatch,position,spriteEffects,color,new Vector2(scale),angle,sourceHeight);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, Color? color = null, Vector2 scale = default, float angle = 0f, float sourceHeight=-1)
        {
            var c = Color.White;
            if (color != null)
                c = color.Value;

            if (Animation == null)
                throw new NotSupportedException("No animation is currently playing.");

            // Calculate the source rectangle of the current frame.
            if (sourceHeight > 0)
            {
                // Frame n starts at x = n * height, so with 32-pixel-high frames, frame 2 is cut
                // from x = 64. A positive sourceHeight crops the frame to that many rows.
                source = new Rectangle(FrameIndex * _animationTexture.Height, 0, _animationTexture.Height, (int)sourceHeight);
            }
            else
            {
                source = new Rectangle(FrameIndex * _animationTexture.Texture.Height, 0, _animationTexture.Texture.Height, _animationTexture.Texture.Height);
            }
            // Draw the current frame.
            spriteBatch.Draw(_animationTexture, position, source, c, angle, Origin, scale, spriteEffects, 0);
        }
    }
}
