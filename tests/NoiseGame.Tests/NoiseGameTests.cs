/*
 * Drives the real NoiseGame one frame at a time and checks the pictures it draws. Probe holds keys
 * by invoking the Keyboard's non-public static SetKeys, runs a single frame, and returns a copy of
 * the back buffer it captured in EndDraw. Press holds a key for one frame and then releases it.
 * Tests are not run in parallel, because the keys are set through one static method.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace RALRORIO.Effects.Noise.Tests
{
    /// <summary>
    /// The real game, one update and draw at a time.
    /// </summary>
    class Probe : NoiseGame
    {
        /// <summary>
        /// Invoked with a List of Keys that become the held keys on the next update, with no
        /// keyboard needed.
        /// </summary>
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Sized for an 800 by 480 back buffer, which GetBackBufferData fills.
        /// </summary>
        public Color[] Pixels = new Color[800 * 480];
        public Probe()
        {
            // With a variable step, RunOneFrame runs one update and then draws, instead of
            // catching up on elapsed time.
            IsFixedTimeStep = false;
        }
        protected override void EndDraw()
        {
            // Read before base.EndDraw presents, while the back buffer still holds this frame.
            GraphicsDevice.GetBackBufferData(Pixels);
            base.EndDraw();
        }
        public Color[] Frame(params Keys[] keys)
        {
            setKeys.Invoke(null, new object[] { keys.ToList() });
            RunOneFrame();
            // A copy, so later frames don't overwrite the returned picture.
            return Pixels.ToArray();
        }
        public Color[] Press(Keys key)
        {
            // The returned frame is the one after release, so it shows the style staying chosen.
            Frame(key);
            return Frame();
        }
    }
    public class NoiseGameTests
    {
        /// <summary>
        /// Mean red above 50, and every pixel at least as red as green, with no blue.
        /// </summary>
        static void AssertFire(Color[] pixels) => Assert.True(pixels.Average(p => p.R) > 50 && pixels.All(p => p.R >= p.G && p.B == 0));
        static void AssertGrey(Color[] pixels) => Assert.True(pixels.All(p => p.R == p.G && p.G == p.B));

        [Fact]
        public void StartsOnMovingFire()
        {
            using var game = new Probe();
            var first = game.Frame();
            AssertFire(first);
            Assert.NotEqual(first, game.Frame());
        }

        [Fact]
        public void EachKeyBringsItsStyle()
        {
            using var game = new Probe();
            Assert.Contains(game.Press(Keys.S), p => p.B > p.R);
            AssertFire(game.Press(Keys.F));
            var atlas = game.Press(Keys.A);
            Assert.Contains(atlas, p => p.B > p.R + 100 && p.B > p.G);
            Assert.Contains(atlas, p => p.G > p.R && p.G > p.B + 50);
            // Each finer octave makes neighbouring pixels differ more.
            var detail = 0.0;
            for (var key = Keys.F1; key <= Keys.F5; key++)
            {
                var noise = game.Press(key);
                AssertGrey(noise);
                // Mean red change between each pixel and the one before it in row order, including
                // the pair across each row's end.
                var step = noise.Skip(1).Zip(noise).Average(p => Math.Abs(p.First.R - p.Second.R));
                Assert.True(step > detail, $"{key} adds no detail");
                detail = step;
            }
        }

        [Fact]
        public void LastMatchingKeyWinsOnItsFirstUpdateAndStaysWhileHeld()
        {
            using var game = new Probe();
            // F, A and F2 are held together, and grey output shows F2, listed last, chose the
            // style.
            AssertGrey(game.Frame(Keys.F, Keys.A, Keys.F2));
            AssertGrey(game.Frame(Keys.F, Keys.A, Keys.F2));
        }

        [Fact]
        public void QuadFillerCoversOnlyItsRectangleAndKeepsTheCallersStates()
        {
            using var game = new Probe();
            game.Frame();
            var device = game.GraphicsDevice;
            var effect = game.Content.Load<Effect>("Noise");
            effect.CurrentTechnique = effect.Techniques["Noise5"];
            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;
            device.Clear(Color.Black);
            using (var quad = new QuadFiller(device))
                quad.Fill(effect, -0.5f, -0.5f, 0.5f, 0.5f);
            device.GetBackBufferData(game.Pixels);
            for (var i = 0; i < game.Pixels.Length; i++)
                Assert.Equal(i % 800 is >= 200 and < 600 && i / 800 is >= 120 and < 360, game.Pixels[i] != Color.Black);
            // The caller's state objects must still be the ones set after Fill.
            Assert.Same(BlendState.AlphaBlend, device.BlendState);
            Assert.Same(DepthStencilState.None, device.DepthStencilState);
            Assert.Same(RasterizerState.CullNone, device.RasterizerState);
        }
    }
}
