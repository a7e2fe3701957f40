/*
 * Shows an animated procedural pattern by running a shader effect over one screen-filling quad.
 * Each Update reads keys to choose a technique and stretch, advances a scrolling offset, and
 * builds five scale-then-translate matrices. It writes them, along with a frequency value, into
 * the effect. Draw clears to black and lets QuadFiller draw every pass of that technique.
 * LoadContent creates the quad and effect that Update and Draw depend on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace RALRORIO.Effects.Noise
{
    public class NoiseGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Grows by (0.008, 0.030) on every Update, so after 100 updates it is (0.8, 3.0); scroll
        /// speed follows the update rate, not elapsed time.
        /// </summary>
        Vector2 offset;
        Effect effect;
        QuadFiller quad;
        KeyboardState previousKeyState;
        /// <summary>
        /// Rotated at the start of each HandleInput so IsKeyPress compares two consecutive updates.
        /// </summary>
        KeyboardState currentKeyState;
        Matrix[] transforms = new Matrix[5];
        float Frequency = 66049;
        /// <summary>
        /// Its enum name is looked up as a technique name in Update, so each Style member needs a
        /// technique of the same name in the effect.
        /// </summary>
        Style style = Style.Fire;
        Vector2 scale = new Vector2(2, 1);
        public NoiseGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            quad = new QuadFiller(GraphicsDevice);
            effect = Content.Load<Effect>("Noise");
        }
        /// <summary>
        /// True when the key is down in this update and was up in the previous one.
        /// </summary>
        private bool IsKeyPress(Keys key)
        {
            return currentKeyState.IsKeyDown(key) && previousKeyState.IsKeyUp(key);
        }
        private void HandleInput()
        {
            // if back pressed close the game
            GamePadState gamePad = GamePad.GetState(PlayerIndex.One);
            if (gamePad.Buttons.Back == ButtonState.Pressed) this.Exit();
            // handle keyboard keys
            previousKeyState = currentKeyState;
            currentKeyState = Keyboard.GetState();
            // The checks are independent, so if several of these keys are pressed in one update
            // the last matching block wins.
            if (IsKeyPress(Keys.F))
            {
                style = Style.Fire;
                scale.X = 2;
                scale.Y = 1;
            }
            if (IsKeyPress(Keys.S))
            {
                style = Style.Stripe;
                scale.X = 2;
                scale.Y = 1;
            }
            if (IsKeyPress(Keys.A))
            {
                style = Style.Atlas;
                scale.X = 1;
                scale.Y = 1;
            }
            if (IsKeyPress(Keys.F1))
            {
                style = Style.Noise1;
                scale.X = 1;
                scale.Y = 1;
            }
            if (IsKeyPress(Keys.F2))
            {
                style = Style.Noise2;
                scale.X = 1;
                scale.Y = 1;
            }
            if (IsKeyPress(Keys.F3))
            {
                style = Style.Noise3;
                scale.X = 1;
                scale.Y = 1;
            }
            if (IsKeyPress(Keys.F4))
            {
                style = Style.Noise4;
                scale.X = 1;
                scale.Y = 1;
            }
            if (IsKeyPress(Keys.F5))
            {
                style = Style.Noise5;
                scale.X = 1;
                scale.Y = 1;
            }
        }
        protected override void Update(GameTime gameTime)
        {
            HandleInput();
            offset.X += 0.008f;
            offset.Y += 0.030f;
            // The aspect ratio widens the X scale; a 1.5 viewport with Fire's 2 gives multX 3, so
            // layer 0 scales X by 12 and Y by 4.
            float multX = GraphicsDevice.Viewport.AspectRatio * scale.X;
            float multY = scale.Y;
            // Layers double in scale from 4 to 64, each drifting at its own speed and direction;
            // the scale matrix comes first, so the translation itself is not scaled.
            transforms[0] = Matrix.CreateScale(4 * multX, 4 * multY, 1) * Matrix.CreateTranslation(-offset.X, offset.Y, 0);
            transforms[1] = Matrix.CreateScale(8 * multX, 8 * multY, 1) * Matrix.CreateTranslation(offset.X * 3, offset.Y * 1.5f, 0);
            transforms[2] = Matrix.CreateScale(16 * multX, 16 * multY, 1) * Matrix.CreateTranslation(offset.X * 2, offset.Y / 2, 0);
            transforms[3] = Matrix.CreateScale(32 * multX, 32 * multY, 1) * Matrix.CreateTranslation(offset.X, offset.Y * 2, 0);
            transforms[4] = Matrix.CreateScale(64 * multX, 64 * multY, 1) * Matrix.CreateTranslation(-offset.X * 1.5f, offset.Y * 1.6f, 0);
            effect.CurrentTechnique = effect.Techniques[style.ToString()];
            effect.Parameters["Frequency"].SetValue(Frequency);
            effect.Parameters["Transforms"].SetValue(transforms);
            base.Update(gameTime);
        }
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            quad.Fill(effect);
            base.Draw(gameTime);
        }
        enum Style
        {
            Noise1,
            Noise2,
            Noise3,
            Noise4,
            Noise5,
            Fire,
            Stripe,
            Atlas
        }
    }
}
