/*
 * End screen showing "THANKS FOR PLAYING!" over floating background blocks, with a home button.
 * The button, Space or Enter raise OnMenuClick, but only while the screen is visible. Draw centres
 * each of the three words on its own line, and PrintText outlines them by drawing shifted copies
 * before the text itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication.ScreenManagement
{
    public class ThanksScreen : GameScreen
    {
        private readonly Button _button;
        private BackgroundFloatingBlocks _backgroundFloatingBlocks;
        private readonly InputHandler _ih;
        private SpriteFont2 spriteFont;

        public event InputEvent OnMenuClick = delegate { };

        private int buttonOffet = 60;
        public ThanksScreen(Game game, SpriteBatch spriteBatch, ContentManager content) : base(game, spriteBatch)
        {
            // The button sits 60 below the scaled centre, under the text block, which begins 145
            // above centre.
            _button = new Button(game, new Vector2(Resolution.VirtualWidth / 2.0f, Resolution.VirtualHeight / 2.0f * Resolution.VerticalOffsetScale + buttonOffet), "home", 60, 1f);
            _button.OnAction += () =>
            {
                if (!Visible)
                    return;
                OnMenuClick();
            };
            _backgroundFloatingBlocks = new BackgroundFloatingBlocks();
            _ih = new InputHandler();
            _ih.OnSpacePress += () =>
            {
                if (!Visible)
                    return;
                // Keyboard triggers play the button's sound because the button itself was not
                // clicked.
                _button.PlaySound();
                OnMenuClick();
            };
            _ih.OnEnterPress += () =>
            {
                if (!Visible)
                    return;
                _button.PlaySound();
                OnMenuClick();
            };
        }

        public void LoadContent(ContentManager content)
        {
            ContentManager3 cm3 = new ContentManager3(content);
            // Same background helper as the start screen, loaded here with argument 2 instead of
            // 1.
            _backgroundFloatingBlocks.LoadContent(game.Content, 2);
            _button.LoadContent(content);
            spriteFont = cm3.Load<SpriteFont>("Roboto-Bold50");
        }

        public override void Update(GameTime gameTime)
        {
            _ih.Update();
            _backgroundFloatingBlocks.Update(gameTime);
            _button.Update(gameTime);
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            _backgroundFloatingBlocks.Draw(spriteBatch);
            _button.Draw(spriteBatch, Color.White);

            // Top reference for the three text lines; each PrintText call adds its own vertical
            // offset to this point.
            float verticalPos = Resolution.VirtualHeight / 2.0f * Resolution.VerticalOffsetScale - 145f;
            Color fontOpacity = new Color(229, 229, 229);
            Vector2 mainLoc = new Vector2(
                Resolution.VirtualWidth / 2.0f,
                verticalPos
            );
            Color fontOpacity2 = new Color(131, 135, 150);
            float offset = 1.5f;

            string text = "THANKS";
            string text2 = "FOR";
            string text3 = "PLAYING!";
            // Each line is centred by shifting it left by half its measured width. The y offsets
            // -10, 40 and 90 stack the words 50 units apart.
            PrintText(spriteFont, fontOpacity, text, mainLoc + new Vector2(-spriteFont.MeasureString(text).X/2.0f,-10f), fontOpacity2, offset, 1f);
            PrintText(spriteFont, fontOpacity, text2, mainLoc + new Vector2(-spriteFont.MeasureString(text2).X/2.0f,40f), fontOpacity2, offset, 1f);
            PrintText(spriteFont, fontOpacity, text3, mainLoc + new Vector2(-spriteFont.MeasureString(text3).X/2.0f,90f), fontOpacity2, offset, 1f);

            base.Draw(gameTime);
        }
        /// <summary>
        /// Draws four copies in fontOpacity2, shifted by plus or minus offset on both axes to form
        /// an outline. The text in fontOpacity is drawn last, at the unshifted position.
        /// </summary>
        private void PrintText(SpriteFont2 spriteFont, Color fontOpacity, string text, Vector2 position, Color fontOpacity2, float offset, float scale)
        {
            spriteBatch.DrawString(spriteFont, 
               text, position + new Vector2(offset,offset), fontOpacity2, 0f, new Vector2(0,0), scale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(spriteFont, 
               text, position + new Vector2(offset,-offset), fontOpacity2, 0f, new Vector2(0,0), scale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(spriteFont, 
               text, position + new Vector2(-offset,offset), fontOpacity2, 0f, new Vector2(0,0), scale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(spriteFont, 
               text, position + new Vector2(-offset,-offset), fontOpacity2, 0f, new Vector2(0,0), scale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(spriteFont,
               text, position, fontOpacity, 0f, new Vector2(0,0), scale, SpriteEffects.None, 0f);
        }

        public delegate void InputEvent();
    }
}
