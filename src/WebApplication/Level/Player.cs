/*
 * Moves the Sokoban player one grid cell at a time, pushing crates, and animates each step by
 * growing a fractional offset between Location and NewLocation. Keyboard, mouse and touch handlers
 * all feed the same four trigger methods, which ignore input while an undo or a scripted solution
 * is running. Each recorded move goes on a stack that both undo and the idle facing direction
 * read. Solving first undoes the whole stack, then replays a digit string from LevelCandidates
 * through a queue, one move per finished step. Nothing moves until StartEntryTransition has run
 * and its fade-in countdown reaches zero; LoadContent must come before Update or Draw, because
 * both use the loaded animations.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Sokoban.WebApplication.Level
{
    public class Player
    {
        #region Fields

        /// <summary>
        /// Idle poses, shown when a step ends or is blocked; UpdateLastFacingDirection picks one
        /// from the top of _movesStack.
        /// </summary>
        private Animation _downAnimationIdle;
        private Animation _leftAnimationIdle;
        private Animation _rightAnimationIdle;
        private Animation _upAnimationIdle;

        /// <summary>
        /// Walking animations; an undo plays the one opposite to its direction of travel, so the
        /// player steps back still facing the way the undone move went.
        /// </summary>
        private Animation _downAnimation;
        private Animation _leftAnimation;
        private Animation _rightAnimation;
        private Animation _upAnimation;

        /// <summary>
        /// History of moves, newest on top. UndoMove pops it and UpdateLastFacingDirection peeks
        /// it. The move methods push once per step, except for reversed plain steps.
        /// </summary>
        private readonly Stack<PlayerMove> _movesStack = new Stack<PlayerMove>();
        /// <summary>
        /// Scripted moves waiting for RedoMove; while it holds anything, the input triggers do
        /// nothing.
        /// </summary>
        private readonly Queue<PlayerMove> _futureMoveQueue = new Queue<PlayerMove>();

        private AnimationPlayer _sprite;

        private readonly Level _level;
        /// <summary>
        /// Grid cell (X column, Y row) the player stands on. NewLocation differs from it only while
        /// a step is in progress, and Location catches up once MovementOffset passes one tile.
        /// </summary>
        public Point Location;
        public Point NewLocation;

        private readonly InputHandler _ih;
        /// <summary>
        /// Signed progress of the current step in tiles, running from 0 toward ±1; Draw multiplies
        /// it by Tile.VWidth to get pixels.
        /// </summary>
        public float MovementOffset;
        /// <summary>
        /// Length of one tile step in 1/60-second frames, kept independent of the real frame rate
        /// because Update scales by elapsed time.
        /// </summary>
        public const float MovementInFrames = 6;

        private MouseInputHandler _mih;

        private TouchInputHandler _tih;

        /// <summary>
        /// Set by UndoGame and cleared by Update once the history is empty; while it is set, Update
        /// undoes one move each time the previous step has finished.
        /// </summary>
        private bool _undoGame;
        /// <summary>
        /// Set by SolveGame; stays set through the undo phase and is cleared when the replay queue
        /// runs dry.
        /// </summary>
        private bool _solveGame;
        private readonly IconFadePrompter _rewindPrompter;
        private readonly IconFadePrompter _solvePrompter;


        /// <summary>
        /// canEnter enables drawing and the entry countdown; hasEntered turns true when TTL reaches
        /// zero and unlocks every move method.
        /// </summary>
        private bool canEnter;
        private bool hasEntered;
        /// <summary>
        /// Length of the entry transition in 1/60-second units; TTL counts down from it.
        /// </summary>
        private float maxTTL = 20;
        private float TTL;


        /// <summary>
        /// True from the moment a move sets NewLocation until Update snaps Location onto it.
        /// </summary>
        public bool IsMoving => NewLocation != Location;

        #endregion

        /// <summary>
        /// All three input sources are wired to the same triggers, so any of them issues identical
        /// moves. The player stays invisible and frozen until StartEntryTransition is called.
        /// </summary>
        public Player(Level level, Point location)
        {
            canEnter = false;
            hasEntered = false;
            _level = level;
            Location = location;
            NewLocation = Location;

            _mih = new MouseInputHandler(30);
            _mih.MoveLeftTrigger += MoveLeftTrigger;
            _mih.MoveRightTrigger += MoveRightTrigger;
            _mih.MoveUpTrigger += MoveUpTrigger;
            _mih.MoveDownTrigger += MoveDownTrigger;

            _tih = new TouchInputHandler(30);
            _tih.MoveLeftTrigger += MoveLeftTrigger;
            _tih.MoveRightTrigger += MoveRightTrigger;
            _tih.MoveUpTrigger += MoveUpTrigger;
            _tih.MoveDownTrigger += MoveDownTrigger;

            _ih = new InputHandler();
            _ih.OnLeftPress += MoveLeftTrigger;
            _ih.OnRightPress += MoveRightTrigger;
            _ih.OnUpPress += MoveUpTrigger;
            _ih.OnDownPress += MoveDownTrigger;

            _rewindPrompter = new IconFadePrompter("rewind");
            _solvePrompter = new IconFadePrompter("next");
        }

        public void Update(GameTime gameTime)
        {
            // Counts TTL down in 1/60-second units, so at 60 fps each frame removes 1 and the
            // default 20 lasts about a third of a second. The clamp keeps the fade and scale in
            // Draw from overshooting.
            if (canEnter && !hasEntered)
            {
                TTL -= (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
                TTL = Math.Max(0f, TTL);

                hasEntered = TTL <= 0;
            }

            _rewindPrompter.Update(gameTime);
            _solvePrompter.Update(gameTime);

            // Replay runs only after any undo has finished. RedoMove does nothing while a step or
            // tile is still moving, so one queued move starts per completed step.
            if (_solveGame && !_undoGame)
            {
                RedoMove();
                // Checked right after dequeuing, so the flag drops as soon as the last move starts
                // rather than when it ends.
                if (_futureMoveQueue.Count == 0)
                {
                    _solveGame = false;
                }
            }

            // Uses the same throttling as replay: UndoMove returns without popping while anything
            // is moving.
            if (_undoGame)
            {
                UndoMove();
                if (_movesStack.Count == 0)
                {
                    _undoGame = false;
                    // The undo phase of a solve is over and the board is back at its start, so the
                    // stored solution can be replayed from there.
                    if (_solveGame)
                    {
                        // undo done, now solve the game

                        // get solution from level candidates
                        _solvePrompter.Reset();
                        _rewindPrompter.Stop();
                        var levelSolution = LevelCandidates.GetLevelSolution(_level.LevelNumber);
                        foreach (var move in levelSolution)
                        {
                            // Each character is a digit turned into a PlayerMove by subtracting
                            // '0'; for example '3' becomes 3, which is Left. Values outside 1–4
                            // are dropped when RedoMove dequeues them.
                            _futureMoveQueue.Enqueue((PlayerMove)(move - '0'));
                        }
                    }
                }
            }

            _sprite.Update(gameTime);
            _mih.Update();
            _tih.Update();

            if (IsMoving)
            {
                // With VWidth 45 over 6 frames, each frame moves 7.5 pixels. At 60 fps that adds
                // 7.5/45 = 1/6 tile per frame, times the direction sign, and the step ends on the
                // first frame the total exceeds 1.
                float speedPerFrame = Tile.VWidth / MovementInFrames;
                float frameOffset = (float)gameTime.ElapsedGameTime.TotalSeconds * 60;
                // The sign of the changing coordinate gives the direction: +1 for right or down,
                // −1 for left or up.
                var lateralShift = (Location.X != NewLocation.X) ?
                                        NewLocation.X - Location.X : //Left/right movement
                                        NewLocation.Y - Location.Y;  //Up/down
                MovementOffset += frameOffset * speedPerFrame / Tile.VWidth * lateralShift;
                if (Math.Abs(MovementOffset) > 1)
                {
                    // Reads the move just pushed, or the entry left on top after an undo pop, to
                    // choose the idle pose before arriving.
                    UpdateLastFacingDirection();
                    Location = NewLocation;
                    MovementOffset = 0;
                }
            }

            // Updated after the step logic. If this handler raises its events during Update, a key
            // press can start the next step in the same frame the previous one ends.
            _ih.Update();
        }

        /// <summary>
        /// Ignored during a solve so the two sequences cannot interleave; the undoing itself
        /// happens one move per finished step in Update.
        /// </summary>
        public void UndoGame()
        {
            if (_solveGame)
            {
                return;
            }
            _undoGame = true;
            _rewindPrompter.Reset();
        }

        /// <summary>
        /// Starts with an undo so the board is rewound before Update loads the solution. A second
        /// call while solving changes nothing, because UndoGame returns early and the flag is
        /// already set.
        /// </summary>
        public void SolveGame()
        {
            UndoGame();
            _solveGame = true;
        }

        /// <summary>
        /// Replays one queued move as if it were typed. It therefore records history and pushes
        /// crates through the normal move methods, and it waits while the player or a tile is
        /// moving or before entry.
        /// </summary>
        public void RedoMove()
        {
            if (IsMoving || _level.IsTileMoving || !hasEntered)
            {
                return;
            }

            if (_futureMoveQueue.Count == 0)
            {
                return;
            }

            var move = _futureMoveQueue.Dequeue();
            switch (move)
            {
                case PlayerMove.Up:
                    MoveUp();
                    break;
                case PlayerMove.Down:
                    MoveDown();
                    break;
                case PlayerMove.Left:
                    MoveLeft();
                    break;
                case PlayerMove.Right:
                    MoveRight();
                    break;
                // A value outside 1–4 is consumed and skipped.
                default:
                    return;
            }
        }

        /// <summary>
        /// Reverses the newest history entry. The opposite move runs with reverseAnimation, so the
        /// plain-step branch neither records it nor turns the player around.
        /// </summary>
        public void UndoMove()
        {
            if (IsMoving || _level.IsTileMoving || !hasEntered)
            {
                return;
            }

            if (_movesStack.Count == 0)
            {
                return;
            }

            // shift is the direction the crate is pulled back: from its current cell toward the
            // player's cell.
            var lastMove = _movesStack.Pop();
            var shift = new Point(0, 0);

            switch (lastMove)
            {
                case PlayerMove.Up:
                    MoveDown(true);
                    return;

                case PlayerMove.Down:
                    MoveUp(true);
                    return;

                case PlayerMove.Left:
                    MoveRight(true);
                    return;

                case PlayerMove.Right:
                    MoveLeft(true);
                    return;

                // The opposite move only sets NewLocation, so Location is still the player's cell
                // and Location - shift is the crate beside it. Example: after LeftWithBlock from
                // (5,3), the player is at (4,3) and the crate at (3,3); MoveTile shifts the crate
                // by (1,0) to (4,3) while the player walks to (5,3).
                case PlayerMove.LeftWithBlock:
                    MoveRight(true);
                    shift = new Point(1, 0);
                    _level.MoveTile(Location - shift, shift);
                    break;
                case PlayerMove.RightWithBlock:
                    MoveLeft(true);
                    shift = new Point(-1, 0);
                    _level.MoveTile(Location - shift, shift);
                    break;
                case PlayerMove.UpWithBlock:
                    MoveDown(true);
                    shift = new Point(0, 1);
                    _level.MoveTile(Location - shift, shift);
                    break;
                case PlayerMove.DownWithBlock:
                    MoveUp(true);
                    shift = new Point(0, -1);
                    _level.MoveTile(Location - shift, shift);
                    break;
            }
        }

        /// <summary>
        /// With no history the player faces down, matching the pose LoadContent sets.
        /// </summary>
        private void UpdateLastFacingDirection()
        {
            if (_movesStack.Count == 0)
            {
                _sprite.PlayAnimation(_downAnimationIdle);
                return;
            }

            var lastMove = _movesStack.Peek();
            switch (lastMove)
            {
                case PlayerMove.Up:
                case PlayerMove.UpWithBlock:
                    _sprite.PlayAnimation(_upAnimationIdle);
                    break;
                case PlayerMove.Down:
                case PlayerMove.DownWithBlock:
                    _sprite.PlayAnimation(_downAnimationIdle);
                    break;
                case PlayerMove.Left:
                case PlayerMove.LeftWithBlock:
                    _sprite.PlayAnimation(_leftAnimationIdle);
                    break;
                case PlayerMove.Right:
                case PlayerMove.RightWithBlock:
                    _sprite.PlayAnimation(_rightAnimationIdle);
                    break;
            }
        }

        /// <summary>
        /// Input is dropped while undoing or while replay moves remain queued; the same guard
        /// appears in all four triggers.
        /// </summary>
        private void MoveLeftTrigger()
        {
            if (_undoGame || _futureMoveQueue.Count > 0)
            {
                return;
            }

            MoveLeft();
        }

        private void MoveRightTrigger()
        {
            if (_undoGame || _futureMoveQueue.Count > 0)
            {
                return;
            }

            MoveRight();
        }

        private void MoveUpTrigger()
        {
            if (_undoGame || _futureMoveQueue.Count > 0)
            {
                return;
            }

            MoveUp();
        }

        private void MoveDownTrigger()
        {
            if (_undoGame || _futureMoveQueue.Count > 0)
            {
                return;
            }

            MoveDown();
        }

        /// <summary>
        /// Reads the cell above (the grid is indexed [row, column]) and, if it holds a crate, the
        /// cell beyond. These cells are read without bounds checks, so the grid must reach that
        /// far.
        /// </summary>
        private void MoveUp(bool reverseAnimation = false)
        {
            if (IsMoving || _level.IsTileMoving || !hasEntered)
            {
                return;
            }

            var shift = new Point(0, -1);
            TileType collisionTile = _level.CollisionTiles[Location.Y + shift.Y, Location.X + shift.X].TileType;
            // A crate moves only into a cell that holds neither a crate nor a wall; otherwise the
            // player just turns to face it.
            if (collisionTile == TileType.Crate)
            {
                var nextCollisionTile = _level.CollisionTiles[Location.Y + shift.Y + shift.Y, Location.X + shift.X + shift.X];
                if (nextCollisionTile.TileType == TileType.Crate || nextCollisionTile.TileType == TileType.Wall)
                {
                    _sprite.PlayAnimation(_upAnimationIdle);
                }
                else
                {
                    // This branch ignores reverseAnimation and always records the push.
                    _movesStack.Push(PlayerMove.UpWithBlock);
                    _sprite.PlayAnimation(_upAnimation);
                    NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
                    // The crate sits at NewLocation, so MoveTile gets that cell and moves the
                    // crate one more cell along shift.
                    _level.MoveTile(NewLocation, shift);
                }
            }
            else if (collisionTile == TileType.Wall)
            {
                _sprite.PlayAnimation(_upAnimationIdle);
            }
            else
            {
                // Any other tile type (ground, empty, crate goal) is walkable. A reversed step
                // plays the opposite walk animation and is not recorded.
                if (reverseAnimation)
                {
                    _sprite.PlayAnimation(_downAnimation);
                }
                else
                {
                    _movesStack.Push(PlayerMove.Up);
                    _sprite.PlayAnimation(_upAnimation);
                }

                NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
            }
        }

        /// <summary>
        /// Same rules as MoveUp, with shift (0,1).
        /// </summary>
        private void MoveDown(bool reverseAnimation = false)
        {
            if (IsMoving || _level.IsTileMoving || !hasEntered)
            {
                return;
            }

            var shift = new Point(0, 1);
            TileType collisionTile = _level.CollisionTiles[Location.Y + shift.Y, Location.X + shift.X].TileType;
            if (collisionTile == TileType.Crate)
            {
                var nextCollisionTile = _level.CollisionTiles[Location.Y + shift.Y + shift.Y, Location.X + shift.X + shift.X];
                if (nextCollisionTile.TileType == TileType.Crate || nextCollisionTile.TileType == TileType.Wall)
                {
                    _sprite.PlayAnimation(_downAnimationIdle);
                }
                else
                {
                    _movesStack.Push(PlayerMove.DownWithBlock);
                    _sprite.PlayAnimation(_downAnimation);
                    NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
                    _level.MoveTile(NewLocation, shift);
                }
            }
            else if (collisionTile == TileType.Wall)
            {
                _sprite.PlayAnimation(_downAnimationIdle);
            }
            else
            {
                if (reverseAnimation)
                {
                    _sprite.PlayAnimation(_upAnimation);
                }
                else
                {
                    _movesStack.Push(PlayerMove.Down);
                    _sprite.PlayAnimation(_downAnimation);
                }

                NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
            }
        }

        /// <summary>
        /// Same rules as MoveUp, with shift (-1,0).
        /// </summary>
        private void MoveLeft(bool reverseAnimation = false)
        {
            if (IsMoving || _level.IsTileMoving || !hasEntered)
            {
                return;
            }

            var shift = new Point(-1, 0);
            var collisionTile = _level.CollisionTiles[Location.Y + shift.Y, Location.X + shift.X].TileType;
            if (collisionTile == TileType.Crate)
            {
                var nextCollisionTile = _level.CollisionTiles[Location.Y + shift.Y + shift.Y, Location.X + shift.X + shift.X];
                if (nextCollisionTile.TileType == TileType.Crate || nextCollisionTile.TileType == TileType.Wall)
                {
                    _sprite.PlayAnimation(_leftAnimationIdle);
                }
                else
                {
                    _movesStack.Push(PlayerMove.LeftWithBlock);
                    _sprite.PlayAnimation(_leftAnimation);
                    NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
                    _level.MoveTile(NewLocation, shift);
                }
            }
            else if (collisionTile == TileType.Wall)
            {
                _sprite.PlayAnimation(_leftAnimationIdle);
            }
            else
            {
                if (reverseAnimation)
                {
                    _sprite.PlayAnimation(_rightAnimation);
                }
                else
                {
                    _movesStack.Push(PlayerMove.Left);
                    _sprite.PlayAnimation(_leftAnimation);
                }
                NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
            }
        }

        /// <summary>
        /// Same rules as MoveUp, with shift (1,0).
        /// </summary>
        private void MoveRight(bool reverseAnimation = false)
        {
            if (IsMoving || _level.IsTileMoving || !hasEntered)
            {
                return;
            }

            var shift = new Point(1, 0);
            var collisionTile = _level.CollisionTiles[Location.Y + shift.Y, Location.X + shift.X].TileType;
            if (collisionTile == TileType.Crate)
            {
                var nextCollisionTile = _level.CollisionTiles[Location.Y + shift.Y + shift.Y, Location.X + shift.X + shift.X];
                if (nextCollisionTile.TileType == TileType.Crate || nextCollisionTile.TileType == TileType.Wall)
                {
                    _sprite.PlayAnimation(_rightAnimationIdle);
                }
                else
                {
                    _movesStack.Push(PlayerMove.RightWithBlock);
                    _sprite.PlayAnimation(_rightAnimation);
                    NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
                    _level.MoveTile(NewLocation, shift);
                }
            }
            else if (collisionTile == TileType.Wall)
            {
                _sprite.PlayAnimation(_rightAnimationIdle);
            }
            else
            {
                if (reverseAnimation)
                {
                    _sprite.PlayAnimation(_leftAnimation);
                }
                else
                {
                    _movesStack.Push(PlayerMove.Right);
                    _sprite.PlayAnimation(_rightAnimation);
                }
                NewLocation = new Point(Location.X + shift.X, Location.Y + shift.Y);
            }
        }

        public void LoadContent(ContentManager content)
        {
            ContentManager2 content2 = new ContentManager2(content);
            _rewindPrompter.LoadContent(content);
            _solvePrompter.LoadContent(content);
            // Walking animations use 0.01 s per frame, idle poses 0.1 s.
            float frameTime = 0.01f;
            _upAnimation = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerUp"), frameTime, true);
            _upAnimationIdle = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerUpIdle"), 0.1f, false);
            _downAnimation = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerDown"), frameTime, true);
            _downAnimationIdle = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerDownIdle"), 0.1f, false);
            _leftAnimation = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerLeft"), frameTime, true);
            _leftAnimationIdle = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerLeftIdle"), 0.1f, false);
            _rightAnimation = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerRight"), frameTime, true);
            _rightAnimationIdle = new Animation(content2.Load<Texture2D>("Assets/sokoban/PlayerAnimation/playerRightIdle"), 0.1f, false);

            // Initial pose, matching the empty-history case in UpdateLastFacingDirection.
            _sprite.PlayAnimation(_downAnimationIdle);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // resOffset centres the grid. For a 10-tile-wide level, X is VirtualWidth/2 − 225 +
            // 22.5, where 22.5 is half a tile. Y is also scaled by VerticalOffsetScale and lowered
            // by 40.
            var overallVerticalOffset = 40f;
            var resOffset = new Vector2(
                Resolution.VirtualWidth / 2f - Tile.VWidth * _level.LevelWidthInTiles / 2f + Tile.VWidth / 2f,
                Resolution.VirtualHeight / 2f * Resolution.VerticalOffsetScale - Tile.VHeight * _level.LevelHeightInTiles / 2f + Tile.VHeight / 2f + overallVerticalOffset);


            float xOffset = 0;
            float yOffset = 0;

            // The offset applies only along the axis that is changing. Tile.VWidth serves both
            // axes because VHeight equals it.
            if (IsMoving)
            {
                if (Location.X != NewLocation.X)
                {
                    xOffset = MovementOffset * Tile.VWidth;
                }
                else
                {
                    yOffset = MovementOffset * Tile.VWidth;
                }
            }

            // The player is drawn only after StartEntryTransition.
            if (canEnter)
            {
                // Alpha rises from 0 to 1 as TTL falls; for example, TTL 15 gives 0.25. Scale
                // starts 1.5 above the tile-fitting factor VWidth/FrameWidth and shrinks to it,
                // reaching +0.75 at TTL 10.
                var color = Color.White * ((maxTTL - TTL) / maxTTL);
                _sprite.Draw(spriteBatch, new Vector2(resOffset.X + Tile.VWidth * Location.X + xOffset, resOffset.Y + Tile.VHeight * Location.Y + yOffset),
                                            SpriteEffects.None, color,
                                            new Vector2((float)Tile.VWidth / _downAnimationIdle.FrameWidth + 1.5f * TTL / maxTTL,
                                                        (float)Tile.VWidth / _downAnimationIdle.FrameWidth + 1.5f * TTL / maxTTL),
                                            0f, -1f);
            }

            _rewindPrompter.Draw(spriteBatch);
            _solvePrompter.Draw(spriteBatch);

        }

        /// <summary>
        /// Starts the fade-in countdown; moves stay locked until Update brings TTL to 0.
        /// </summary>
        public void StartEntryTransition()
        {
            canEnter = true;
            TTL = maxTTL;
        }
    }
}
