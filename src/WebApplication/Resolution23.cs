using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sokoban.WebApplication
{
    /// <summary>
    /// Static scaler from a fixed virtual resolution to the window. Init must run before any member
    /// that reads the viewport, or the graphics device field is null.
    /// </summary>
    public static class Resolution23
    {
        private static GraphicsDevice _graphicsDevice;
        private static bool _dirtyMatrix;
        private static Matrix _scaleMatrix;
        private static float _width;
        private static float _height;

        public static float Scale = 1.0f;

        // using 3-letter property names actually makes code easier to read. With squarely ruled, fixed-pitch fonts, 
        // where every character has the same spacing, the optimal scan range for optimal efficient letter reading 
        // is between 3 and 4 letters at a time — an average saccade distance of 3 to 4 letters. 

        public static int Left => (int)((Width / 2f / Scale) - (VirtualWidth / 2f));
        /// <summary>
        /// Left and Right bound the virtual width centered in the window, in virtual units.
        /// Example: window 1200 wide, scale 1.5, virtual 600 gives 400 - 300 = 100 and 700.
        /// </summary>
        public static int Right => (int)((Width / 2f / Scale) + (VirtualWidth / 2f));
        public static int CenterX => (int)(Width / 2f / Scale);
        public static int CenterY => (int)(Height / 2f / Scale);

        public static int VirtualWidth { get; private set; }
        public static int VirtualHeight { get; private set; }

        public static int Width => _graphicsDevice.Viewport.Width;
        public static int Height => _graphicsDevice.Viewport.Height;

        public static Matrix GetTransformationMatrix()
        {
            // Comparing against the cached size makes a window resize rebuild the matrix on the
            // next call without any resize hook.
            if (_width != _graphicsDevice.Viewport.Width)
            {
                _width = _graphicsDevice.Viewport.Width;
                _dirtyMatrix = true;
            }
            if (_height != _graphicsDevice.Viewport.Height)
            {
                _height = _graphicsDevice.Viewport.Height;
                _dirtyMatrix = true;
            }

            if (_dirtyMatrix)
            {
                RecreateScaleMatrix();
            }

            return _scaleMatrix;
        }

        public static void Init(GraphicsDevice graphicsDevice)
        {
            _graphicsDevice = graphicsDevice;
        }

        public static void SetVirtualResolution(int width, int height)
        {
            VirtualWidth = width;
            VirtualHeight = height;

            _dirtyMatrix = true;
        }

        private static void RecreateScaleMatrix()
        {
            _dirtyMatrix = false;

            var viewportWidth = (float)_graphicsDevice.Viewport.Width;

            // The axis with less spare room relative to the virtual size sets the scale. Example:
            // viewport 800x1000, virtual 600x800 gives 1.33 < 1.25 false, so the height ratio 1.25
            // is used.
            if (viewportWidth / VirtualWidth < ((float)_graphicsDevice.Viewport.Height / VirtualHeight))
            {
                Scale = (_graphicsDevice.Viewport.Width) / ((float)VirtualWidth);
            }
            else
            {
                Scale = (_graphicsDevice.Viewport.Height) / ((float)VirtualHeight);
            }

            // Z stays 1 so sprite depth is untouched.
            _scaleMatrix = Matrix.CreateScale(Scale, Scale, 1.0f);
        }
    }
}
