/*
 * Base for the game's screens: a DrawableGameComponent that keeps the game, a shared SpriteBatch
 * and its own list of child components. Update and Draw run the base behaviour and then each child
 * that is Enabled or, for drawable children, Visible. Show and Hide switch the screen and every
 * child on or off together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Sokoban.WebApplication.ScreenManagement
{
    public abstract class GameScreen : DrawableGameComponent
    {
        protected Game game;
        protected SpriteBatch spriteBatch;

        /// <summary>
        /// Hands out the live list, so callers add or remove children directly; changing it while
        /// Update or Draw is looping over it makes the foreach throw.
        /// </summary>
        public List<GameComponent> Components
        {
            get { return components;  }
        }

        private List<GameComponent> components = new List<GameComponent>();

        public GameScreen(Game game, SpriteBatch spriteBatch) : base(game)
        {
            this.game = game;
            this.spriteBatch = spriteBatch;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            foreach (var component in components)
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            foreach (var component in components)
            {
                // Only DrawableGameComponent children are drawn; plain components are updated but
                // never drawn.
                if (component is DrawableGameComponent && ((DrawableGameComponent)component).Visible)
                {
                    ((DrawableGameComponent)component).Draw(gameTime);
                }
            }
        }

        public virtual void Show()
        {
            this.Visible = true;
            this.Enabled = true;

            foreach (var component in components)
            {
                component.Enabled = true;

                if (component is DrawableGameComponent)
                {
                    ((DrawableGameComponent)component).Visible = true;
                }
            }
        }

        /// <summary>
        /// Mirrors Show, so a hidden screen's children stop both updating and drawing through this
        /// class.
        /// </summary>
        public virtual void Hide()
        {
            this.Visible = false;
            this.Enabled = false;

            foreach (var component in components)
            {
                component.Enabled = false;

                if (component is DrawableGameComponent)
                {
                    ((DrawableGameComponent)component).Visible = false;
                }
            }
        }
    }
}
