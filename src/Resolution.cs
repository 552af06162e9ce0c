/*
 * Maps a fixed virtual screen size onto the real window or display through one uniform scale. The
 * virtual size is set first, then Init takes the graphics device manager. The SetResolution
 * variants change Width, Height and IsFullScreen, and ApplyResolutionSettings pushes them to the
 * device and marks the matrix dirty. TransformationMatrix rebuilds the scale lazily from the
 * current viewport. BeginDraw narrows that viewport to a centered area with the virtual aspect
 * ratio, so the next matrix read can change Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Sokoban
{
  public static class Resolution
  {
    static GraphicsDeviceManager _device;
    static Matrix _scaleMatrix;
    /// <summary>
    /// Set whenever the sizes or the viewport change, so the next TransformationMatrix read
    /// rebuilds the matrix.
    /// </summary>
    static bool _dirtyMatrix = true;

    public static float Scale { get; set; }
    public static float ScaleInverse { get; set; }
    public static int VirtualWidth { get; private set; }
    public static int VirtualHeight { get; private set; }
    /// <summary>
    /// Back buffer width in virtual units, so 960 pixels at Scale 2 gives 480.
    /// </summary>
    public static int ScreenWidth => (int)(Width / Scale);
    public static int ScreenHeight => (int)(Height / Scale);
    /// <summary>
    /// Ratio of the visible virtual height to the design height. It is above 1 when the screen
    /// shows more than the virtual height.
    /// </summary>
    public static float VerticalOffsetScale => (float)ScreenHeight / VirtualHeight;
    public static bool IsFullScreen { get; private set; }
    public static int Width { get; private set; }
    public static int Height { get; private set; }
    static float VirtualAspectRatio => (float)VirtualWidth / VirtualHeight;

    public static Matrix TransformationMatrix
    {
      get
      {
        if (_dirtyMatrix)
          RecreateScaleMatrix();

        return _scaleMatrix;
      }
    }

    /// <summary>
    /// Stores the device manager and takes the starting Width and Height from its preferred back
    /// buffer. It then builds the matrix before applying the settings.
    /// </summary>
    public static void Init(ref GraphicsDeviceManager device)
    {
      Width = device.PreferredBackBufferWidth;
      Height = device.PreferredBackBufferHeight;

      _device = device;
      _dirtyMatrix = true;
      RecreateScaleMatrix();

      ApplyResolutionSettings();
    }

    public static void SetResolutionBasedOnHeight(int height, bool fullScreen)
    {
      // The width follows from the virtual aspect ratio and is truncated, so height 570 with a
      // 480x570 virtual size gives width 480.
      SetResolution((int)(height * VirtualAspectRatio), height, fullScreen);
    }

    public static void SetResolutionBasedOnWidth(int width, bool fullScreen)
    {
      SetResolution(width, (int)(width / VirtualAspectRatio), fullScreen);
    }

    public static void SetResolution(int width, int height, bool fullScreen)
    {
      Width = width;
      Height = height;
      IsFullScreen = fullScreen;

      ApplyResolutionSettings();
    }

    public static void SetResolutionFullScreen()
    {
      // Takes the size of the desktop's current display mode.
      Width = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
      Height = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
      IsFullScreen = true;
      ApplyResolutionSettings();
    }

    /// <summary>
    /// Picks the smallest supported height taller than the current Height but no taller than the
    /// desktop. With modes 600, 720 and 1080 on a 1080 desktop, 720 moves to 1080 and 1080 wraps to
    /// 600. The width is then rounded from the aspect ratio, so 720 gives 606.
    /// </summary>
    public static void SetNextResolution(bool fullScreen = false)
    {
      IsFullScreen = fullScreen;

      int wantHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
      int minHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
      bool found = false;

      foreach (var mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes) {
        if (mode.Height > Height && mode.Height <= wantHeight) {
          wantHeight = mode.Height;
          found = true;
        }
        if (mode.Height < minHeight) {
          minHeight = mode.Height;
        }
      }

      if (!found) {
        wantHeight = minHeight;
      }

      Height = wantHeight;
      Width = (int)Math.Round(Height * VirtualAspectRatio);
      ApplyResolutionSettings();
    }

    /// <summary>
    /// Picks the largest supported height below the current Height and at least 480. If none is
    /// found, it falls back to the desktop height rather than the smallest mode.
    /// </summary>
    public static void SetPrevResolution(bool fullScreen = false)
    {
      IsFullScreen = fullScreen;

      int wantHeight = 480;
      bool found = false;

      foreach (var mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes) {
        if (mode.Height < Height && mode.Height >= wantHeight) {
          wantHeight = mode.Height;
          found = true;
        }
      }

      if (!found) {
        wantHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
      }


      Height = wantHeight;
      Width = (int)(Height * VirtualAspectRatio);
      ApplyResolutionSettings();
    }

    public static void SetVirtualResolution(int width, int height)
    {
      VirtualWidth = width;
      VirtualHeight = height;
      _dirtyMatrix = true;
    }

    /// <summary>
    /// Pushes Width, Height and IsFullScreen to the device, then reads the height back so the
    /// stored sizes match what the device accepted.
    /// </summary>
    static void ApplyResolutionSettings()
    {
      // If we aren't using a full screen mode, the height and width of the window can
      // be set to anything equal to or smaller than the actual screen size.
      if (!IsFullScreen) {
        // A size larger than the desktop, or one that is not positive, is ignored, and the device
        // keeps its current settings.
        if (Width <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width && Height <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height && Width > 0 && Height > 0) {
          _device.PreferredBackBufferWidth = Width;
          _device.PreferredBackBufferHeight = Height;
          _device.IsFullScreen = IsFullScreen;
          _device.ApplyChanges();
        }

      } else {
        // If we are using full screen mode, we should check to make sure that a display
        // mode at least this tall is available.
        foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes) {
          if (dm.Height >= Height) {
            _device.PreferredBackBufferWidth = Width;
            _device.PreferredBackBufferHeight = Height;
            _device.IsFullScreen = IsFullScreen;
            _device.ApplyChanges();
          }
        }
      }

      _dirtyMatrix = true;

      // The windowed width is derived again from the actual height so the window keeps the virtual
      // aspect ratio, so height 570 gives width 480.
      Height = _device.PreferredBackBufferHeight;
      if (IsFullScreen) {
        Width = _device.PreferredBackBufferWidth;
      } else {
        Width = (int)Math.Round(Height * VirtualAspectRatio);
        _device.PreferredBackBufferWidth = Width;
        _device.ApplyChanges();
      }
    }

    /// <summary>
    /// Both clears are needed: the area outside the narrowed viewport is cleared only while the
    /// full viewport is set.
    /// </summary>
    public static void BeginDraw()
    {
      // Start by reseting the viewport to (0,0,1,1)
      FullViewport();
      // Clear the back buffer.
      _device.GraphicsDevice.Clear(Color.Black);

      // Calculate the proper viewport according to the screen size
      ResetViewport();
      // Clear the viewport of the back buffer.
      _device.GraphicsDevice.Clear(Color.Black);
    }

    /// <summary>
    /// Covers the whole stored size so the first clear also reaches the bars around the later
    /// viewport.
    /// </summary>
    static void FullViewport()
    {
      Viewport vp = new Viewport();
      vp.X = vp.Y = 0;
      vp.Width = Width;
      vp.Height = Height;
      _device.GraphicsDevice.Viewport = vp;
    }

    public static void RecreateScaleMatrix()
    {
      _dirtyMatrix = false;

      // Compares the scale each axis allows and takes the smaller, the tighter side, so the whole
      // virtual screen fits.
      float scaleY = (float)_device.GraphicsDevice.Viewport.Height / VirtualHeight;
      // The smaller of the two axis scales wins. A 1920x1080 viewport gives 4 across and about
      // 1.89 down, so Scale is about 1.89 and the virtual screen fits the height.
      if ((float)_device.GraphicsDevice.Viewport.Width / VirtualWidth < scaleY) {
        Scale = (float)_device.GraphicsDevice.Viewport.Width / VirtualWidth;
      } else {
        Scale = (float)_device.GraphicsDevice.Viewport.Height / VirtualHeight;
      }

      // Z stays at 1 so depth values are not scaled.
      _scaleMatrix = Matrix.CreateScale(Scale, Scale, 1.0f);
    }

    /// <summary>
    /// Fits the virtual aspect ratio into the back buffer and centers it. For 1920x1080 it first
    /// tries height 2280, which is too tall, so the result is height 1080, width 909 and X 506.
    /// </summary>
    static void ResetViewport()
    {
      float targetAspectRatio = VirtualAspectRatio;

      int width = _device.PreferredBackBufferWidth;
      // figure out the largest area that fits in this resolution at the desired aspect ratio
      int height = (int)(width / targetAspectRatio + .5f);
      bool changed = false;

      if (height > _device.PreferredBackBufferHeight) {
        height = _device.PreferredBackBufferHeight;
        // PillarBox
        width = (int)(height * targetAspectRatio + .5f);
        changed = true;
      }

      // set up the new viewport centered in the backbuffer
      Viewport viewport = new Viewport();

      viewport.X = (_device.PreferredBackBufferWidth / 2) - (width / 2);
      viewport.Y = (_device.PreferredBackBufferHeight / 2) - (height / 2);
      viewport.Width = width;
      viewport.Height = height;
      viewport.MinDepth = 0;
      viewport.MaxDepth = 1;

      if (changed) {
        // Only the height clamp marks the matrix dirty, so Scale is then refreshed from the
        // narrowed viewport on the next TransformationMatrix read.
        _dirtyMatrix = true;
      }

      _device.GraphicsDevice.Viewport = viewport;
    }
  }
}
