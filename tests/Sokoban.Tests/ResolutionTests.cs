/*
 * Checks how Resolution and Resolution23 fit a virtual screen into a viewport. Each one scales by
 * the smaller of the width and height ratios, and Resolution23 also reports centre values. The
 * shared device's viewport is restored afterwards, so later tests see the real window.
 */
using Microsoft.Xna.Framework.Graphics;
using Sokoban.WebApplication;
using Xunit;

namespace Sokoban.Tests
{
    [Collection("Game")]
    public class ResolutionTests
    {
        private readonly GameFixture _fixture;

        public ResolutionTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void AViewportWiderThanTheVirtualAspectScalesByTheSmallerRatio()
        {
            var device = _fixture.Game.GraphicsDevice;
            var window = device.Viewport;
            try
            {
                // 800x900 over 480x570: 320 spare pixels across and 330 down, but the height
                // ratio (1.58) is the smaller one.
                device.Viewport = new Viewport(0, 0, 800, 900);
                Resolution.RecreateScaleMatrix();
                // 800/480 is about 1.67 and 900/570 about 1.58, so the height ratio is the scale.
                Assert.Equal(900 / 570f, Resolution.Scale);

                Resolution23.Init(device);
                Resolution23.SetVirtualResolution(1280, 720);
                device.Viewport = new Viewport(0, 0, 2000, 1200);
                Resolution23.GetTransformationMatrix();
                // 2000/1280 = 1.5625 is below 1200/720 ≈ 1.67, so the width ratio is the scale.
                Assert.Equal(2000 / 1280f, Resolution23.Scale);
                // Both centres are half the viewport measured in virtual units: 2000/1.5625 =
                // 1280, half is 640, and 1200/1.5625 = 768, half is 384.
                Assert.Equal(640, Resolution23.CenterX);
                Assert.Equal(384, Resolution23.CenterY);
            }
            finally
            {
                device.Viewport = window;
                // The matrix is rebuilt after the viewport is restored, so Resolution.Scale again
                // matches the real window.
                Resolution.RecreateScaleMatrix();
            }
        }
    }
}
