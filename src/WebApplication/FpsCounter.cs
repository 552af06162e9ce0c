/*
 * Counts the frames drawn in each second of game time. Draw adds one per frame, and Update
 * publishes the count as Fps once more than a second has passed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication
{

  public class FpsCounter
	{
    TimeSpan _elapsedTime = TimeSpan.Zero;
    int _frameCounter;

    public int Fps { get; private set; }

    public void Update(GameTime gameTime)
		{
      _elapsedTime += gameTime.ElapsedGameTime;

      if (_elapsedTime > TimeSpan.FromSeconds(1))
			{
        // Subtracting one second carries the overrun into the next window.
        _elapsedTime -= TimeSpan.FromSeconds(1);
        Fps = _frameCounter;
        _frameCounter = 0;
      }
    }

		public void Draw(SpriteBatch spriteBatch)
		{
      _frameCounter++;
		}
	}
}
