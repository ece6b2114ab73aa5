/*
 * Reads the chosen difficulty from the main options, grants the awards it earns and saves the
 * award set under the player's tag in LoadContent, then draws a greeting with the granted awards.
 * Update sets the completion flag on the update where Enter, A or Start goes down, and IsComplete
 * exposes it. LoadContent must run before Update and Draw, since it creates the sprite batch, font
 * and granted list and sets the starting input states.
 */
using Common;
using Common.GameStates;
using Common.Options;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace QbTron3D.GameStates
{
    /// <summary>
    /// Shown once QbTron loses: grants and saves the awards for the difficulty played, lists the
    /// new ones, and ends on confirm.
    /// </summary>
    public sealed class EndState : BaseState
    {
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private Award[] granted;
        private KeyboardState previousKeyboardState;
        private GamePadState previousGamePadState;
        /// <summary>
        /// Update recomputes this every update, so it is true for one update only; LoadContent
        /// resets it to false.
        /// </summary>
        private bool complete;

        public override GamerPresenceMode PresenceMode { get { return GamerPresenceMode.AtMenu; } }

        public override bool IsComplete { get { return complete; } }

        public EndState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
            : base(graphics, content, previous, next)
        {
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            font = content.Load<SpriteFont>(@"Fonts\Default");
            complete = false;

            // The player's saved awards are read first, so granting adds to them.
            var difficulty = (BaseOptions.Difficulty)MainOptions.Instance["Difficulty"].Value;
            granted = StorageProxy.LoadAwards(PlayerTagName).Apply(difficulty);
            StorageProxy.SaveAwards(Awards.Instance, PlayerTagName);

            // Starting from the current input means an Enter or A still held from the previous
            // screen is not a new press here.
            previousKeyboardState = Keyboard.GetState();
            previousGamePadState = GamePad.GetState(controllingPlayer);
        }

        public override void UnloadContent()
        {
            // Unloads every asset loaded through this content manager, not just the font.
            content.Unload();
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            GamePadState pad = GamePad.GetState(controllingPlayer);
            // Each check needs the button down now and up before, so holding Enter gives true
            // once; the flag is overwritten on every update rather than latched.
            complete = Util.SinglePress(Keys.Enter, keyboard, previousKeyboardState) ||
                Util.SinglePress(Buttons.A, pad, previousGamePadState) ||
                Util.SinglePress(Buttons.Start, pad, previousGamePadState);
            previousKeyboardState = keyboard;
            previousGamePadState = pad;
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = graphics.GraphicsDevice.Viewport;
            // Lines start 100 pixels inside the title-safe left edge, a third of the way down.
            // With line spacing L and two awards: greeting at y, awards at y+2L and y+3L, prompt
            // at y+5L.
            var pos = new Vector2(viewport.TitleSafeArea.X + 100, viewport.Height / 3);
            spriteBatch.Begin();
            spriteBatch.DrawString(font, string.Format("QbTron is offline. Well done, {0}!", PlayerTagName), pos, Color.Green);
            pos.Y += font.LineSpacing * 2;
            // The "No new awards." line takes the slot the list would use, so the gap before the
            // prompt stays the same.
            if (granted.Length == 0)
            {
                spriteBatch.DrawString(font, "No new awards.", pos, Color.Green);
                pos.Y += font.LineSpacing;
            }
            foreach (Award award in granted)
            {
                spriteBatch.DrawString(font, string.Format("Award: {0} - {1}", award.Name, award.Description), pos, Color.Yellow);
                pos.Y += font.LineSpacing;
            }
            pos.Y += font.LineSpacing;
            spriteBatch.DrawString(font, "Press ENTER", pos, Color.Green);
            spriteBatch.End();
        }
    }
}
