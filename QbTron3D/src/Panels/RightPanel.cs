/*
 * Draws the game-info panel at the right edge: a preview of the next piece, then score, bonus
 * multiplier, stack dimensions, difficulty and high score as green text. Each text row sits 53
 * scaled pixels below the one before. Values arrive through set-only properties, and Score also
 * drives a displayed score that counts upward. Only the base panel is drawn until NextImage has
 * been set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Common.Options;

namespace QbTron3D.Panels
{
    /// <summary>
    /// The panel displaying Game Info.
    /// </summary>
    internal sealed class RightPanel : Panel
    {
        private static readonly Color TextColor = new Color(0, 255, 0);

        private Texture2D nextImage;
        private Rectangle nextImageRect;
        private SpriteFont font;

        /// <summary>
        /// The score currently shown; it trails score while counting up.
        /// </summary>
        private int displayedScore;
        /// <summary>
        /// Step added to the displayed score on each Score set: one fiftieth of the last jump.
        /// </summary>
        private int scoreInc;
        private int score;
        private int hiScore;
        private int bonus;
        private BaseOptions.Difficulty difficulty = BaseOptions.Difficulty.Medium;
        private int stackWidth;
        private int stackHeight;
        private int stackDepth;

        private static readonly Color NextImageColor;

        static RightPanel()
        {
            // Alpha 200 of 255 makes the preview slightly see-through.
            NextImageColor = Color.White;
            NextImageColor.A = 200;
        }

        public RightPanel(GraphicsDeviceManager graphics, ContentManager content)
            : base(graphics, content)
        {
            // Move panel to the right.
            panelRect.X += graphics.GraphicsDevice.Viewport.Width - panelRect.Width;
            nextImageRect = new Rectangle(panelRect.X + (int) (102 * scale), panelRect.Y + (int) (82 * scale),
                                          (int) (240 * scale), (int) (200 * scale));

            font = content.Load<SpriteFont>(@"Fonts\Default");
        }

        public Texture2D NextImage
        {
            set { nextImage = value; }
        }

        /// <summary>
        /// The displayed score counts up toward the real score by scoreInc each time this is set, so
        /// set it every frame to animate.
        /// </summary>
        public int Score
        {
            // When a new value arrives, a count still in progress jumps straight to the old score.
            // The new step is then a fiftieth of the gap. Example: score 0 is set to 1000, giving
            // scoreInc 20. Each later set with 1000 adds 20 to the displayed score, so it reaches
            // 1000 after 50 sets, and scoreInc then recomputes to 0.
            set
            {
                if (value != score)
                {
                    if (displayedScore != score)
                    {
                        displayedScore = score;
                    }
                }
                // Increment displayed value by at least 1, stopping at the real score
                else if (displayedScore < score)
                    displayedScore = Math.Min(displayedScore + Math.Max(scoreInc, 1), score);
                if (score == displayedScore)
                    scoreInc = (value - displayedScore)/50;
                score = value;
            }
        }

        public int HiScore
        {
            set { hiScore = value; }
        }

        public int Bonus
        {
            set { bonus = value; }
        }

        public BaseOptions.Difficulty Difficulty
        {
            set { difficulty = value; }
        }

        public int StackWidth
        {
            set { stackWidth = value; }
        }

        public int StackHeight
        {
            set { stackHeight = value; }
        }

        public int StackDepth
        {
            set { stackDepth = value; }
        }

        public override void Draw()
        {
            base.Draw();

            if (nextImage != null)
            {
                spriteBatch.Begin();
                // The text is drawn only in this branch, in the same batch as the preview.
                spriteBatch.Draw(nextImage, nextImageRect, NextImageColor);
                DrawGameInfo();
                spriteBatch.End();
            }
        }

        private void DrawGameInfo()
        {
            // The text column starts 115 scaled pixels into the panel and 420 scaled pixels from
            // the top of the screen.
            Vector2 pos = new Vector2(panelRect.X + 115*scale, 420*scale);
            // Eight digits with leading zeros, so 1234 shows as 00001234.
            spriteBatch.DrawString(font, displayedScore.ToString("00000000"), pos, TextColor, 0f, Vector2.Zero, scale,
                                   SpriteEffects.None, 0f);
            pos.Y += 53*scale;

            spriteBatch.DrawString(font, String.Format("x{0}", bonus), pos, TextColor, 0f, Vector2.Zero, scale,
                                   SpriteEffects.None, 0f);
            pos.Y += 53*scale;

            // Shown as width x height x depth, for example 5x5x11.
            spriteBatch.DrawString(font, String.Format("{0}x{1}x{2}", stackWidth, stackHeight, stackDepth), pos, TextColor,
                                   0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            pos.Y += 53*scale;

            spriteBatch.DrawString(font, difficulty.ToString(), pos, TextColor, 0f, Vector2.Zero, scale,
                                   SpriteEffects.None, 0f);
            pos.Y += 53*scale;

            spriteBatch.DrawString(font, hiScore.ToString("00000000"), pos, TextColor, 0f, Vector2.Zero, scale,
                                   SpriteEffects.None, 0f);
        }

        protected override string GetResourceName()
        {
            return "right panel";
        }

        protected override int GetOffset()
        {
            return 50;
        }
    }
}
