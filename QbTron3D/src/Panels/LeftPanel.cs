/*
 * Draws the level-progress panel: a column of coloured squares for the stack's slices and a ring
 * of ten segments for the levels. The caller sets Level, Progress, FirstEmptySlice and StackDepth,
 * and Draw then paints, in order, the slice column, the base panel and the ring, each in its own
 * sprite batch. The solid-colour indicator textures are created once in the constructor.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace QbTron3D.Panels
{
    /// <summary>
    /// The panel displaying game level progress.
    /// </summary>
    internal sealed class LeftPanel : Panel
    {
        /// <summary>
        /// One ring segment per level, spread evenly over a full turn, 36 degrees apart.
        /// </summary>
        private static readonly int MaxLevels = 10;
        private static readonly int StackIndicatorSize = 40;

        private int level;
        private float progress;
        private int firstEmptySlice;
        /// <summary>
        /// One solid square for each Stack.Colors entry, plus a trailing black square used for
        /// empty slices.
        /// </summary>
        private readonly Texture2D[] stackIndicators = new Texture2D[Stack.Colors.Length+1];
        private Texture2D redSegment;
        private Texture2D greenSegment;
        private Rectangle segmentRect;
        private Vector2 segmentOrigin;
        private int stackDepth;

        private Texture2D stackMask;
        private Rectangle stackMaskRect;

        public LeftPanel(GraphicsDeviceManager graphics, ContentManager content)
            : base(graphics, content)
        {
            redSegment = content.Load<Texture2D>(@"Textures\red segment");
            greenSegment = content.Load<Texture2D>(@"Textures\green segment");
            int x = X + (int) (350*scale);
            int y = (int) (545*scale);
            // All segments share segmentRect and rotate about the texture centre, so they fan out
            // around one point to form the ring.
            segmentOrigin = new Vector2(redSegment.Width/2, redSegment.Height/2);
            segmentRect = new Rectangle(x, y, (int) ((redSegment.Width + 5)*scale), (int) ((redSegment.Height + 5)*scale));

            stackMask = content.Load<Texture2D>(@"Textures\na");
            stackMaskRect = new Rectangle(0, 0, (int) (stackMask.Width*scale), (int) (stackMask.Height*scale));

            GenerateStackIndicators(graphics);
        }

        private void GenerateStackIndicators(GraphicsDeviceManager graphics)
        {
            // Generate the indicator textures.
            for (int i = 0; i < stackIndicators.Length; i++)
            {
                // The side length scales with the screen; 40 at scale 0.5 gives 20-pixel squares.
                stackIndicators[i] = new Texture2D(graphics.GraphicsDevice, (int)(StackIndicatorSize * scale), (int)(StackIndicatorSize * scale),
                                                   0, TextureUsage.None, SurfaceFormat.Color);
                int pixelCount = stackIndicators[i].Width*stackIndicators[i].Height;
                Color color = Color.Black;
                if (i < Stack.Colors.Length)
                    color = Stack.Colors[i];
                // Fills every pixel with the same packed colour.
                uint[] textureData = Enumerable.Repeat(color.PackedValue, pixelCount).ToArray();
                stackIndicators[i].SetData(textureData);
            }
        }

        public int Level
        {
            // Stored zero-based: setting Level to 1 gives 0, so no segment is red and segment 0
            // shows the progress fade.
            set { level = value - 1; }
        }

        public float Progress
        {
            set { progress = value; }
        }

        public int FirstEmptySlice
        {
            set { firstEmptySlice = value; }
        }

        public int StackDepth
        {
            set { stackDepth = value; }
        }

        public override void Draw()
        {
            DrawStackIndicators();
            
            base.Draw();

            spriteBatch.Begin();
            for (int i = 0; i < MaxLevels; i++)
            {
                float angle = (MathHelper.TwoPi / MaxLevels) * i;
                Color color = Color.White;
                // Segments before the current level are drawn fully red.
                if (level > i)
                {
                    spriteBatch.Draw(redSegment, segmentRect, null, color, angle, segmentOrigin, SpriteEffects.None, 1.0f);
                }
                else
                {
                    // The current segment cross-fades from green to red as progress goes from 0 to
                    // 1. At progress 0.25 the green alpha is 191 and the red alpha is 63. Segments
                    // after the current one stay plain green.
                    if (i == level)
                        color.A = (byte) (255.0f - (255.0f * progress));
                    spriteBatch.Draw(greenSegment, segmentRect, null, color, angle, segmentOrigin, SpriteEffects.None, 1.0f);
                    if (i == level)
                    {
                        // Draw a partially transparent red square on top.
                        color.A = (byte) (255.0f * progress);
                        spriteBatch.Draw(redSegment, segmentRect, null, color, angle, segmentOrigin, SpriteEffects.None, 1.0f);
                    }
                }
            }
            spriteBatch.End();
        }

        private void DrawStackIndicators()
        {
            spriteBatch.Begin();

            // The column starts near the bottom of the panel and rises one square per slice.
            int x = (int) (X + 527 * scale);
            int y = (int) (panelRect.Height - 86*scale);
            for (int i = 0; i < Stack.Colors.Length; i++)
            {
                // Slots within the stack depth are coloured below firstEmptySlice and black at or
                // above it. Slots beyond the depth are covered with the mask texture.
                if (i < stackDepth)
                {
                    var tex = stackIndicators.Last();
                    if (i < firstEmptySlice )
                        tex = stackIndicators[i];
                    spriteBatch.Draw(tex, new Vector2(x, y - i * tex.Height), Color.White);
                }
                else
                {
                    // Masks step up by their height less half a scaled pixel, so neighbouring
                    // masks overlap slightly.
                    stackMaskRect.Location = new Point(x, y - (int)(i * (stackMaskRect.Height - 0.5*scale)));
                    spriteBatch.Draw(stackMask, stackMaskRect, Color.White);
                }
            }

            spriteBatch.End();
        }


        protected override string GetResourceName()
        {
            return "left panel";
        }

        /// <summary>
        /// Offset handed to the base Panel; RightPanel returns 50.
        /// </summary>
        protected override int GetOffset()
        {
            return -50;
        }
    }
}
