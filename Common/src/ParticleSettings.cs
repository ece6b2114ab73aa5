using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Common
{
	/// <summary>
	/// Look and motion of the particles in a ParticleSystem, filled in by InitializeSettings.
	/// Each Min/Max pair is a range a particle's value is picked from.
	/// </summary>
	public sealed class ParticleSettings
	{
		public string TextureName;

		/// <summary>
		/// How many particles can be alive at once; further ones are dropped.
		/// </summary>
		public int MaxParticles;

		/// <summary>
		/// Lifetime of a particle.
		/// </summary>
		public TimeSpan Duration;

		/// <summary>
		/// How much the effect varies the lifetime from particle to particle; 0 for none.
		/// </summary>
		public float DurationRandomness;

		public float MinHorizontalVelocity;
		public float MaxHorizontalVelocity;

		public float MinVerticalVelocity;
		public float MaxVerticalVelocity;

		public Vector3 Gravity;

		/// <summary>
		/// Speed at the end of a particle's life as a fraction of its starting speed.
		/// </summary>
		public float EndVelocity = 1;

		public Color MinColor = Color.White;
		public Color MaxColor = Color.White;

		public float MinRotateSpeed;
		public float MaxRotateSpeed;

		public float MinStartSize;
		public float MaxStartSize;

		public float MinEndSize;
		public float MaxEndSize;

		public Blend SourceBlend = Blend.SourceAlpha;
		public Blend DestinationBlend = Blend.InverseSourceAlpha;
	}
}
