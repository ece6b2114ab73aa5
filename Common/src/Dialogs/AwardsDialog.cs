/*
 * Shows the high-score table as a dialog. Show reloads the player's awards and high scores from
 * storage. Draw renders each entry of the shared HiScore singleton as a numbered row. Hide calls
 * Touch on the table and then saves it under the same player tag. Any user action closes it,
 * because ShouldClose returns true for every action.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Common.GameStates;

namespace Common.Dialogs {
    public class AwardsDialog : Dialog {
        private Awards awards = Awards.Instance;

        private SpriteFont hugeFont;
        private SpriteFont tinyFont;

        private static readonly string AwardsResource = "scoresdlg";

        public AwardsDialog(GraphicsDeviceManager graphics) : base(graphics, AwardsResource) { }

        public override void Load(ContentManager content) {
            base.Load(content);
            hugeFont = content.Load<SpriteFont>(@"Fonts\Default");
        }

        public override void Show() {
            base.Show();
            awards = StorageProxy.LoadAwards(BaseState.PlayerTagName);
            StorageProxy.LoadHiscore(BaseState.PlayerTagName);
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
        }

        public override void Draw() {
            base.Draw();

            DrawTimes();
        }

        private void DrawTimes() {
            // Column offsets are j * tabs[j], not running sums: at scale 1 the first text sits at
            // 0, the second at 400 and the third at 700 pixels right of the row origin.
            int[] tabs = new int[] { (int)(300 * scale), (int)(400 * scale), (int)(350 * scale) };
            int count = 0;
            Vector2 position = Position;
            // Rows start 90 down and 200 right of the dialog position, and the rank label is drawn
            // 100 left of that origin, all multiplied by scale.
            position.Y += 90 * scale;
            position.X += 200 * scale;
            Color color = new Color(64, 64, 128);
            int j;
            foreach (HiScore.Entry entry in HiScore.Instance.entries) {
                spriteBatch.Begin();
                j = 0;
                spriteBatch.DrawString(font, string.Format("{0}.", count+1), position - new Vector2(100 * scale, 0), color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                foreach (string text in entry.AsEnumerable()) {
                    // Entries flagged IsNew blink once per second: their text is drawn only in odd
                    // seconds, e.g. second 7 gives (7+1)%2 == 0 and draws it, while second 8 gives
                    // 1 and hides it.
                    if (entry.IsNew) {
                        if(((DateTime.Now.Second + 1) % 2) == 0) spriteBatch.DrawString(font, string.Format("{0}", text), position + new Vector2(j * tabs[j], 0), color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                    } else {
                        spriteBatch.DrawString(font, string.Format("{0}", text), position + new Vector2(j * tabs[j], 0), color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                    }
                    j++;
                }
                j = 0;
                // Each row moves 50 * scale down, and count feeds the 1-based rank label.
                position.Y += 50 * scale;
                spriteBatch.End();
                count++;
            }
        }

        protected override bool ShouldClose(Dialog.UserAction action) {
            return true;
        }

        public override void Hide() {
            base.Hide();
            // Touch runs before SaveHiscore, so whatever it changes on the table is included in
            // what gets written.
            HiScore.Instance.Touch();
            StorageProxy.SaveHiscore(HiScore.Instance, BaseState.PlayerTagName);
        }
    }
}
