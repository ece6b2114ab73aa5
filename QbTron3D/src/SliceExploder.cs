/*
 * Clears the full slices of a stack and plays effects for them. Explode clears each full slice,
 * compresses the stack, starts a camera shake and controller vibration, plays a sound, and seeds
 * explosion and smoke particles at the depth of the first cleared slice. Update must run every
 * frame: while the shake amplitude is non-zero it advances the explosion, the emitters and the
 * shake, and afterward it stops the vibration. Stop ends the vibration at once.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.GameStates;
using Microsoft.Xna.Framework;

namespace QbTron3D
{
    public sealed class SliceExploder
    {
        private readonly Stack stack;
        private readonly CameraShaker shaker;

        private Vibration vibration;
        private ParticleSystem explosion;
        private ParticleEmitter explosionEmitter;
        private ParticleSystem smoke;
        private ParticleEmitter smokeEmitter;

        public SliceExploder(Stack stack, Camera camera, ParticleSystem explosion, ParticleSystem smoke)
        {
            this.stack = stack;
            this.shaker = new CameraShaker(camera);
            this.explosion = explosion;
            this.smoke = smoke;
            // The particle systems receive the camera matrices only here; the shake later changes
            // only the camera's LookAt.
            explosion.SetCamera(camera.ViewMatrix, camera.ProjectionMatrix);
            smoke.SetCamera(camera.ViewMatrix, camera.ProjectionMatrix);
        }

        public void Update(GameTime time)
        {
            if (shaker.ShakeInProgress)
            {
                this.explosion.Update(time);
                // The emitters exist only after the first Explode that cleared something, and both
                // are created together.
                if (this.explosionEmitter != null)
                {
                    explosionEmitter.Update(time, Vector3.Zero);
                    smokeEmitter.Update(time, Vector3.Zero);
                }

                if (this.vibration != null)
                    vibration.Update();
                shaker.Shake();
            }
            else
            {
                if (this.vibration != null)
                    vibration.Stop();
            }
        }

        /// <summary>
        /// Clear all the full slices.
        /// </summary>
        /// <returns>The number of slices cleared.</returns>
        public int Explode()
        {
            int cnt = 0;
            // z counts slices from 1, so a first full slice at index 0 puts the blast at Z = 10
            // with CubeSize 10.
            int z = 0;
            var explodePos = Vector3.Zero;
            foreach (Stack.Slice slice in stack.slices)
            {
                z++;
                if (slice.IsFull)
                {
                    slice.Clear(true);
                    cnt++;
                    // Only the first full slice sets the blast depth; any later ones cleared in
                    // the same call share it.
                    if (cnt == 1)
                    {
                        explodePos.Z = z * GameConstants.CubeSize;
                    }
                }
            }

            if (cnt > 0)
            {
                stack.Compress();
                shaker.Start();
                // Each explosion creates a new Vibration that replaces the previous one.
                vibration = new Vibration(BaseState.controllingPlayer, 0.2f, 0.2f);
                SoundProxy.PlaySound("COLLAPSE");  
                InitializeParticleSystem(explosion, explodePos, 100);
                this.explosionEmitter = new ParticleEmitter(explosion, 200, explodePos);
                InitializeParticleSystem(smoke, explodePos, 20);
                this.smokeEmitter = new ParticleEmitter(smoke, 200, explodePos);
            }

            return cnt;

        }

        private void InitializeParticleSystem(ParticleSystem system, Vector3 explodePos, int items)
        {
            for (int i = 0; i < items; i++)
            {
                // Offsets span the stack's width and height centred on zero, so a width of 4 gives
                // values from −20 up to 20 with CubeSize 10.
                var xPos = Util.Random.Next(-stack.width * GameConstants.CubeSize / 2, stack.width * GameConstants.CubeSize / 2);
                var yPos = Util.Random.Next(-stack.height * GameConstants.CubeSize / 2, stack.height * GameConstants.CubeSize / 2);

                // Each particle starts with zero velocity in the blast's Z plane.
                system.AddParticle(explodePos + new Vector3(xPos, yPos, 0), Vector3.Zero);
            }
        }

        internal void Stop()
        {
            if (this.vibration != null)
                this.vibration.Stop();
        }

        class CameraShaker
        {
            private static readonly float MaxAmplitude = 0.5f;

            /// <summary>
            /// These fields are static, so all CameraShaker instances share one shake, and a Start
            /// on any of them restarts it for all.
            /// </summary>
            private static float alpha = 0;
            private static float amplitude = 0;

            private readonly Camera camera;

            public bool ShakeInProgress
            {
                get { return amplitude != 0; }
            }

            public CameraShaker(Camera camera)
            {
                this.camera = camera;
            }

            internal void Start()
            {
                alpha = 0;
                amplitude = MaxAmplitude;
            }

            internal void Shake()
            {
                Vector3 pos = camera.LookAt;
                // X and Y are overwritten rather than offset, using the same cosine, so the
                // look-at point swings diagonally. Alpha advances 45 degrees per call: the first
                // call gives 0.5, the second 0.49 × 0.707 ≈ 0.35.
                pos.Y = (float) (amplitude*Math.Cos(MathHelper.ToRadians(alpha)));
                pos.X = (float) (amplitude*Math.Cos(MathHelper.ToRadians(alpha)));

                amplitude -= 0.01f;
                alpha += 45;
                // Amplitude falls 0.01 per call, so the shake lasts about 50 calls. Clamping keeps
                // float rounding from going below zero, which lets ShakeInProgress turn false.
                amplitude = MathHelper.Clamp(amplitude, 0, MaxAmplitude);

                this.camera.LookAt = pos;
            }
        }
    }
}
