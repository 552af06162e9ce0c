/*
 * Shows a level-select menu with 60 numbered level buttons in three pages of 20, plus continue,
 * home and information buttons, and turns clicks and key presses into public events. The
 * constructor builds every button and subscribes handlers to mouse, touch and keyboard input.
 * LoadContent must run before Draw. Each frame, Update moves two values toward their targets:
 * _offsetTransition eases toward the selected page, and transitionOffset decays from 30 toward 0.
 * Draw uses those two values to slide and fade the panels, buttons, arrows and title. Input is
 * ignored while the tutorial overlay is locked on, and again until the entry slide is nearly done.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication.ScreenManagement
{
    public class LevelSelectScreen : GameScreen
    {
        /// <summary>
        /// Signature for the three parameterless events that this screen raises.
        /// </summary>
        public delegate void InputEvent();

        /// <summary>
        /// Each event starts with an empty delegate attached, so it can be raised with no outside
        /// subscriber and no null check.
        /// </summary>
        public event InputEvent OnContinueClick = delegate { return; };
        public event InputEvent OnHomeClick = delegate { return; };
        public event InputEvent OnInformationClick = delegate { return; };

        /// <summary>
        /// Signature for level clicks; the argument is the number parsed from the clicked button's
        /// text, from 1 to 60.
        /// </summary>
        public delegate void InputEventWithInt(int levelNumber);

        public event InputEventWithInt OnLevelButtonClick = delegate { return; };

        /// <summary>
        /// Starting value of transitionOffset (30) and the scale for the fade. Input is accepted
        /// only while transitionOffset is under a tenth of it (3). It is also passed to the
        /// tutorial overlay.
        /// </summary>
        private float MAX_TRANSITION_OFFSET = 30;

        private SpriteFont2 spriteFont;

        /// <summary>
        /// Vertical anchor of the layout: half the virtual height, scaled by
        /// Resolution.VerticalOffsetScale. The panels, buttons, arrows and title are all placed
        /// relative to it.
        /// </summary>
        private readonly float _verticalPos = (Resolution.VirtualHeight / 2f) * Resolution.VerticalOffsetScale;

        /// <summary>
        /// Drives the side-to-side bob of the page arrows in Draw.
        /// </summary>
        private readonly Oscillator _osc = new Oscillator(3.5f);

        /// <summary>
        /// Bottom-row buttons. Their click handlers and the Enter, Space, Escape and Back keys lead
        /// to the same events.
        /// </summary>
        private readonly Button _continueButton;
        private readonly Button _exitButton;
        private readonly Button _informationButton;

        /// <summary>
        /// One text button per level; the numeric text doubles as the level number that is reported
        /// on click.
        /// </summary>
        private readonly TextButton _button1;
        private readonly TextButton _button2;
        private readonly TextButton _button3;
        private readonly TextButton _button4;
        private readonly TextButton _button5;
        private readonly TextButton _button6;
        private readonly TextButton _button7;
        private readonly TextButton _button8;
        private readonly TextButton _button9;
        private readonly TextButton _button10;
        private readonly TextButton _button11;
        private readonly TextButton _button12;
        private readonly TextButton _button13;
        private readonly TextButton _button14;
        private readonly TextButton _button15;
        private readonly TextButton _button16;
        private readonly TextButton _button17;
        private readonly TextButton _button18;
        private readonly TextButton _button19;
        private readonly TextButton _button20;

        private readonly TextButton _button21;
        private readonly TextButton _button22;
        private readonly TextButton _button23;
        private readonly TextButton _button24;
        private readonly TextButton _button25;
        private readonly TextButton _button26;
        private readonly TextButton _button27;
        private readonly TextButton _button28;
        private readonly TextButton _button29;
        private readonly TextButton _button30;
        private readonly TextButton _button31;
        private readonly TextButton _button32;
        private readonly TextButton _button33;
        private readonly TextButton _button34;
        private readonly TextButton _button35;
        private readonly TextButton _button36;
        private readonly TextButton _button37;
        private readonly TextButton _button38;
        private readonly TextButton _button39;
        private readonly TextButton _button40;

        private readonly TextButton _button41;
        private readonly TextButton _button42;
        private readonly TextButton _button43;
        private readonly TextButton _button44;
        private readonly TextButton _button45;
        private readonly TextButton _button46;
        private readonly TextButton _button47;
        private readonly TextButton _button48;
        private readonly TextButton _button49;
        private readonly TextButton _button50;
        private readonly TextButton _button51;
        private readonly TextButton _button52;
        private readonly TextButton _button53;
        private readonly TextButton _button54;
        private readonly TextButton _button55;
        private readonly TextButton _button56;
        private readonly TextButton _button57;
        private readonly TextButton _button58;
        private readonly TextButton _button59;
        private readonly TextButton _button60;

        private Texture2D2 _backdrop;
        private Texture2D2 _backdrop2;

        private Texture2D _transitionOverlay;

        private Texture2D2 _leftButton;
        private Texture2D2 _rightButton;

        /// <summary>
        /// The three pages in order: index 0 holds levels 1–20, 1 holds 21–40 and 2 holds 41–60.
        /// The unlock loop in Update relies on every page holding exactly 20 buttons.
        /// </summary>
        private List<List<TextButton>> allLevelButtons;
        private List<TextButton> levelButtons;
        private List<TextButton> levelButtons2;
        private List<TextButton> levelButtons3;

        /// <summary>
        /// Entry-animation amount: 30 right after construction or Show, decaying toward 0. Half of
        /// it is added to every Y position, and (30 - value) / 30 gives the draw opacity.
        /// </summary>
        private float transitionOffset;
        /// <summary>
        /// Shared by the button rows and the inner panel, so that the grid and its inset panel move
        /// together.
        /// </summary>
        private int innerPanelYOffset = -25;

        private BackgroundFloatingBlocks _backgroundFloatingBlocks;

        /// <summary>
        /// Index of the page being shown, kept in 0..allLevelButtons.Count-1 by every input
        /// handler.
        /// </summary>
        private int _selectedTier = 0;
        /// <summary>
        /// How many levels, counted from level 1, are toggled on in Update. It defaults to 1 and is
        /// changed only through SetUnlockedLevels.
        /// </summary>
        private int _unlockedLevels = 1;

        /// <summary>
        /// Current horizontal scroll in pixels; it eases toward _selectedTier * _separatorDistance.
        /// </summary>
        private float _offsetTransition = 0;
        /// <summary>
        /// Horizontal distance between neighbouring pages when drawn: page n sits at 600 * n minus
        /// the current scroll.
        /// </summary>
        private int _separatorDistance = 600;
        private readonly InputHandler _ih;
        private readonly MouseInputHandler _mih;
        private readonly TouchInputHandler _tih;

        /// <summary>
        /// Tutorial overlay. Its LockedShowingTutorial flags stop Update and all input handlers.
        /// </summary>
        private TutorialOverlay _tute;

        public LevelSelectScreen(Game game, SpriteBatch spriteBatch) : base(game, spriteBatch)
        {
            // The tutorial text and images depend on the platform: a swipe hint on iOS or Android,
            // and a left/right key hint elsewhere.
            if (Options.iOSOrAndroid)
                _tute = new TutorialOverlay("SWIPE FOR", "MORE LEVELS", MAX_TRANSITION_OFFSET, "cursor", "swipe1", true);
            else
                _tute = new TutorialOverlay("USE LEFT RIGHT KEYS", "FOR MORE LEVELS", MAX_TRANSITION_OFFSET, "keyboard", "keyboard", true);

            _backgroundFloatingBlocks = new BackgroundFloatingBlocks();

            // The screen starts fully shifted down and transparent, the same state that Show sets.
            transitionOffset = MAX_TRANSITION_OFFSET;

            // The three bottom buttons share a row 145 px below _verticalPos. Continue sits 125 px
            // right of centre and home 125 px left.
            var buttonVerticalOffset = 145;
            _continueButton = new Button(game, new Vector2(Resolution.VirtualWidth / 2f + 125, _verticalPos + buttonVerticalOffset), "forward", 60);
            _continueButton.OnAction += () =>
            {
                // While the tutorial is locked on and off, the click does nothing, even if the
                // entry slide has finished.
                if (_tute.LockedShowingTutorialAndOff) return;

                // The click counts only when the screen is visible and transitionOffset is below 3
                // (a tenth of 30). This blocks clicks during the entry slide. At 60 fps the decay
                // reaches that point after about 11 frames.
                if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    OnContinueClick();
                }
            };
            _exitButton = new Button(game, new Vector2(Resolution.VirtualWidth / 2f - 125, _verticalPos + buttonVerticalOffset), "home", 60);
            _exitButton.OnAction += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;

                if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    OnHomeClick();
                }
            };
            // The information button is 52 px left of centre (-60 + 8), between the home and
            // continue buttons.
            _informationButton = new Button(game, new Vector2(Resolution.VirtualWidth / 2f - 60 + 8, _verticalPos + buttonVerticalOffset), "information", 60);
            _informationButton.OnAction += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;

                if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    OnInformationClick();
                }
            };
            // Grid geometry: the column pitch and row pitch are both offsetPerButton +
            // buttonSpacing = 61. Columns sit at centre -122, -61, 0, +61 and +122. The top row is
            // at _verticalPos + (-94) + (-25) = _verticalPos - 119.
            var firstRowOffset = -94;
            var buttonSpacing = 11;
            var offsetPerButton = 50;
            var textScale = 26;
            _button1 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + firstRowOffset + innerPanelYOffset), "1", offsetPerButton, textScale);
            _button2 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + firstRowOffset + innerPanelYOffset), "2", offsetPerButton, textScale);
            _button3 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + firstRowOffset + innerPanelYOffset), "3", offsetPerButton, textScale);
            _button4 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + firstRowOffset + innerPanelYOffset), "4", offsetPerButton, textScale);
            _button5 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + firstRowOffset + innerPanelYOffset), "5", offsetPerButton, textScale);

            // Second row: one pitch (61) lower, at _verticalPos - 58.
            _button6 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "6", offsetPerButton, textScale);
            _button7 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "7", offsetPerButton, textScale);
            _button8 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "8", offsetPerButton, textScale);
            _button9 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "9", offsetPerButton, textScale);
            _button10 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "10", offsetPerButton, textScale);

            // Third row: two pitches lower, at _verticalPos + 3.
            _button11 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "11", offsetPerButton, textScale);
            _button12 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "12", offsetPerButton, textScale);
            _button13 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "13", offsetPerButton, textScale);
            _button14 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "14", offsetPerButton, textScale);
            _button15 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "15", offsetPerButton, textScale);

            // Fourth row: three pitches lower, at _verticalPos + 64.
            _button16 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "16", offsetPerButton, textScale);
            _button17 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "17", offsetPerButton, textScale);
            _button18 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "18", offsetPerButton, textScale);
            _button19 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "19", offsetPerButton, textScale);
            _button20 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "20", offsetPerButton, textScale);

            // Levels 21–60 use exactly the same positions as levels 1–20. The pages are separated
            // only at draw time, through HorizontalOffsetTransition.
            _button21 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + firstRowOffset + innerPanelYOffset), "21", offsetPerButton, textScale);
            _button22 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + firstRowOffset + innerPanelYOffset), "22", offsetPerButton, textScale);
            _button23 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + firstRowOffset + innerPanelYOffset), "23", offsetPerButton, textScale);
            _button24 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + firstRowOffset + innerPanelYOffset), "24", offsetPerButton, textScale);
            _button25 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + firstRowOffset + innerPanelYOffset), "25", offsetPerButton, textScale);

            _button26 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "26", offsetPerButton, textScale);
            _button27 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "27", offsetPerButton, textScale);
            _button28 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "28", offsetPerButton, textScale);
            _button29 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "29", offsetPerButton, textScale);
            _button30 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "30", offsetPerButton, textScale);

            _button31 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "31", offsetPerButton, textScale);
            _button32 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "32", offsetPerButton, textScale);
            _button33 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "33", offsetPerButton, textScale);
            _button34 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "34", offsetPerButton, textScale);
            _button35 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "35", offsetPerButton, textScale);

            _button36 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "36", offsetPerButton, textScale);
            _button37 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "37", offsetPerButton, textScale);
            _button38 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "38", offsetPerButton, textScale);
            _button39 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "39", offsetPerButton, textScale);
            _button40 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "40", offsetPerButton, textScale);

            _button41 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + firstRowOffset + innerPanelYOffset), "41", offsetPerButton, textScale);
            _button42 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + firstRowOffset + innerPanelYOffset), "42", offsetPerButton, textScale);
            _button43 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + firstRowOffset + innerPanelYOffset), "43", offsetPerButton, textScale);
            _button44 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + firstRowOffset + innerPanelYOffset), "44", offsetPerButton, textScale);
            _button45 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + firstRowOffset + innerPanelYOffset), "45", offsetPerButton, textScale);

            _button46 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "46", offsetPerButton, textScale);
            _button47 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "47", offsetPerButton, textScale);
            _button48 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "48", offsetPerButton, textScale);
            _button49 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "49", offsetPerButton, textScale);
            _button50 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + offsetPerButton + buttonSpacing + firstRowOffset + innerPanelYOffset), "50", offsetPerButton, textScale);

            _button51 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "51", offsetPerButton, textScale);
            _button52 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "52", offsetPerButton, textScale);
            _button53 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "53", offsetPerButton, textScale);
            _button54 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "54", offsetPerButton, textScale);
            _button55 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 2 + firstRowOffset + innerPanelYOffset), "55", offsetPerButton, textScale);

            _button56 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton * 2 - buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "56", offsetPerButton, textScale);
            _button57 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f - offsetPerButton - buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "57", offsetPerButton, textScale);
            _button58 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "58", offsetPerButton, textScale);
            _button59 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton + buttonSpacing, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "59", offsetPerButton, textScale);
            _button60 = new TextButton(game, new Vector2(Resolution.VirtualWidth / 2f + offsetPerButton * 2 + buttonSpacing * 2, _verticalPos + (offsetPerButton + buttonSpacing) * 3 + firstRowOffset + innerPanelYOffset), "60", offsetPerButton, textScale);


            // Page 1 in reading order: row by row, left to right.
            levelButtons = new List<TextButton>
            {
                _button1,
                _button2,
                _button3,
                _button4,
                _button5,
                _button6,
                _button7,
                _button8,
                _button9,
                _button10,
                _button11,
                _button12,
                _button13,
                _button14,
                _button15,
                _button16,
                _button17,
                _button18,
                _button19,
                _button20,
            };
            
            levelButtons2 = new List<TextButton>
            {
                _button21,
                _button22,
                _button23,
                _button24,
                _button25,
                _button26,
                _button27,
                _button28,
                _button29,
                _button30,
                _button31,
                _button32,
                _button33,
                _button34,
                _button35,
                _button36,
                _button37,
                _button38,
                _button39,
                _button40,
            };

            levelButtons3 = new List<TextButton>
            {
                _button41,
                _button42,
                _button43,
                _button44,
                _button45,
                _button46,
                _button47,
                _button48,
                _button49,
                _button50,
                _button51,
                _button52,
                _button53,
                _button54,
                _button55,
                _button56,
                _button57,
                _button58,
                _button59,
                _button60,
            };

            // The order of this list sets both the page index used by _selectedTier and the level
            // numbering used by the unlock loop.
            allLevelButtons = new List<List<TextButton>>
            {
                levelButtons,
                levelButtons2,
                levelButtons3,
            };

            // Level 1 is on from the start, before the first Update applies _unlockedLevels.
            _button1.ToggleOn();

            foreach (var levelButtonSets in allLevelButtons)
            {
                foreach (var button in levelButtonSets)
                {
                    // Since C# 5, each foreach pass gets its own button variable, so every lambda
                    // reports its own button's number.
                    button.OnAction += () =>
                    {
                        if (_tute.LockedShowingTutorialAndOff) return;

                        if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                        {
                            // The text was set to "1".."60" in the constructor. That makes
                            // int.Parse yield the level number, and changing the text would change
                            // what is reported.
                            OnLevelButtonClick(int.Parse(button.Text));
                        }
                    };
                }
            }

            // The mouse handler is built with the width of the first button.
            _mih = new MouseInputHandler((int) _button1.Width);
            _mih.MoveLeftTrigger += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;
                // A mouse left-move trigger advances to the next page, the opposite direction to
                // the keyboard Left key. Clamping holds the index in 0..2; at the last page the
                // increment is undone.
                _selectedTier++;
                _selectedTier = MathHelper.Clamp(_selectedTier, 0, allLevelButtons.Count - 1);
            };
            _mih.MoveRightTrigger += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;
                // A right-move trigger goes back a page, stopping at page 0.
                _selectedTier--;
                _selectedTier = MathHelper.Clamp(_selectedTier, 0, allLevelButtons.Count - 1);
            };
            
            // Touch input uses the same width argument and the same direction mapping as the mouse
            // handler.
            _tih = new TouchInputHandler((int) _button1.Width);
            _tih.MoveLeftTrigger += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;
                _selectedTier++;
                _selectedTier = MathHelper.Clamp(_selectedTier, 0, allLevelButtons.Count - 1);
            };
            _tih.MoveRightTrigger += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;
                _selectedTier--;
                _selectedTier = MathHelper.Clamp(_selectedTier, 0, allLevelButtons.Count - 1);
            };

            // On the keyboard, Left goes to the previous page and Right to the next page, each
            // clamped to 0..2.
            _ih = new InputHandler();
            _ih.OnLeftPress += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;
                _selectedTier--;
                _selectedTier = MathHelper.Clamp(_selectedTier, 0, allLevelButtons.Count - 1);
            };
            _ih.OnRightPress += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;
                _selectedTier++;
                _selectedTier = MathHelper.Clamp(_selectedTier, 0, allLevelButtons.Count - 1);
            };
            // Escape and Back both act like the home button: they play its sound, then raise
            // OnHomeClick. They pass the same tutorial, visibility and entry-slide checks as the
            // clicks.
            _ih.OnEscapePress += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;

                if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    _exitButton.PlaySound();
                    OnHomeClick();
                }
            };
            _ih.OnBackPress += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;

                if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    _exitButton.PlaySound();
                    OnHomeClick();
                }
            };
            // Enter and Space both act like the continue button, sound included.
            _ih.OnEnterPress += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;

                if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    _continueButton.PlaySound();
                    OnContinueClick();
                }
            };
            _ih.OnSpacePress += () =>
            {
                if (_tute.LockedShowingTutorialAndOff) return;

                if (Visible && Math.Abs(transitionOffset) < MAX_TRANSITION_OFFSET * 0.1f)
                {
                    _continueButton.PlaySound();
                    OnContinueClick();
                }
            };
        }

        /// <summary>
        /// Passes straight through to the tutorial overlay.
        /// </summary>
        public void DisableTute()
        {
            _tute.Disable();
        }

        /// <summary>
        /// Loads every texture, font and child button; Draw uses all of these, so this must run
        /// first.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            // The floating blocks load through the game's own ContentManager, not the content
            // argument.
            _backgroundFloatingBlocks.LoadContent(this.game.Content, 1);

            // Textures wrapped in Texture2D2 are loaded through c2; the font is loaded through c3.
            // The transition overlay is a plain Texture2D loaded straight from content.
            ContentManager2 c2 = new ContentManager2(content);
            ContentManager3 c3 = new ContentManager3(content);

            _backdrop = c2.Load<Texture2D>("Assets/ui/panel_beige");
            _backdrop2 = c2.Load<Texture2D>("Assets/ui/panelInset_beigeLight");

            _transitionOverlay = content.Load<Texture2D>("Assets/pixel8-grey");

            _rightButton = c2.Load<Texture2D>("Assets/icons/arrowRight");
            _leftButton = c2.Load<Texture2D>("Assets/icons/arrowLeft");

            _continueButton.LoadContent(content);
            _exitButton.LoadContent(content);
            _informationButton.LoadContent(content);

            _tute.LoadContent(content);

            this.spriteFont = c3.Load<SpriteFont>("Roboto-Bold25");

            // The level buttons are loaded page by page, in the same order they are updated and
            // drawn.
            foreach (var allLevelButtonSets in allLevelButtons)
            {
                foreach (var button in allLevelButtonSets)
                {
                    button.LoadContent(content);
                }
            }
        }

        /// <summary>
        /// Each time the screen is shown, the entry slide and fade replay, and input is blocked
        /// again until transitionOffset drops below 3.
        /// </summary>
        public override void Show()
        {
            transitionOffset = MAX_TRANSITION_OFFSET;
            base.Show();
        }

        /// <summary>
        /// Only stores the count; the buttons are toggled on during the next Update.
        /// </summary>
        public void SetUnlockedLevels(int unlockedLevels)
        {
            _unlockedLevels = unlockedLevels;
        }

        /// <summary>
        /// Per-frame step. The tutorial updates first; if it is locked, the method returns before
        /// any input is read or any animation moves. That includes base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            _tute.Update(gameTime);

            if (_tute.LockedShowingTutorial)
            {
                return;
            }
            // Mouse, touch and keyboard handlers are polled here. Their triggers change
            // _selectedTier, and the easing below then follows the new value in the same frame.
            _mih.Update();
            _tih.Update();
            _ih.Update();

            _osc.Update(gameTime);

            // Eases toward the selected page by 20% of the remaining gap per 60 fps frame.
            // Example: going from page 0 to page 1 sets the target to 600. The first frame moves
            // to 120, and the next adds 0.2 * 480 = 96 to reach 216. The gap shrinks geometrically
            // and is never closed exactly.
            if (_offsetTransition < _selectedTier * (_separatorDistance))
            {
                var diff = Math.Abs(_offsetTransition - (_selectedTier * (_separatorDistance)));
                _offsetTransition += (diff * 0.2f) * (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            }
            if (_offsetTransition > _selectedTier * (_separatorDistance))
            {
                var diff = Math.Abs(_offsetTransition - (_selectedTier * (_separatorDistance)));
                _offsetTransition -= (diff * 0.2f) * (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
            }
            // Keeps the scroll within 0..1200 (2 pages * 600). This also stops a long frame from
            // overshooting past the first or last page.
            _offsetTransition = MathHelper.Clamp(_offsetTransition, 0, (allLevelButtons.Count - 1) * _separatorDistance);

            _backgroundFloatingBlocks.Update(gameTime);

            // Frame-time multiplier normalised to 60 fps: 1 at 60 fps, 2 at 30 fps.
            var dt = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;

            // Subtracts value/5 per normalised frame, which multiplies the value by (1 - dt/5). At
            // 60 fps it goes 30, 24, 19.2, 15.36… and drops below the input threshold of 3 after
            // 11 frames. Math.Max floors it at 0 when dt exceeds 5.
            transitionOffset = Math.Max(transitionOffset - (MAX_TRANSITION_OFFSET / 5) * dt * (transitionOffset / MAX_TRANSITION_OFFSET), 0);

            _continueButton.Update(gameTime);
            _exitButton.Update(gameTime);
            _informationButton.Update(gameTime);

            // iter counts buttons across all pages in level order (0 for level 1 … 59 for level
            // 60). Every button with iter below _unlockedLevels is toggled on. Example:
            // _unlockedLevels = 23 turns on all of page 1 plus levels 21–23.
            var iter = 0;
            foreach (var set in allLevelButtons)
            {
                foreach (var button in set)
                {
                    if (iter < _unlockedLevels)
                    {
                        // iter / 20 picks the page and iter % 20 the slot. With 20 buttons per
                        // page, this is the same button as the loop variable. Nothing here toggles
                        // a button off, so lowering the count later leaves those buttons on.
                        allLevelButtons[(iter / 20)][iter % 20].ToggleOn();
                    }
                    button.Update(gameTime);
                    iter++;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws back to front: the background blocks, the page arrows, the outer and inner panels,
        /// the bottom and level buttons, the title, and the tutorial on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            _backgroundFloatingBlocks.Draw(spriteBatch);

            // Opacity rises from 0 to 1 as transitionOffset falls from 30 to 0. For example,
            // transitionOffset 15 gives half opacity.
            var diff = MAX_TRANSITION_OFFSET - transitionOffset;
            var alpha = Color.White * (diff / MAX_TRANSITION_OFFSET);

            // Both arrows use the same oscillation value, added on the left and subtracted on the
            // right, so they bob in mirror image 30 px in from each edge.
            var osc = _osc.GetOscillation(5f);

            // The left arrow shows only when an earlier page exists. It is drawn at 70% of the
            // current fade and centred on its texture's midpoint.
            if (_selectedTier > 0)
                spriteBatch.Draw(_leftButton, new Vector2(30 + osc, (Resolution.VirtualHeight / 2f) * Resolution.VerticalOffsetScale), null, alpha * 0.7f, 0f,
                    new Vector2(_leftButton.Texture.Width / 2f, _leftButton.Texture.Height / 2f), 1f, SpriteEffects.None, 0f);
            // The right arrow shows only when a later page exists (index below 2).
            if (_selectedTier < allLevelButtons.Count - 1)
                spriteBatch.Draw(_rightButton, new Vector2(Resolution.VirtualWidth - 30 - osc, (Resolution.VirtualHeight / 2f) * Resolution.VerticalOffsetScale), null, alpha * 0.7f, 0f,
                    new Vector2(_rightButton.Texture.Width / 2f, _rightButton.Texture.Height / 2f), 1f, SpriteEffects.None, 0f);

            var mainPanelPadding = 10;
            // The inner panel is sized from one button width w: 5w + 66 wide and 4w + 60 tall. The
            // outer panel adds 30 in width.
            var innerPanelWidth = (5 * _button2.Width) + 66;
            var innerPanelHeight = (4 * _button2.Width) + 60;
            var panelWidth = innerPanelWidth + 30;
            var title = "LEVEL SELECT";
            // The outer panel's height covers the title line, the inner panel and the
            // bottom-button row, plus 40.
            var panelHeight = 40 + innerPanelHeight + _continueButton.Width + spriteFont.MeasureString(title).Y;


            // Both panels are centred horizontally and slide with half of transitionOffset (15 px
            // at the start). The inner panel also shares innerPanelYOffset with the button grid.
            PanelDrawer.DrawPanel(spriteBatch, mainPanelPadding, _backdrop, new Vector2(Resolution.VirtualWidth / 2f - (panelWidth / 2f), _verticalPos - (panelHeight / 2f) + transitionOffset * 0.5f), panelWidth, panelHeight, alpha);
            PanelDrawer.DrawPanel(spriteBatch, mainPanelPadding, _backdrop2, new Vector2(Resolution.VirtualWidth / 2f - (innerPanelWidth / 2f), _verticalPos - (innerPanelHeight / 2f) + transitionOffset * 0.5f + innerPanelYOffset), innerPanelWidth, innerPanelHeight, alpha);


            // The bottom buttons take the same half-offset slide as the panels. It is set just
            // before drawing, so it always matches this frame's transitionOffset.
            _continueButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            _exitButton.VerticalOffsetTransition = transitionOffset * 0.5f;
            _informationButton.VerticalOffsetTransition = transitionOffset * 0.5f;

            _continueButton.Draw(spriteBatch, alpha);
            _exitButton.Draw(spriteBatch, alpha);
            _informationButton.Draw(spriteBatch, alpha);

            // iter2 is the page index; it increments once per page, not per button.
            var iter2 = 0;
            foreach (var set in allLevelButtons)
            {
                foreach (var button in set)
                {
                    button.VerticalOffsetTransition = transitionOffset * 0.5f;
                    // Page n is drawn 600 * n - _offsetTransition px to the side. With the scroll
                    // at 600, page 1 sits in place, page 0 at -600 and page 2 at +600. All three
                    // pages are still drawn every frame.
                    button.HorizontalOffsetTransition = (_separatorDistance * iter2) - _offsetTransition;
                    button.Draw(spriteBatch, alpha);
                }

                iter2++;
            }

            // The title colour is scaled by the same fade factor as the panels.
            var titleColour = new Color(228, 215, 186) * (diff / MAX_TRANSITION_OFFSET);
            var titleOffset = -7;
            // titleOffset is subtracted, so the title is drawn 7 px below the panel's top edge. It
            // fades with the same factor as the panels.
            spriteBatch.DrawString(spriteFont, title, new Vector2(Resolution.VirtualWidth / 2f - spriteFont.MeasureString(title).X / 2f, _verticalPos - (panelHeight / 2f) - titleOffset + transitionOffset * 0.5f), titleColour, 0f, new Vector2(0f, 0f), 1f, SpriteEffects.None, 0f);

            // The tutorial overlay is drawn last so it sits above everything else on this screen.
            _tute.Draw(spriteBatch);

            base.Draw(gameTime);
        }
    }
}
