using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Common
{
	/// <summary>
	/// Custom particle system for creating the fire effect.
	/// </summary>
	public sealed class FireParticleSystem : ParticleSystem
	{


		public FireParticleSystem(Game game, ContentManager content):
			base(game, content)
		{
		}


		/// <summary>
		/// Set the properties that will be used by out fire particle system.
		/// </summary>
		protected override void InitializeSettings(ParticleSettings settings)
		{
			settings.TextureName = "fire";

			// Caps how many fire particles can be alive at once.
			settings.MaxParticles = 2400;

			settings.Duration = TimeSpan.FromSeconds(2);

			settings.DurationRandomness = 1;

			settings.MinHorizontalVelocity = 0;
			settings.MaxHorizontalVelocity = 15;

			settings.MinVerticalVelocity = -10;
			settings.MaxVerticalVelocity = 10;

			// Positive Y gravity makes the flames rise.
			settings.Gravity = new Vector3(0, 15, 0);

			// Low alpha, 10 to 40, lets overlapping particles build up brightness gradually under
			// additive blending.
			settings.MinColor = new Color(255, 255, 255, 10);
			settings.MaxColor = new Color(255, 255, 255, 40);

			settings.MinStartSize = 5;
			settings.MaxStartSize = 10;

			settings.MinEndSize = 10;
			// Particles grow from 5–10 up to 10–40, so the flame widens as it rises.
			settings.MaxEndSize = 40;

			

			// Use additive blending.
			settings.SourceBlend = Blend.SourceAlpha;
			settings.DestinationBlend = Blend.One;
		}
	}
}
