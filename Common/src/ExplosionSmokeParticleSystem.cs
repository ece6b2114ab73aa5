/*
 * Tunes a particle system for explosion smoke: up to 200 smoke-textured particles that last four
 * seconds, rise or sink at random, fall under gravity and grow from size 1 to between 10 and 20.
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
    public sealed class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Textures\\smoke";

            // Caps how many particles can be alive at once.
            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 50;

            // A negative minimum lets some particles start moving downward.
            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 50;

            // Pulls particles down at 20 units per second squared along Y.
            settings.Gravity = new Vector3(0, -20, 0);

            settings.EndVelocity = 0;

            settings.MinColor = Color.LightGray;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            // Equal bounds give every particle the same start size.
            settings.MinStartSize = 1;
            settings.MaxStartSize = 1;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 20;
        }
    }
}
