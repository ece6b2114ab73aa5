/*
 * Draws a vertical menu of options, moves a highlight through the visible ones and applies the
 * chosen one. Update advances a shared phase, alpha, that spins the selector model, renders it
 * into the selectorIcon texture and makes the highlighted text wobble in Draw. The input handlers
 * move index past hidden entries. On confirm they call Select on the option, then FireClosedEvent,
 * which passes the close on only when the option is enabled or the action is Cancel. Each handler
 * saves the current input state last, so the next frame sees only new presses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Common.GameStates;
using Common.Options;

namespace Common.Dialogs
{
	public sealed class OptionsDialog : Dialog
	{
		private static readonly Color NormalColor = new Color(0, 255, 0);
		private static readonly Color HighlightColor = new Color(255, 0, 0);

		/// <summary>
		/// Margins are in unscaled pixels; Draw multiplies them by scale.
		/// </summary>
		private int leftMargin = 75;
		private int topMargin = 100;

		private BaseOptions options;
		private float alpha = 0;
		/// <summary>
		/// Position in options.Items, counting hidden entries, not the position among drawn rows.
		/// </summary>
		private int index;
		private GameObject selector;
		private Texture2D selectorIcon;
		/// <summary>
		/// Fixed 100 by 60 pixels times scale, the size of the texture the selector model is
		/// rendered into.
		/// </summary>
		private readonly Rectangle selectorRect;
		/// <summary>
		/// Used only to render the selector model, kept close at distance -85 so it fills the small
		/// icon.
		/// </summary>
		private Camera camera;
	
		public int Selected { get { return this.index; } set { this.index = value; } }
		public BaseOptions Options { get { return this.options; } set { this.options = value; } }
		public int LeftMargin { get { return this.leftMargin; } set { this.leftMargin = value; } }
		public int TopMargin { get { return this.topMargin; } set { this.topMargin = value; } }
		public GameObject Selector { set { this.selector = value; } }

		public OptionsDialog(BaseOptions options, GraphicsDeviceManager graphics, String background)
			: base(graphics, background)
		{
			this.options = options;
			camera = new Camera(graphics);
			camera.Distance = -85;
			selectorRect = new Rectangle(0, 0, (int)(100 * scale), (int)(60 * scale));
		}

		public override void Draw()
		{
			if (IsActive)
			{
				base.Draw();

				// Disabled entries use this fixed dark gray.
				Color gray = new Color(80,80,80);


				// Example with scale 1, LeftMargin 75 and TopMargin 100: text starts at Position.X
				// + 125 and the first row at Position.Y + 160.
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
				{
					float vpos = Position.Y;
					float hpos = Position.X + (LeftMargin + 50) * scale;
					vpos += (TopMargin + 60) * scale;

					// Counts every item, hidden ones too, so it stays in step with index.
					int i = 0;
					foreach (Option option in options.Items)
					{
						if (option.Visible)
						{
							if (i == index)
							{
	                            // Until Update has rendered a selector model, a dash marks the
	                            // row.
	                            if (selectorIcon == null)
	                            {
									spriteBatch.DrawString(font, "-", new Vector2(hpos - 60 * scale, vpos),
										option.Enabled ? HighlightColor : gray, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
	                            }
	                            else
	                            {
									spriteBatch.Draw(selectorIcon, new 
									    Vector2(hpos - 80 * scale, vpos), Color.White);
								}

								// The highlighted text is shifted right by 10 and swings by up to
								// 3 times scale as alpha turns.
								spriteBatch.DrawString(font, option.ToString(), new Vector2(GetOffset(hpos + 10 * scale), vpos),
									option.Enabled ? HighlightColor : gray, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
							}
							else
							{

								spriteBatch.DrawString(font, option.ToString(), new Vector2(hpos, vpos),
									option.Enabled ? NormalColor : gray, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
							}
							// Only visible rows take space, 65 times scale each.
							vpos += 65 * scale;
						}
						i++;
					}
				}
				spriteBatch.End();
			}
		}

		/// <summary>
		/// A confirm on a disabled entry is swallowed, so the dialog stays open, but Cancel always
		/// gets through.
		/// </summary>
		protected override void FireClosedEvent(UserAction action)
		{
			if (options[Selected].Enabled || action == UserAction.Cancel)
				base.FireClosedEvent(action);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			if (IsActive && selector != null)
			{
				// Re-rendered every frame while the dialog is active, so the icon follows the
				// selector's spin.
				selectorIcon = GraphicsProxy.GameObjectsToTexture(selectorRect, new GameObject[] { selector },
					camera.ViewMatrix, camera.ProjectionMatrix);
			}
			// Advances 0.2 per update and wraps at 2π, so the wobble period is about 31 updates.
			alpha = (alpha + 0.2f) % (2 * MathHelper.Pi);
			if (selector != null) selector.orientation.Y += alpha / 100;

			// Runs every update, so that entry stays hidden however it was set.
			if (options.Contains("Unlock Full Game"))
			{
				options["Unlock Full Game"].Visible = false;
			}

		}

		private float GetOffset(float p)
		{
			return (float)(p + 3 * Math.Cos(alpha) * scale);
		}

		/// <summary>
		/// Steps up, wrapping from 0 to the last entry, and skips hidden ones. It needs at least
		/// one visible option, or the loop never ends.
		/// </summary>
		private void DecrementIndex()
		{
			do
			{
				index--;
				if (index < 0) index = options.Count - 1;
			} while (!options[index].Visible);

			SoundProxy.PlaySound("MENU");
		}

		private void IncrementIndex()
		{
			// Same as DecrementIndex but downward, wrapping from the last entry back to 0.
			index = (index + 1) % options.Count;
			while (!options[index].Visible)
			{
				index = (index + 1) % options.Count;
			}

			SoundProxy.PlaySound("MENU");
		}

		protected override void HandlePCInputs()
		{
			KeyboardState keyboard = Keyboard.GetState();
			
			// SinglePress compares against the saved state, so holding a key acts only once.
			if (Util.SinglePress(Keys.Escape, keyboard, previousKeyboardState))
			{
				Hide();
				FireClosedEvent(UserAction.Cancel);
			}
			else if (Util.SinglePress(Keys.Enter, keyboard, previousKeyboardState))
			{
				if (options[index].Enabled)
				{
					SoundProxy.PlaySound("SELECTED");
					options[index].Select();
					FireClosedEvent(UserAction.OK);
				}
			}
			else if (keyboard.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up))
			{
				DecrementIndex();
			}
			else if (keyboard.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down))
			{
				IncrementIndex();
			}

			previousKeyboardState = keyboard;
		}


		/// <summary>
		/// Unlike the keyboard handler, a confirm and a move can both happen in the same frame.
		/// </summary>
		protected override void HandleXBoxInputs()
		{
			GamePadState pad = GamePad.GetState(BaseState.controllingPlayer);
			if (Util.SinglePress(Buttons.B, pad, previousGamepadState))
			{
				Hide();
				FireClosedEvent(UserAction.Cancel);
			}
			else
			{
				if (Util.SinglePress(Buttons.A, pad, previousGamepadState) && options[index].Enabled)
				{
					SoundProxy.PlaySound("SELECTED");
					options[index].Select();
					FireClosedEvent(UserAction.OK);
				}

                // Up is pressed.
                if (pad.ThumbSticks.Left.Y > 0 && (previousGamepadState.ThumbSticks.Left.Y == 0 || previousGamepadState.ThumbSticks.Left.Y < 0) ||
                    pad.DPad.Up == ButtonState.Pressed && previousGamepadState.DPad.Up == ButtonState.Released)
                {
                    DecrementIndex();
                    // Down is pressed.
                }
                else if (pad.ThumbSticks.Left.Y < 0 && (previousGamepadState.ThumbSticks.Left.Y == 0 || previousGamepadState.ThumbSticks.Left.Y > 0) ||
                         pad.DPad.Down == ButtonState.Pressed && previousGamepadState.DPad.Down == ButtonState.Released)
                {
                    IncrementIndex();
                }
			}
            previousGamepadState = pad;
		}
	}
}
