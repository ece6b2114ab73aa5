using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Common.GameStates;

namespace Common.Dialogs
{
	/// <summary>
	/// Backdrop texture centred on the screen that reacts to OK (Enter, A) and Cancel (Escape, B)
	/// while active. Subclasses decide through ShouldClose whether an action closes it.
	/// </summary>
	public abstract class Dialog
	{
		public enum UserAction { OK, Cancel }

		public delegate void Closed(UserAction action);

		/// <summary>
		/// Raised with the action that closed the dialog.
		/// </summary>
		public event Closed ClosedEvent;

		/// <summary>
		/// Shared by all dialogs, so a press that closes one dialog is not seen as a new press by
		/// the next.
		/// </summary>
		protected static KeyboardState previousKeyboardState;
		protected static GamePadState previousGamepadState;

		private readonly GraphicsDeviceManager graphics;
		private readonly string background;
		private Texture2D texture;

		protected SpriteBatch spriteBatch;
		protected SpriteFont font;
		/// <summary>
		/// Where the backdrop is drawn on screen.
		/// </summary>
		protected Rectangle back;
		/// <summary>
		/// Screen height relative to 1080 lines.
		/// </summary>
		protected float scale;

		/// <summary>
		/// Top-left corner of the backdrop, set by Load.
		/// </summary>
		protected Vector2 Position { get; private set; }

		public bool IsActive { get; private set; }

		/// <summary>
		/// When true the backdrop is drawn half see-through.
		/// </summary>
		public bool Transparent { get; set; }

		protected Dialog(GraphicsDeviceManager graphics, string background)
		{
			this.graphics = graphics;
			this.background = background;
			scale = graphics.GraphicsDevice.Viewport.Height / 1080f;
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
		}

		/// <summary>
		/// Loads the backdrop from Textures and the default font, and centres the scaled backdrop
		/// on the viewport.
		/// </summary>
		public virtual void Load(ContentManager content)
		{
			texture = content.Load<Texture2D>(String.Format(@"Textures\{0}", background));
			font = content.Load<SpriteFont>(@"Fonts\Default");

			Viewport viewport = graphics.GraphicsDevice.Viewport;
			back.Width = (int)(texture.Width * scale);
			back.Height = (int)(texture.Height * scale);
			back.X = (viewport.Width - back.Width) / 2;
			back.Y = (viewport.Height - back.Height) / 2;
			Position = new Vector2(back.X, back.Y);
		}

		public virtual void Show()
		{
			IsActive = true;
		}

		public virtual void Hide()
		{
			IsActive = false;
		}

		/// <summary>
		/// Reads keyboard and gamepad input while the dialog is active.
		/// </summary>
		public virtual void Update(GameTime gameTime)
		{
			if (IsActive)
			{
				HandlePCInputs();
				HandleXBoxInputs();
			}
		}

		public virtual void Draw()
		{
			spriteBatch.Begin();
			spriteBatch.Draw(texture, back, Transparent ? new Color(255, 255, 255, 128) : Color.White);
			spriteBatch.End();
		}

		/// <summary>
		/// Whether the action closes the dialog; no action does unless a subclass says so.
		/// </summary>
		protected virtual bool ShouldClose(UserAction action)
		{
			return false;
		}

		protected virtual void FireClosedEvent(UserAction action)
		{
			if (ClosedEvent != null)
			{
				ClosedEvent(action);
			}
		}

		private void OnUserAction(UserAction action)
		{
			if (ShouldClose(action))
			{
				Hide();
				FireClosedEvent(action);
			}
		}

		/// <summary>
		/// Enter is OK and Escape is Cancel, each once per press.
		/// </summary>
		protected virtual void HandlePCInputs()
		{
			KeyboardState keyboard = Keyboard.GetState();
			if (Util.SinglePress(Keys.Enter, keyboard, previousKeyboardState))
			{
				OnUserAction(UserAction.OK);
			}
			else if (Util.SinglePress(Keys.Escape, keyboard, previousKeyboardState))
			{
				OnUserAction(UserAction.Cancel);
			}
			previousKeyboardState = keyboard;
		}

		/// <summary>
		/// A is OK and B is Cancel on the controlling player's pad, each once per press.
		/// </summary>
		protected virtual void HandleXBoxInputs()
		{
			GamePadState pad = GamePad.GetState(BaseState.controllingPlayer);
			if (Util.SinglePress(Buttons.A, pad, previousGamepadState))
			{
				OnUserAction(UserAction.OK);
			}
			else if (Util.SinglePress(Buttons.B, pad, previousGamepadState))
			{
				OnUserAction(UserAction.Cancel);
			}
			previousGamepadState = pad;
		}
	}
}
