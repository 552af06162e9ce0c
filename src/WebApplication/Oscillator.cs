/*
 * Produces a smooth periodic offset: sine or cosine of a phase that advances with game time,
 * scaled by an amplitude the caller gives.
 */
using Microsoft.Xna.Framework;

namespace Sokoban.WebApplication
{
    public class Oscillator
    {
        private float _incrementor;
        private float _frequency;

        public Oscillator(float frequency=1f)
        {
            _frequency = frequency;

            System.Random rand = new System.Random();

            // A random starting phase between 0 and 2π keeps separate oscillators from moving in
            // step.
            _incrementor = (float) (rand.NextDouble() * MathHelper.TwoPi);
        }

        public float GetOscillation(float amplitude)
        {
            return (float)(amplitude * System.Math.Sin(_frequency * _incrementor));
        }
        
        public float GetOscillation2(float amplitude)
        {
            return (float)(amplitude * System.Math.Cos(_frequency * _incrementor));
        }

        public void Update(GameTime gameTime)
        {
            // Wraps when frequency times the phase reaches 2π. With frequency 2, that happens once
            // the phase reaches π.
            if (_frequency * _incrementor >= MathHelper.TwoPi)
            {
                _incrementor = 0;
            }

            // Adds 0.05 for each sixtieth of a second, which is 3 units per second, so the speed
            // does not depend on frame rate.
            _incrementor += .05f * (float)gameTime.ElapsedGameTime.TotalSeconds * 60;

        }
    }
}
