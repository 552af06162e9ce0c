/*
 * Describes a strip of square frames in one texture: frame width and height both equal the texture
 * height, so a 256×64 texture gives 4 frames.
 */
namespace Sokoban.WebApplication.Level
{
   public class Animation
   {
      public Texture2D2 Texture { get; }
      public float FrameTime { get; }
      public bool IsLooping { get; }

      public int FrameCount => Texture.Width / FrameWidth;
      public int FrameWidth => Texture.Height;
      public int FrameHeight => Texture.Height;

      public Animation(Texture2D2 texture, float frameTime, bool isLooping)
      {
         Texture = texture;
         FrameTime = frameTime;
         IsLooping = isLooping;
      }
   }
}
