/*
 * Shows the mission briefing. The text is built up line by line in writtenText through WriteText,
 * which Update calls each frame. The q model spins slowly behind the text. The screen completes on
 * a fresh press of Start, A or Enter. LoadContent must run before Update or Draw, because it
 * creates the model and the font and fills writtenText. Each Draw renders the green briefing text
 * with a SpriteBatch first, then sets depth and alpha-blend states and draws the model.
 */
using System;
using Common;
using Common.GameStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace QbTron3D.GameStates
{
    /// <summary>
    /// The screen showing the mission briefing.
    /// </summary>
    public sealed partial class MissionState : BaseState
    {
        /// <summary>
        /// Briefing lines, drawn in this order one row apart. Mission[1] is also the line used to
        /// centre the whole block horizontally.
        /// </summary>
        private static readonly string[] Mission = new[]
                                                            {
                                                                "QbTron the Quantum Super Computer has become unstable.",
                                                                "The only way to bring rogue AI offline is to feed control data",
                                                                "via Data Stacks and shut down TEN of its cores.", 
                                                                "Unfortunately QbTron controls Data Rate and Stack Size - ",
                                                                "If a Data Stack overflows QbTron will terminate your connection.",
                                                                "", "Good luck..."
                                                            };

        private static readonly float RepeatRate = 50;

        /// <summary>
        /// Text revealed so far for each line. It has the same length as Mission, so index i in
        /// both arrays refers to the same line.
        /// </summary>
        private readonly string[] writtenText = new string[Mission.Length];
        private GameObject q;
        private SpriteFont font;
        private Camera camera;
        private Vector2 textPos;
        private DateTime lastTyped = DateTime.Now;

        /// <summary>
        /// Set in the constructor to the viewport height divided by GameConstants.MaxRes, so a
        /// 720-pixel viewport gives about 0.667. It scales both the glyph size and the line
        /// spacing.
        /// </summary>
        private float scale = 1.0f;
        /// <summary>
        /// Recomputed on every Update, so it is true only during the frame in which the confirming
        /// press happens.
        /// </summary>
        private bool complete;
        private bool finished;
        private KeyboardState previousKeyboardState;
        private GamePadState previousGamePadState;
        private SpriteBatch spriteBatch;

        #region Properties

        public override GamerPresenceMode PresenceMode
        {
            get { return (GamerPresenceMode) 55; }
        }

        public override bool IsComplete
        {
            get { return complete; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of MissionState.
        /// </summary>
        public MissionState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
            : base(graphics, content, previous, next)
        {
            camera = new Camera(graphics);
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            scale = graphics.GraphicsDevice.Viewport.Height/(float) GameConstants.MaxRes;
        }

        /// <summary>
        /// Load the content.
        /// </summary>
        public override void LoadContent()
        {
            q = new DefaultGameObject(content.Load<Model>(@"Meshes\q"));
            q.position.Y = -10f;
            q.transparent = true;
            q.color = Color.White;
            q.texture = content.Load<Texture2D>(@"Textures\datum_tr");

            font = content.Load<SpriteFont>(@"Fonts\Default");
            var viewport = graphics.GraphicsDevice.Viewport;
            // The text block starts a third of the way down the screen.
            var y = viewport.Height/3;
            // Every line starts at this one x, which centres Mission[1] at the current scale. A
            // line wider than Mission[1] runs further to the right.
            var x = (graphics.GraphicsDevice.Viewport.Width - (int) (font.MeasureString(Mission[1]).X*scale)) / 2;
            this.textPos = new Vector2(x, y);

            // Taking the input states here means a key that is already held when the screen opens
            // does not count as a fresh press on the first Update.
            this.previousKeyboardState = Keyboard.GetState();
            this.previousGamePadState = GamePad.GetState(BaseState.controllingPlayer);

            for (int i = 0; i < this.writtenText.Length; i++)
            {
                this.writtenText[i] = "";
            }
        }

        /// <summary>
        /// Updates the state of the game.
        /// </summary>
        public override void Update(GameTime time)
        {
            WriteText();
            // Turns the model 0.01 radians per update about Y and wraps the angle to stay within
            // one full turn.
            q.orientation.Y += 0.01f;
            q.orientation.Y %= MathHelper.TwoPi;
            GamePadState gamePadState = GamePad.GetState(BaseState.controllingPlayer);
            KeyboardState keyboardState = Keyboard.GetState();

            // Only a fresh press of Start or A, or of Enter on the keyboard, counts.
            this.complete = Util.SinglePress(Buttons.Start, gamePadState, previousGamePadState) || Util.SinglePress(Buttons.A, gamePadState, previousGamePadState) ||
                Util.SinglePress(Keys.Enter, keyboardState, previousKeyboardState);

            // Stored after the checks so that the next Update compares against this frame's input.
            this.previousGamePadState = gamePadState;
            this.previousKeyboardState = keyboardState;
        }

        /// <summary>
        /// Returns the index of the first line whose written text does not yet equal its Mission
        /// line. When every line matches, no index is found and 0 is returned, the same result as
        /// when nothing has been written yet.
        /// </summary>
        private int GetCurrentLine()
        {
            int currentLine = 0;
            // Loop while there is some text to write.
            for (int i = 0; i < Mission.Length; i++)
            {
                if (!Mission[i].Equals(this.writtenText[i]))
                {
                    currentLine = i;
                    break;
                }
            }

            return currentLine;
        }

        /// <summary>
        /// Unload the content.
        /// </summary>
        public override void UnloadContent()
        {
            // Unloads all assets loaded through this state's ContentManager, including the model,
            // texture and font.
            this.content.Unload();
        }

        /// <summary>
        /// Lets the state draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The text is drawn before the 3D pass. SpriteBatch changes render states such as
            // depth buffering, so the states the model needs are set after it.
            DrawMissionText();

            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

            // reset states - note that Model may modify RenderState
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // Standard alpha blending lets the transparent model show what lies behind it. Turning
            // depth writes off stops it from hiding anything drawn later.
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            GraphicsProxy.DrawGameObject(q, camera.ViewMatrix, camera.ProjectionMatrix);
        }

        private void DrawMissionText()
        {
            Vector2 pos = this.textPos;

            spriteBatch.Begin();

            // Every entry, empty or not, moves the pen down 30 scaled pixels. So the blank entry
            // in Mission leaves a gap, and each line keeps its fixed row while the text fills in.
            foreach (string line in this.writtenText)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    spriteBatch.DrawString(this.font, line, pos, Color.Green, 0, Vector2.Zero, this.scale, SpriteEffects.None, 0);
                }
                pos.Y += 30*this.scale;
            }

            spriteBatch.End();
        }
    }
}
