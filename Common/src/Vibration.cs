/*
 * Keeps one gamepad's motor speeds and applies them to that player's pad.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Common
{
	public sealed class Vibration
	{
		private float leftSpin;
		private float rightSpin;
		private readonly PlayerIndex player;

		private bool IsActive { get; set; }

		/// <summary>
		/// While IsActive is false, which is its starting value, each call sends the stored speeds
		/// again.
		/// </summary>
		public void Update()
		{
			if (!IsActive)
			{
    			GamePad.SetVibration(player, leftSpin, rightSpin);
			}
			else
			{
				Stop();
				IsActive = true;
			}
		}

		public Vibration(PlayerIndex player, float leftSpin, float rightSpin)
		{
			this.leftSpin = leftSpin;
			this.rightSpin = rightSpin;
			this.player = player;
		}

		/// <summary>
		/// Zeroes the stored speeds too, so later updates send zero.
		/// </summary>
		public void Stop()
		{
			leftSpin = 0;
			rightSpin = 0;
			GamePad.SetVibration(player, leftSpin, rightSpin);
		}
	}
}
