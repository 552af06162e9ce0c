/*
 * Shows a credits screen over animated floating blocks, with centred outlined text lines, a
 * version label in the lower right, and one button that raises OnPlayClick so the owner can leave
 * the screen. Space, Enter and Escape do the same as the button. The constructor builds the button
 * and the input handler and wires their handlers. LoadContent must run before Draw so the fonts,
 * background and button have their assets. Each Update polls input before moving the background
 * and button, and every handler checks Visible first, so input that reaches a hidden screen is
 * ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Sokoban.WebApplication;

namespace Sokoban.WebApplication.ScreenManagement
{
    public class CreditsScreen : GameScreen
    {
        public delegate void InputEvent();

        private readonly Button _button;

        /// <summary>
        /// Pixels added below the scaled vertical centre for the button; it is read only in the
        /// constructor, so changing it afterwards does not move the button.
        /// </summary>
        private int buttonOffet = 150;
        private BackgroundFloatingBlocks _backgroundFloatingBlocks;

        /// <summary>
        /// Starts with an empty delegate, so raising it needs no null check when nobody has
        /// subscribed.
        /// </summary>
        public event InputEvent OnPlayClick = delegate { };
        private readonly InputHandler _ih;
        private SpriteFont2 spriteFont;
        private SpriteFont2 spriteFont2;

        public CreditsScreen(Game game, SpriteBatch spriteBatch, ContentManager content) : base(game, spriteBatch)
        {
            // Button is centred horizontally; its y is half the virtual height times
            // VerticalOffsetScale plus buttonOffet, e.g. a 1000 height at scale 1 gives 500 + 150
            // = 650.
            _button = new Button(
                game,
                new Vector2(
                    Resolution.VirtualWidth / 2f,
                    Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale + buttonOffet),
                    "barsHorizontal", 60);
            // The key handlers below call _button.PlaySound themselves before raising OnPlayClick,
            // but this handler does not.
            _button.OnAction += () =>
            {
                if (!Visible)
                {
                    return;
                }

                OnPlayClick();
            };

            _backgroundFloatingBlocks = new BackgroundFloatingBlocks();

            _ih = new InputHandler();

            // Space, Enter and Escape are wired identically, so any of them leaves the screen with
            // the button's sound.
            _ih.OnSpacePress += () =>
            {
                if (!Visible)
                {
                    return;
                }

                _button.PlaySound();

                OnPlayClick();
            };

            _ih.OnEnterPress += () =>
            {
                if (!Visible)
                {
                    return;
                }

                _button.PlaySound();

                OnPlayClick();
            };

            _ih.OnEscapePress += () =>
            {
                if (!Visible)
                {
                    return;
                }

                _button.PlaySound();

                OnPlayClick();
            };
        }

        public void LoadContent(ContentManager content)
        {
            // The fonts load through a ContentManager3 built over the given manager, but the
            // background reads from game.Content instead of the argument, so both managers must be
            // able to supply their assets.
            var contentManager = new ContentManager3(content);
            this.spriteFont = contentManager.Load<SpriteFont>("Roboto-Bold50");
            this.spriteFont2 = contentManager.Load<SpriteFont>("Roboto-Bold20");

            _backgroundFloatingBlocks.LoadContent(game.Content, 1);
            _button.LoadContent(content);
        }

        public override void Update(GameTime gameTime)
        {
            // Input is polled first, so handlers fired this frame run before the background and
            // button advance.
            _ih.Update();

            _backgroundFloatingBlocks.Update(gameTime);
            _button.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            _backgroundFloatingBlocks.Draw(spriteBatch);
            _button.Draw(spriteBatch, Color.White);
            // The text block's first line is anchored 175 units above the scaled vertical centre,
            // and each later line sits extend units below the one before it.
            float baseVertical = Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale - 175;

            Color fontOpacity = new Color(229, 229, 229);
            Vector2 lineCenter = new Vector2(Resolution.VirtualWidth / 2f, baseVertical);
            Color fontOpacity2 = new Color(131, 135, 150);

            // offset is how far PrintText shifts its four outline copies; i counts the lines
            // placed so far and is bumped inside each call's position.
            float offset = 1.5f;
            int i = 0;
            int extend = 40;
            string dev = "Developer";
            string devName = "Alex Sample";
            string devWeb = "www.studio.example";
            string graphic = "Graphics";
            string graphicName = "Kenney";
            string graphicWeb = "www.kenney.nl";

            // Each line is centred on its anchor by subtracting half its measured width and
            // height, e.g. a 200 by 30 string at anchor x is drawn from x - 100 and 15 units up.
            PrintText(spriteFont2, fontOpacity, dev, lineCenter + new Vector2(-spriteFont2.MeasureString(dev).X / 2, extend * i++ - spriteFont2.MeasureString(dev).Y / 2), fontOpacity2, offset, 1f);

            PrintText(spriteFont, fontOpacity, devName, lineCenter + new Vector2(-spriteFont.MeasureString(devName).X / 2, extend * i++ - spriteFont.MeasureString(devName).Y / 2), fontOpacity2, offset, 1f);

            PrintText(spriteFont2, fontOpacity, devWeb, lineCenter + new Vector2(-spriteFont2.MeasureString(devWeb).X / 2, extend * i++ - spriteFont2.MeasureString(devWeb).Y / 2), fontOpacity2, offset, 1f);

            // Adds a 30-unit gap before the second group while i keeps counting, so the fourth
            // line lands 3 * 40 + 30 = 150 below the first.
            lineCenter += new Vector2(0, 30);
            PrintText(spriteFont2, fontOpacity, graphic, lineCenter + new Vector2(-spriteFont2.MeasureString(graphic).X / 2, extend * i++ - spriteFont2.MeasureString(graphic).Y / 2), fontOpacity2, offset, 1f);

            PrintText(spriteFont, fontOpacity, graphicName, lineCenter + new Vector2(-spriteFont.MeasureString(graphicName).X / 2, extend * i++ - spriteFont.MeasureString(graphicName).Y / 2), fontOpacity2, offset, 1f);

            PrintText(spriteFont2, fontOpacity, graphicWeb, lineCenter + new Vector2(-spriteFont2.MeasureString(graphicWeb).X / 2, extend * i++ - spriteFont2.MeasureString(graphicWeb).Y / 2), fontOpacity2, offset, 1f);


            // The label is drawn at scale 0.8, so its measured size is scaled too before it is
            // subtracted to align the text to the right and bottom edges, and it is then pulled 15
            // units in from that corner.
            string txt = "v" + Options.Version;
            float scale = 0.8f;
            Vector2 position = new Vector2(Resolution.VirtualWidth - spriteFont2.MeasureString(txt).X * scale, Resolution.VirtualHeight * Resolution.VerticalOffsetScale - spriteFont2.MeasureString(txt).Y * scale);
            spriteBatch.DrawString(spriteFont2, txt, position - new Vector2(15, 15), fontOpacity, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Outlines the text by drawing four copies in fontOpacity2, shifted diagonally by offset
        /// in each direction, and then the main copy in fontOpacity; the main copy goes last so it
        /// sits on top when the batch keeps draw order.
        /// </summary>
        private void PrintText(SpriteFont2 spriteFont, Color fontOpacity, string text, Vector2 position, Color fontOpacity2, float offset, float scale)
        {
            spriteBatch.DrawString(spriteFont, text, position + new Vector2(offset, offset), fontOpacity2, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(spriteFont, text, position + new Vector2(offset, -offset), fontOpacity2, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(spriteFont, text, position + new Vector2(-offset, offset), fontOpacity2, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(spriteFont, text, position + new Vector2(-offset, -offset), fontOpacity2, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(spriteFont, text, position, fontOpacity, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);

        }
    }
}
