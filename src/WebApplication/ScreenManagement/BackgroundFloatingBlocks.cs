/*
 * Keeps 15 drifting, spinning background sprites, each starting at a random point on the screen,
 * and forwards Update and Draw to every one. LoadContent builds the list, so it must run before
 * Update or Draw. A textureGroup of 2 picks medal images, and any other value picks blocks and
 * crates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Sokoban.WebApplication.ScreenManagement
{
    public class BackgroundFloatingBlocks
    {
        List<FloatingBlockTexture> _objs;
        readonly float _totalObjects = 15;
        /// <summary>
        /// A single Random is passed to every sprite, so they all draw from one sequence.
        /// </summary>
        Random _rand;

        public BackgroundFloatingBlocks()
        {
            _rand = new Random();
        }

        public void LoadContent(ContentManager content, int textureGroup = 1)
        {
            _objs = new List<FloatingBlockTexture>();
            for (int i = 0; i < _totalObjects; i++)
            {
                var floatingBlock = new FloatingBlockTexture(new Vector2((float)(_rand.NextDouble() * Resolution.ScreenWidth), (float)(_rand.NextDouble() * Resolution.ScreenHeight)), _rand);
                if (textureGroup == 2)
                {
                    floatingBlock.LoadContent2(content);
                }
                else
                {
                    floatingBlock.LoadContent(content);
                }

                _objs.Add(floatingBlock);
            }
        }

        public void Update(GameTime gameTime)
        {
            foreach (var o in _objs)
            {
                o.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (var o in _objs)
            {
                o.Draw(spriteBatch);
            }
        }
    }
}
