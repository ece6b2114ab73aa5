/*
 * Tunes a particle system for a slow plume of smoke: up to 600 large particles lasting ten
 * seconds, growing from 5 to 10 up to between 50 and 200.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Common.GameStates;
#endregion // using

namespace Common
{
	internal class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";

            // A longer lifetime needs a larger cap to keep a steady plume.
            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(10);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            // Both bounds are positive, so every particle starts moving upward.
            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 20;

            // Set gravity upside down, so the smoke will float upward.
            settings.Gravity = new Vector3(-20, -5, 0);

            settings.EndVelocity = .75f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // Start and end sizes are picked at random within their ranges.
            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 50;
            settings.MaxEndSize = 200;
        }
    }
}
