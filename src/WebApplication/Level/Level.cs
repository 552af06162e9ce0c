/*
 * Runs one Sokoban board. LoadContent reads the level string into a collision grid of walls and
 * crates, a separate goal grid and a ground mask, and it creates the player at the '@' cell. Each
 * Update checks whether every goal holds a crate, slides a pushed crate between cells, reveals
 * ground cells one by one and then updates the player. Draw paints all ground first, then goals,
 * walls and crates with any entry fade and push offset, then the player and the level label.
 * MoveTile starts a crate slide, and Update commits the grid change when the slide completes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
namespace Sokoban.WebApplication.Level
{
    public class Level
    {
        // Physical structure of the level.
        private bool playerTransitionStarted;

        /// <summary>
        /// Per cell, whether its entry transition has begun; Draw skips cells until it has.
        /// </summary>
        private bool[,] _transitionTracker;
        /// <summary>
        /// Per cell, the remaining entry ticks, counting down from maxTTLTile to 0; Draw turns this
        /// into a fade-in and a vertical offset in pixels.
        /// </summary>
        private float[,] _transitionTrackerTTL;

        /// <summary>
        /// Walls, crates and other non-goal tiles, indexed [row, column]. Goal cells live in
        /// _goalTiles, so a crate can stand on one.
        /// </summary>
        public Tile[,] CollisionTiles;
        private Tile[,] _goalTiles;

        /// <summary>
        /// True for each cell whose level character is not Empty; only these cells get a ground
        /// texture and a staggered entry.
        /// </summary>
        private bool[,] _groundTiles;
        /// <summary>
        /// Holds the crate-on-goal texture under TileType.Crate, which Draw swaps in when a crate
        /// stands on a goal.
        /// </summary>
        private Dictionary<TileType, Texture2D2> _activeCrates;

        private Texture2D2 _groundTexture;
        private Texture2D2 _goalOverlayTexture;

        /// <summary>
        /// Progress of the current crate slide as a fraction of a tile, signed by direction; Update
        /// resets it to 0 when the slide completes.
        /// </summary>
        public float MovementOffset;

        public int LevelWidthInTiles => CollisionTiles.GetLength(1);
        public int LevelHeightInTiles => CollisionTiles.GetLength(0);

        public int LevelNumber { get; set; }

        public Player Player { get; private set; }

        /// <summary>
        /// A crate slide runs from Location toward NewLocation until Update makes them equal.
        /// </summary>
        public bool IsTileMoving => !NewLocation.Equals(Location);
        public Point Location;
        public Point NewLocation;

        /// <summary>
        /// The grid changes only when Update finishes the slide. A call made while a slide is
        /// running replaces its endpoints.
        /// </summary>
        public void MoveTile(Point location, Point move)
        {
            if (Options.Sound) {
                _crateMoveSound.Play();
            }
            Location    = location;
            NewLocation = location + move;
        }

        /// <summary>
        /// Ticks (1/60 s) between the start of one ground cell's reveal and the next.
        /// </summary>
        float maxTTL = 2f;
        /// <summary>
        /// Ticks each revealed cell takes to fade in; this is also its starting offset in pixels.
        /// </summary>
        float maxTTLTile = 20f;
        /// <summary>
        /// Countdown until the next cell may start its reveal.
        /// </summary>
        float TTL;

        /// <summary>
        /// Level Complete event handler
        /// </summary>
        public event InputEventWithInt OnLevelComplete = (int i) => { };

        /// <summary>
        /// Constructs a new level.
        /// </summary>
        /// <param name="levelNumber">
        /// The number of the level to load.
        /// </param>
        public Level(int levelNumber)
        {
            // Only the number is stored here; the grids and the Player exist after LoadContent,
            // which must run before Update or Draw.
            LevelNumber = levelNumber;
        }

        /// <summary>
        /// Draws everything in the level.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            int topOffset = 40;//Actually from the bottom. The hud/menu bar at the bottom being 40 pixels

            // Center of cell (0,0): the grid is centered on the virtual screen, half a tile is
            // added because textures are drawn about their center, and everything shifts down by
            // topOffset. For example, 8 columns give X = VirtualWidth/2 - 4*VWidth + VWidth/2.
            var Start = new Vector2(Resolution.VirtualWidth / 2f - Tile.VWidth * CollisionTiles.GetLength(1) / 2f + Tile.VWidth / 2f,
                Resolution.VirtualHeight / 2f*Resolution.VerticalOffsetScale - Tile.VHeight * CollisionTiles.GetLength(0) / 2f + Tile.VHeight / 2f + topOffset);

            // Ground is drawn in its own pass so that every floor sprite lies beneath every goal,
            // wall and crate.
            for (var x = 0; x < CollisionTiles.GetLength(1); x++)
            {
                for (var y = 0; y < CollisionTiles.GetLength(0); y++)
                {
                    if (_transitionTracker[y, x])
                    {
                        var alpha = 1f;
                        float offset = 0;
                        if (_transitionTrackerTTL[y, x] > 0)
                        {
                            // A cell that has just started (TTL 20) is transparent and 20 pixels
                            // lower; at TTL 10 it is half opaque and 10 pixels lower; at 0 it is
                            // opaque and in place.
                            alpha = (maxTTLTile - _transitionTrackerTTL[y, x]) / maxTTLTile;
                            offset = _transitionTrackerTTL[y, x];
                        }

                        if (_groundTiles[y, x])
                            spriteBatch.Draw(_groundTexture, new Vector2(Start.X + Tile.VWidth * x, Start.Y + Tile.VHeight * y + offset), null, Color.White * alpha, 0.0f, new Vector2(_groundTexture.Texture.Width / 2f, _groundTexture.Texture.Height / 2f), (float)Tile.VWidth / _groundTexture.Width, SpriteEffects.None, 0);

                    }

                }
            }
            // Second pass, after the full floor: goals with their overlay, then walls and crates.
            for (var x = 0; x < CollisionTiles.GetLength(1); x++)
            {
                for (var y = 0; y < CollisionTiles.GetLength(0); y++)
                {
                    if (_transitionTracker[y, x])
                    {
                        var alpha = 1f;
                        float offset = 0;
                        if (_transitionTrackerTTL[y, x] > 0)
                        {
                            alpha = (maxTTLTile - _transitionTrackerTTL[y, x]) / maxTTLTile;
                            offset = _transitionTrackerTTL[y, x];
                        }


                        // The goal tile is drawn in place, while its overlay, like walls and
                        // crates, starts offset pixels above and settles down as ground rises from
                        // below.
                        if (_goalTiles[y, x].Texture != null)
                        {
                            var tex = _goalTiles[y, x].Texture;
                            spriteBatch.Draw(tex, new Vector2(Start.X + Tile.VWidth * x, Start.Y + Tile.VHeight * y), null, Color.White*alpha, 0.0f, new Vector2(tex.Texture.Width / 2f, tex.Texture.Height / 2f), (float)Tile.VWidth / tex.Width, SpriteEffects.None, 0);

                            spriteBatch.Draw(_goalOverlayTexture, new Vector2(Start.X + Tile.VWidth * x , Start.Y + Tile.VHeight * y  - offset),
                                null, Color.White * alpha, 0.0f, new Vector2(_goalOverlayTexture.Texture.Width / 2.0f, _goalOverlayTexture.Texture.Height / 2.0f), (float)Tile.VWidth / _goalOverlayTexture.Width, SpriteEffects.None, 0);
                        }
                        if (CollisionTiles[y, x].Texture != null)
                        {
                            var offsetX = 0f;
                            var offsetY = 0f;
                            // Only the crate at the slide's source cell is shifted. MovementOffset
                            // is a fraction of a tile, so 0.5 on a move to the right draws the
                            // crate half a tile to the right.
                            if (CollisionTiles[y, x].TileType == TileType.Crate &&
                                IsTileMoving &&
                                Location == new Point(x, y))
                            {
                                if (Location.X != NewLocation.X)
                                {
                                    offsetX = MovementOffset * Tile.VWidth;
                                }
                                else
                                {
                                    offsetY = MovementOffset * Tile.VWidth;
                                }
                            }
                            var tex = CollisionTiles[y, x].Texture;
                            // A crate standing on a goal uses the active-crate texture instead of
                            // its own.
                            if (CollisionTiles[y, x].TileType == TileType.Crate && _goalTiles[y, x].Texture != null)
                            {
                                tex = _activeCrates[CollisionTiles[y, x].TileType];
                            }
                            spriteBatch.Draw(tex, new Vector2(Start.X + Tile.VWidth * x + offsetX, Start.Y + Tile.VHeight * y + offsetY - offset),
                                null, Color.White * alpha, 0.0f, new Vector2(tex.Texture.Width / 2.0f, tex.Texture.Height / 2.0f), (float)Tile.VWidth / tex.Width, SpriteEffects.None, 0);
                        }
                    }
                }
            }
            // The player and the label are drawn last so they cover the board.
            Player.Draw(spriteBatch);
            DrawText(spriteBatch);
        }

        private void DrawText(SpriteBatch spriteBatch)
        {
            // Draw the level number.
            var backColor = new Color(219, 219, 219);
            var foreColor = new Color(64, 64, 64);
            var levelText = "LEVEL " + LevelNumber.ToString();
            int y0 = 15;
            var TopOfHUD = Resolution.VirtualHeight / 2f*Resolution.VerticalOffsetScale - (285-y0);
            var position = new Vector2(205f - spriteFont.MeasureString(levelText).X / 2.0f, spriteFont.MeasureString(levelText).Y / 2.0f + TopOfHUD-12);
            // Drawn twice: a dark copy offset by 2 pixels serves as a shadow, then the light text
            // goes on top.
            spriteBatch.DrawString(spriteFont, levelText, position+new Vector2(2,2), foreColor, 0.0f, new Vector2(0f, 0f), 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(spriteFont, levelText, position, backColor, 0.0f, new Vector2(0f, 0f), 1.0f, SpriteEffects.None, 0.0f);
        }

        private bool _levelComplete;
        private SoundEffect _successSound;
        private SoundEffect _crateMoveSound;

        /// <summary>
        /// Updates all objects in the level: completion check, crate movement,
        /// entry transitions and the player.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Check whether every goal holds a crate
            CheckIsLevelComplete();

            // update our tiles
            if (IsTileMoving)
            {
                // The slide advances by about 1/MovementInFrames of a tile per 60 Hz tick, scaled
                // by real elapsed time. Dim gives the direction along the moving axis: -1 for a
                // one-cell move left or up, +1 for right or down.
                var moveRate = Tile.VWidth / Player.MovementInFrames;
                var UpdateRateScale = (float)gameTime.ElapsedGameTime.TotalSeconds * 60.0f;
                var Dim = NewLocation.X != Location.X ? NewLocation.X - Location.X : NewLocation.Y - Location.Y;
                MovementOffset += UpdateRateScale * moveRate / Tile.VWidth * Dim;
                // Once the offset passes one tile in either direction, the crate (if the source
                // cell still holds one) moves in the grid, the slide ends and the offset is
                // cleared for the next MoveTile.
                if (Math.Abs(MovementOffset) > 1)
                {
                    if (CollisionTiles[Location.Y, Location.X].TileType == TileType.Crate)
                    {
                        var oldTile = CollisionTiles[Location.Y, Location.X];
                        // The vacated cell becomes Empty with no texture, so only its ground
                        // shows.
                        CollisionTiles[Location.Y, Location.X] = new Tile(null, TileType.Empty);
                        CollisionTiles[NewLocation.Y, NewLocation.X] = oldTile;
                    }
                    Location = NewLocation;
                    MovementOffset = 0.0f;
                }
            }
            UpdateTransitions(gameTime);
            // Let the player move.
            Player.Update(gameTime);
        }
        private void CheckIsLevelComplete()
        {
            // Completion is latched, so the success sound and OnLevelComplete fire once per load;
            // LoadTiles clears the flag.
            if(_levelComplete){return;}

            for (var i = 0; i < CollisionTiles.GetLength(0); i++)
            {
                for (var j = 0; j < CollisionTiles.GetLength(1); j++)
                {
                    // Any goal without a crate ends the check early. A level with no goal cells
                    // counts as complete at once.
                    if (_goalTiles[i, j].TileType == TileType.CrateGoal)
                        if (CollisionTiles[i,j].TileType != TileType.Crate)
                            return;
                }
            }
            if (Options.Sound) {
                _successSound.Play();
            }
            _levelComplete = true;
            OnLevelComplete(LevelNumber);
        }

        private void UpdateTransitions(GameTime gameTime)
        {
            // Timers count 60 Hz ticks: each update subtracts 1 at 60 fps or 2 at 30 fps, and all
            // timers are floored at 0.
            TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds*60.0f;

            TTL = Math.Max(0, TTL);
            for (var i = 0; i < CollisionTiles.GetLength(0); i++)
            {
                for (var j = 0; j < CollisionTiles.GetLength(1); j++)
                {
                    _transitionTrackerTTL[i, j] -= (float)gameTime.ElapsedGameTime.TotalSeconds*60.0f;
                    _transitionTrackerTTL[i, j] = Math.Max(0, _transitionTrackerTTL[i, j]);
                }
            }
            // When the countdown expires, cells are scanned row by row. Cells that are not ground
            // are marked revealed at once; the first unrevealed ground cell starts its 20-tick
            // fade, resets the countdown to 2 ticks and ends the scan, so floor appears one cell
            // every 2 ticks.
            if (TTL == 0)
            {
                for (var i = 0; i < CollisionTiles.GetLength(0); i++)
                {
                    for (var j = 0; j < CollisionTiles.GetLength(1); j++)
                    {

                        // The player's entry transition starts once, when a scan first reaches the
                        // player's cell.
                        if (!playerTransitionStarted)
                        {
                            if (Player.Location.X == j && Player.Location.Y == i)
                            {
                                playerTransitionStarted = true;
                                Player.StartEntryTransition();
                            }
                        }
                        if (!_transitionTracker[i, j])
                        {
                            if (!_groundTiles[i, j])
                            {
                                _transitionTracker[i, j] = true;
                                continue;
                            }


                            TTL = maxTTL;
                            _transitionTrackerTTL[i, j] = maxTTLTile;
                            _transitionTracker[i, j] = true;

                            return;
                        }
                    }
                }
            }
        }

        private SpriteFont2 spriteFont;
        /// <summary>
        /// Loads all the level resources.
        /// </summary>
        public void LoadContent(ContentManager content)
        {

            // Create the textures.
            ContentManager2 cm = new ContentManager2(content);
            ContentManager3 cm2 = new ContentManager3(content);
            _successSound = content.Load<SoundEffect>("Audio/app_alert_tone_007");
            _crateMoveSound = content.Load<SoundEffect>("Audio/zapsplat_foley_footstep_single_barefoot_scuff_carpet_hollow_floor_002_25292");
            // The ground texture follows the theme of this level number.
            _groundTexture = cm.Load<Texture2D>(LevelThemes.GetGround(LevelNumber));
            _goalOverlayTexture = cm.Load<Texture2D>("Assets/sokoban/Environment/environment_16");
            spriteFont = cm2.Load<SpriteFont>("Roboto-Bold38");
            // Tiles load last; loading them also creates the Player.
            LoadTiles(content);
        }
        private void LoadTiles(ContentManager content)
        {
            // Clearing these flags lets a reloaded level replay the player entry and fire
            // completion again.
            playerTransitionStarted = false;
            _levelComplete = false;
            LoadLevelData(content);
        }

        private void LoadLevelData(ContentManager content)
        {
            // Line breaks are dropped and commas separate rows, so "111,1@1,111" gives a 3 by 3
            // grid; commas at either end are trimmed so no empty row appears. The width comes from
            // the first row, and each row is indexed up to that width.
            var lines = LevelCandidates.GetLevel(LevelNumber)
                .Replace("\r", "")
                .Replace("\n", "")
                .Trim(',')
                .Split(',');
            var width = lines[0].Length;

            // Allocate the tile grid.
            CollisionTiles = new Tile[lines.Length, width];
            _goalTiles = new Tile[lines.Length, width];
            _groundTiles = new bool[lines.Length, width];
            _transitionTracker = new bool[lines.Length, width];
            _transitionTrackerTTL = new float[lines.Length, width];
            _activeCrates = new Dictionary<TileType, Texture2D2>();
            // Loop over every tile position,
            for (var x = 0; x < width; x++)
            {
                // Cells are visited column by column; the grids are indexed [row, column].
                for (var y = 0; y < lines.Length; y++)
                {
                    // to load each tile.

                    var WorldTile = LoadTile(lines[y][x], x, y, content);
                    // A goal goes only into _goalTiles; the collision cell at that spot keeps the
                    // array's default value.
                    if (WorldTile.TileType == TileType.CrateGoal)
                    {
                        _goalTiles[y, x] = WorldTile;
                    }
                    else
                    {
                        CollisionTiles[y, x] = WorldTile;
                    }
                    // Every non-Empty cell, including walls, goals and the player start, gets
                    // ground and an entry transition.
                    if (WorldTile.TileType != TileType.Empty)
                    {
                        _groundTiles[y, x] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Loads an individual tile's appearance and behavior.
        /// </summary>
        /// <param name="tileType">
        /// The character loaded from the structure file which
        /// indicates what should be loaded.
        /// </param>
        /// <param name="i">
        /// An x value which represents what column the tile was loaded from the data file
        /// </param>
        /// <param name="j">
        /// An y value which represents what row the tile was loaded from the data file
        /// </param>
        /// <returns>The loaded tile.</returns>
        private Tile LoadTile(char tileType, int i, int j, ContentManager content)
        {
            Texture2D2 texture = null;
            ContentManager2 cm = new ContentManager2(content);
            int tileNumber;
            // Digit characters map straight to TileType values. Only wall, crate and goal get a
            // themed texture; other digits give a tile with no texture.
            if (int.TryParse(tileType.ToString(), out tileNumber))
            {
                var t = (TileType)tileNumber;
                switch (t)
                {
                    case TileType.Wall:
                        texture = cm.Load<Texture2D>(LevelThemes.GetWall(LevelNumber));
                        break;
                    case TileType.Crate:
                        texture = cm.Load<Texture2D>(LevelThemes.GetCrate(LevelNumber, false));
                        break;
                    case TileType.CrateGoal:
                        texture = cm.Load<Texture2D>(LevelThemes.GetGoal(LevelNumber));
                        break;
                }

                // The active-crate texture is loaded again for each digit cell, overwriting the
                // same dictionary entry.
                _activeCrates[TileType.Crate] = cm.Load<Texture2D>(LevelThemes.GetCrate(LevelNumber, true));
                return new Tile(texture, t);
            }
            if (tileType.Equals('@'))
            {
                // The player's start position is a ground tile; the player itself is created here
                Player = new Player(this,new Point(i, j));
                // The player is placed at (column, row). If several '@' appear, the last one
                // visited replaces the player.
                Player.LoadContent(content);
                return new Tile(null, TileType.Ground);
            }
            // Unknown tile type character
            return new Tile(null, TileType.Empty);
            
        }

        /// <summary>
        /// Handles an event that carries a level number.
        /// </summary>
        /// <param name="levelNumber"></param>
        public delegate void InputEventWithInt(int levelNumber);
    }
}
