/*
 * A transparent dialog that draws the player's tag name, followed by a comma, over its own
 * background in a large font. It closes on any action but reads no keys or pad buttons itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Common.GameStates;

namespace Common.Dialogs
{
	public sealed class ThankYouDialog : Dialog
	{
		private static String ThankYouNote = "thankyou";

		public ThankYouDialog(GraphicsDeviceManager graphics)
			: base(graphics, ThankYouNote)
		{
			this.Transparent = true;
		}

		public override void Load(ContentManager content)
		{
			base.Load(content);
			this.font = content.Load<SpriteFont>("Fonts\\Large");
			// Sizing the back area to zero leaves only the note background and the name visible.
			back.Width = 0;
			back.Height = 0;
		}

		public override void Draw()
		{
			base.Draw();

			spriteBatch.Begin();
			// The offset from Position is fixed and not multiplied by scale.
			spriteBatch.DrawString(font, BaseState.PlayerTagName + ",", new Vector2(Position.X + 213,
				Position.Y + 55), Color.DarkBlue);
			spriteBatch.End();
		}

		protected override bool ShouldClose(UserAction action)
		{
			return true;
		}

		/// <summary>
		/// Empty handlers keep the base dialog's input handling out.
		/// </summary>
		protected override void HandlePCInputs()
		{ }

		protected override void HandleXBoxInputs()
		{ }
	}
}
