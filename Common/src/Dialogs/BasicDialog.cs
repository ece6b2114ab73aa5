/*
 * A dialog that shows the given background and, by returning true from ShouldClose, closes on any
 * user action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Common.Dialogs
{
	public sealed class BasicDialog : Dialog
	{
		public BasicDialog(GraphicsDeviceManager graphics, string background) : base(graphics, background) { }

		protected override bool ShouldClose(UserAction action)
		{
			return true;
		}
	}
}
