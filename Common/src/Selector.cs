/*
 * A scene object that bobs up and down, drawn with pitch, yaw and roll from orientation, then
 * scale, then a move to the bobbing position. Update computes that position from position and a
 * growing phase, and Transform reads it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Common.GameStates;
using Common.Scene;
#endregion // using

namespace Common
{
	public sealed class Selector : DefaultGameObject
    {
		private float alpha = 0;
		private static readonly float RotationSpeed = 0.02f;
		private static readonly float Amplitude = 3;
        /// <summary>
        /// Position used for drawing; position holds the resting point.
        /// </summary>
        public Vector3 animatedPosition;
        
        public int level = 1;
        
		public Selector(Model model) : base(model)
        { 
            // Pitches the model a quarter turn.
            orientation.X = -(float)Math.PI / 2;
            position = new Vector3(0, 0, 0);
            color = Color.SkyBlue;
        }

		public override void Update(GameTime time)
        {
			alpha += RotationSpeed % (2 * MathHelper.Pi);
			// With Amplitude 3 the object swings between 2 and 8 units above position.Y.
			animatedPosition.Y = position.Y + 5 + Amplitude * (float)Math.Cos(alpha * 5);
            animatedPosition.X = position.X;
            animatedPosition.Z = position.Z;
        }

		public override Matrix Transform
		{
			get
			{
				// Rotation comes before scale and translation, so the object turns in place before
				// it is moved.
				Matrix ret = Matrix.CreateFromYawPitchRoll(orientation.Y, orientation.X, orientation.Z) *
					Matrix.CreateScale(scale) *
					Matrix.CreateTranslation(animatedPosition);

                return ret;
            }
        }
    }
}
