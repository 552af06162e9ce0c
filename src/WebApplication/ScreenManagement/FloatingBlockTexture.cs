/*
 * Moves one textured sprite in a straight line while it rotates, and once it drifts fully off
 * screen gives it a new random velocity and brings it back in from an edge. The constructor picks
 * velocity and spin from the shared Random, and one of the LoadContent methods picks the texture.
 * Update needs that texture, because its size sets the off-screen margin. Draw rotates the sprite
 * about its center at _pos.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Sokoban.WebApplication.ScreenManagement
{
    public class FloatingBlockTexture
    {
        Vector2 _pos;
        Vector2 _velocity;
        Texture2D2 _texture;
        private float _scale = 1f;
        float _rot;
        float _rotSpeed;
        /// <summary>
        /// Either -1 or 1: Math.Round of a value in [0,1) gives 0 or 1, which is then doubled and
        /// reduced by 1.
        /// </summary>
        float _rotDir;
        Random _rand;

        public FloatingBlockTexture(Vector2 pos, Random rand)
        {
            _rand = rand;
            RandomizeMovement();
            _pos = pos;
            _rot = 1f;
            // Base speed is 0.01/3 plus up to 0.02/3, so about 0.0033 to 0.01 radians; Update
            // doubles it per 60th of a second.
            _rotSpeed = 0.01f / 3 + (float)(_rand.NextDouble() * 0.01f) * 2 * 1f / 3;
            _rotDir = (float)Math.Round(_rand.NextDouble()) * 2 - 1;
        }

        public void RandomizeMovement()
        {
            // Each axis gets a magnitude from 0.2 to 1.0 pixels per 60th of a second and its own
            // random sign, so neither axis is ever still.
            _velocity.Y = (float)(0.2f + _rand.NextDouble() * 0.8f);
            _velocity.Y *= (int)(Math.Round(_rand.NextDouble()) * 2 - 1);
            _velocity.X = (float)(0.2f + _rand.NextDouble() * 0.8f);
            _velocity.X *= (int)(Math.Round(_rand.NextDouble()) * 2 - 1);
        }

        private void RandomizeMovementAndPosition()
        {
            // Movement is randomized first because the new velocity signs decide which edge the
            // sprite re-enters from.
            RandomizeMovement();
            RandomizePosition();

        }

        private void RandomizePosition()
        {
            // Off screen means past the screen by the texture's own size, so the sprite is fully
            // gone before it wraps.
            if (_pos.Y >= Resolution.ScreenHeight + _texture.Height || _pos.Y <= 0 - _texture.Height || _pos.X <= 0 - _texture.Width || _pos.X >= Resolution.ScreenWidth + _texture.Width)
            {
                // A coin flip chooses between re-entering through the top or bottom edge at a
                // random X, or through the left or right edge at a random Y. The chosen edge faces
                // the velocity: a Y velocity of 0.5 puts the sprite just above the top, so it
                // moves down into view.
                if (_rand.Next(0, 2) == 1)
                {
                    _pos.X = (float)(_rand.NextDouble() * Resolution.ScreenWidth);
                    if (_velocity.Y >= 0)
                    {
                        _pos.Y = 0 - _texture.Height;
                    }
                    else
                    {
                        _pos.Y = Resolution.ScreenHeight + _texture.Height;
                    }
                }
                else
                {
                    _pos.Y = (float)(_rand.NextDouble() * Resolution.ScreenHeight);
                    if (_velocity.X >= 0)
                    {
                        _pos.X = 0 - _texture.Width;
                    }
                    else
                    {
                        _pos.X = Resolution.ScreenWidth + _texture.Width;
                    }
                }

            }
        }

        public void LoadContent(ContentManager content)
        {
            var tempContentManager = new ContentManager2(content);
            // Next(0, 6) returns 0 to 5, and the final else takes 5.
            int rand = _rand.Next(0, 6);
            if (rand == 0)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/sokoban/Blocks/block_01");
            }
            else if (rand == 1)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/sokoban/Blocks/block_02");
            }
            else if (rand == 2)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/sokoban/Blocks/block_03");
            }
            else if (rand == 3)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/sokoban/Crates/crate_04");
            }
            else if (rand == 4)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/sokoban/Crates/crate_05");
            }
            else
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/sokoban/Crates/crate_02");
            }

        }

        public void LoadContent2(ContentManager content)
        {
            var tempContentManager = new ContentManager2(content);
            // Next(0, 5) returns 0 to 4, so the else branch takes 4.
            int rand = _rand.Next(0, 5);
            if (rand == 0)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/flat_medal1");
            }
            else if (rand == 1)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/flat_medal3");
            }
            else if (rand == 2)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/flat_medal4");
            }
            else if (rand == 3)
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/flat_medal6");
            }
            else
            {
                _texture = tempContentManager.Load<Texture2D>("Assets/flat_medal8");
            }

        }

        public void Update(GameTime gameTime)
        {
            // Velocity is per 60th of a second, so a 1/30 s frame moves the sprite twice as far as
            // a 1/60 s frame.
            _pos.X += _velocity.X * (float)gameTime.ElapsedGameTime.TotalSeconds * 60f;
            _pos.Y += _velocity.Y * (float)gameTime.ElapsedGameTime.TotalSeconds * 60f;

            if (_pos.Y >= Resolution.ScreenHeight + _texture.Height || _pos.Y <= 0 - _texture.Height || _pos.X <= 0 - _texture.Width || _pos.X >= Resolution.ScreenWidth + _texture.Width)
            {
                RandomizeMovementAndPosition();
            }
            float timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds * 60f;
            _rot += _rotSpeed * 2 * _rotDir * timeElapsed;
            // The C# remainder keeps the dividend's sign, so negative spin stays between -2π and
            // 0.
            _rot %= MathHelper.TwoPi;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Putting the origin at the texture's center makes the sprite spin in place around
            // _pos.
            Extension.Draw(spriteBatch, _texture, _pos, null, Color.White, _rot, new Vector2(_texture.Texture.Width / 2f, _texture.Texture.Height / 2f), _scale, SpriteEffects.None, 0f);
        }
    }
}
