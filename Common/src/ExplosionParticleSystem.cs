using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Common
{
	/// <summary>
	/// Custom particle system for creating the explosion effect.
	/// </summary>
	public sealed class ExplosionParticleSystem : ParticleSystem
	{


		public ExplosionParticleSystem(Game game, ContentManager content)
			: base(game, content)
		{
		}


		/// <summary>
		/// Set the properties that will be used by our explosion particle system.
		/// </summary>
		protected override void InitializeSettings(ParticleSettings settings)
		{
			settings.TextureName = @"Textures\explosion";

			// Only 100 particles exist at once, enough for a few bursts.
			settings.MaxParticles = 100;

			settings.Duration = TimeSpan.FromSeconds(2);

			settings.DurationRandomness = 1;

			settings.MinHorizontalVelocity = 20;
			settings.MaxHorizontalVelocity = 30;

			settings.MinVerticalVelocity = -20;
			settings.MaxVerticalVelocity = 20;

			// Particles slow from their launch speed to a stop by the end of their life.
			settings.EndVelocity = 0;

			// Grey colours under additive blending lighten the scene rather than darken it.
			settings.MinColor = Color.DarkGray;
			settings.MaxColor = Color.Gray;

			settings.MinRotateSpeed = -4;
			settings.MaxRotateSpeed = 4;

			settings.MinStartSize = 10;
			// Every particle starts at size 10 and ends at 10 to 20.
			settings.MaxStartSize = 10;

			settings.MinEndSize = 10;
			settings.MaxEndSize = 20;

			

			// Use additive blending.
			settings.SourceBlend = Blend.SourceAlpha;
			settings.DestinationBlend = Blend.One;
		}
	}
}
