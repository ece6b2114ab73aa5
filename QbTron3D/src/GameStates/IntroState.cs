/*
 * Draws a centred prompt and finishes once the controlling player is found or Enter goes down.
 * Update does nothing while the state is suspended; otherwise it calls IdentifyPlayer and reads
 * playerDetected. LoadContent must run first, since it creates the sprite batch and font and sets
 * the starting keyboard state.
 */
using Common;
using Common.GameStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace QbTron3D.GameStates
{
    /// <summary>
    /// Start screen: waits for the controlling player, who presses Start on a pad or Enter on the
    /// keyboard.
    /// </summary>
    public sealed class IntroState : BaseState
    {
        private static readonly string Prompt = "Press START or ENTER";

        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private KeyboardState previousKeyboardState;
        /// <summary>
        /// Recomputed on every update that is not suspended; LoadContent resets it to false.
        /// </summary>
        private bool complete;

        public override GamerPresenceMode PresenceMode { get { return GamerPresenceMode.AtMenu; } }

        public override bool IsComplete { get { return complete; } }

        public IntroState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
            : base(graphics, content, previous, next)
        {
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            font = content.Load<SpriteFont>(@"Fonts\Default");
            // A key already held when the screen opens does not count.
            previousKeyboardState = Keyboard.GetState();
            complete = false;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime)
        {
            // While suspended, input is not read and complete keeps its last value.
            if (!IsSuspended)
            {
                KeyboardState keyboard = Keyboard.GetState();
                IdentifyPlayer();
                // playerDetected is read straight after IdentifyPlayer sets it; Enter counts only
                // on the update it goes down.
                complete = playerDetected || Util.SinglePress(Keys.Enter, keyboard, previousKeyboardState);
                previousKeyboardState = keyboard;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = graphics.GraphicsDevice.Viewport;
            Vector2 size = font.MeasureString(Prompt);
            spriteBatch.Begin();
            // Centres the measured text, e.g. on a 1280x720 viewport a 400x40 prompt is drawn at
            // (440, 340).
            spriteBatch.DrawString(font, Prompt, new Vector2((viewport.Width - size.X) / 2, (viewport.Height - size.Y) / 2), Color.Green);
            spriteBatch.End();
        }
    }
}
