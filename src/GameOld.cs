/*
 * Runs a test game that sets up virtual-resolution scaling through Resolution, draws a background,
 * pointer coordinates and resolution figures, and keeps a single line of text in isolated storage.
 * LoadContent must set the virtual size before Resolution.Init, then pick windowed or full-screen
 * mode, and only then does LoadGame restore the saved text. Update acts on key presses by
 * comparing each key with the previous frame's keyboard. Draw maps mouse and touch positions into
 * virtual units by dividing by Resolution.Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO;
using System.IO.IsolatedStorage;

namespace Sokoban
{
  public class GameOld : Game
  {
    GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;
    Texture2D _texture;
    SpriteFont font;
    SoundEffect sound1;
    SoundEffect sound2;
    SoundEffect sound3;
    /// <summary>
    /// Keyboard from the end of the previous Update. A key counts only on the frame it goes from up
    /// to down, so holding it fires once.
    /// </summary>
    KeyboardState prevKeyboard;

    string filename = "save.txt";
    string savetext = "test";
    /// <summary>
    /// Tracks whether full-screen mode is active. Draw uses it to decide whether to set up the
    /// letterboxed viewport.
    /// </summary>
    bool _fullscreen;
    /// <summary>
    /// Suffix for generated save texts. Key 1 advances it, and so do touches in Draw.
    /// </summary>
    int counter;

    public GameOld()
    {
      graphics = new GraphicsDeviceManager(this);
      graphics.SupportedOrientations = DisplayOrientation.Portrait | DisplayOrientation.PortraitDown;

      Content.RootDirectory = "Content";
    }

    protected override void LoadContent()
    {
      // The virtual size must be set before Init, because Init builds the scale matrix from it.
      // 480x570 gives an aspect ratio of about 0.842.
      Resolution.SetVirtualResolution(480, 570);
      Resolution.Init(ref graphics);

      if (_fullscreen) {
        Resolution.SetResolutionFullScreen();
      } else {
        // Windowed start: the height equals the virtual height and the width follows from the
        // aspect ratio, giving a 480x570 window.
        Resolution.SetResolutionBasedOnHeight(Resolution.VirtualHeight, false);
      }


      spriteBatch = new SpriteBatch(GraphicsDevice);
      _texture = Content.Load<Texture2D>("Braid_screenshot8");
      font = Content.Load<SpriteFont>("File");
      sound1 = Content.Load<SoundEffect>("audio/switch12");
      sound2 = Content.Load<SoundEffect>("audio/error_006");
      sound3 = Content.Load<SoundEffect>("audio/bong_001");

      LoadGame();
    }

    protected override void Update(GameTime gameTime)
    {
      if (!prevKeyboard.IsKeyDown(Keys.Space) && Keyboard.GetState().IsKeyDown(Keys.Space)) {
        // Steps to the next taller supported height, wrapping to the smallest, and always stays
        // windowed.
        Resolution.SetNextResolution();
        _fullscreen = false;
      }

      if (!prevKeyboard.IsKeyDown(Keys.Tab) && Keyboard.GetState().IsKeyDown(Keys.Tab)) {
        if (!_fullscreen) {
          Resolution.SetResolutionFullScreen();
        } else {
          Resolution.SetResolutionBasedOnHeight(Resolution.VirtualHeight, false);
        }

        // The toggle comes after the call so the branch above still reads the old mode.
        _fullscreen = !_fullscreen;
      }

      if (!prevKeyboard.IsKeyDown(Keys.Q) && Keyboard.GetState().IsKeyDown(Keys.Q)) {
        sound1.Play();
        sound2.Play();
        sound3.Play();
      }

      if (!prevKeyboard.IsKeyDown(Keys.D1) && Keyboard.GetState().IsKeyDown(Keys.D1)) {
        // Changes only the in-memory text. Key 2 is needed to write it to storage.
        savetext = $"test{counter++}";
      }

      if (!prevKeyboard.IsKeyDown(Keys.D2) && Keyboard.GetState().IsKeyDown(Keys.D2)) {
        SaveGame();
      }

      if (!prevKeyboard.IsKeyDown(Keys.D3) && Keyboard.GetState().IsKeyDown(Keys.D3)) {
        DeleteGame();
      }

      if (!prevKeyboard.IsKeyDown(Keys.D4) && Keyboard.GetState().IsKeyDown(Keys.D4)) {
        // Replaces savetext with the file's first line. If no file exists, the current text stays.
        LoadGame();
      }

      if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
        Exit();

      // Stored last so every check above compares this frame with the one before.
      prevKeyboard = Keyboard.GetState();

      base.Update(gameTime);
    }

    public void SaveGame()
    {
      // CreateFile replaces any existing file, so the store holds only the latest text.
      using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
      using (IsolatedStorageFileStream stream = storage.CreateFile(filename))
      using (StreamWriter writer = new StreamWriter(stream)) {
        writer.WriteLine(savetext);
      }
    }

    public void DeleteGame()
    {
      using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication()) {
        storage.DeleteFile(filename);
      }
    }

    public void LoadGame()
    {
      using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication()) {
        if (storage.FileExists(filename)) {
          using (IsolatedStorageFileStream stream = storage.OpenFile(filename, FileMode.Open))
          using (StreamReader reader = new StreamReader(stream)) {
            // Reads only the first line, matching the single line SaveGame writes.
            savetext = reader.ReadLine();
          }
        }
      }
    }

    protected override void Draw(GameTime gameTime)
    {
      graphics.GraphicsDevice.Clear(Color.Black);

      if (_fullscreen) {
        // In full-screen mode this clears the back buffer and narrows the viewport to a centered
        // area with the virtual aspect ratio.
        Resolution.BeginDraw();
      }

      // The transformation matrix scales virtual coordinates up to the back buffer, so everything
      // drawn below is placed in 480x570 units.
      spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.TransformationMatrix);
      spriteBatch.Draw(_texture, Vector2.Zero, Color.White);

      var mouse = Mouse.GetState();
      var touchCollection = TouchPanel.GetState();
      // Dividing by Scale cancels the matrix, so the label sits under the pointer. At Scale 2,
      // pixel 200,300 shows as 100,150, and the raw pixel values are drawn 15 units lower.
      spriteBatch.DrawString(font, $"{(int)(mouse.Position.X / Resolution.Scale)},{(int)(mouse.Position.Y / Resolution.Scale)}", new Vector2(mouse.Position.X, mouse.Position.Y) / Resolution.Scale, Color.White, 0, Vector2.Zero, 0.5f, 0, 0);
      spriteBatch.DrawString(font, $"{mouse.Position.X},{mouse.Position.Y}", new Vector2(mouse.Position.X, mouse.Position.Y) / Resolution.Scale + new Vector2(0, 15), Color.White, 0, Vector2.Zero, 0.5f, 0, 0);

      foreach (TouchLocation touch in touchCollection) {
        spriteBatch.DrawString(font, $"{(int)(touch.Position.X / Resolution.Scale)},{(int)(touch.Position.Y / Resolution.Scale)}", new Vector2(touch.Position.X / Resolution.Scale, touch.Position.Y / Resolution.Scale), Color.White, 0, Vector2.Zero, 0.5f, 0, 0);
        spriteBatch.DrawString(font, $"{touch.Position.X},{touch.Position.Y}", new Vector2(touch.Position.X / Resolution.Scale, touch.Position.Y / Resolution.Scale) + new Vector2(0, 15), Color.White, 0, Vector2.Zero, 0.5f, 0, 0);

        // Every touch point in every frame writes a new text and saves it until counter reaches
        // 10, counting the increments made by key 1.
        if (counter < 10) {
          savetext = $"test{counter++}";
          SaveGame();
        }
      }

      int l = 0;
      int spacing = 15;
      spriteBatch.DrawString(font, $"VirtualResolution: {Resolution.VirtualWidth}x{Resolution.VirtualHeight}", new Vector2(100, 100 + (spacing * l++)), Color.White, 0, Vector2.Zero, 0.5f, 0, 0);
      spriteBatch.DrawString(font, $"Resolution: {Resolution.Width}x{Resolution.Height}", new Vector2(100, 100 + (spacing * l++)), Color.White, 0, Vector2.Zero, 0.5f, 0, 0);
      spriteBatch.DrawString(font, $"Scale: {Resolution.Scale}", new Vector2(100, 100 + (spacing * l++)), Color.White, 0, Vector2.Zero, 0.5f, 0, 0);
      spriteBatch.DrawString(font, "Savetext: " + savetext, new Vector2(100, 100 + (spacing * l++)), Color.White, 0, Vector2.Zero, 0.5f, 0, 0);

      spriteBatch.End();


      base.Draw(gameTime);
    }
  }
}
