#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio; 
#endregion // using

namespace Common
{
	/// <summary> 
	///  Helper class for emitting particles from a moving object. 
	/// </summary> 
    public class ParticleEmitter
    {
        #region Members and constructor

            /// <summary>
            /// Spawns particles at an even time spacing along the object's path, carrying
            /// fractional time between updates.
            /// </summary>
            ParticleSystem particleSystem;

            float timeBetweenParticles;
            
            Vector3 previousPosition;

            float timeLeftOver = 0;

            public ParticleEmitter(ParticleSystem particleSystem,
                                    float particlesPerSecond,
                                    Vector3 initialPosition)
            {
                this.particleSystem = particleSystem;

                // Interval in seconds; 20 particles per second gives 0.05 s. Zero particles per
                // second gives an infinite interval, so nothing is emitted.
                this.timeBetweenParticles = 1 / particlesPerSecond;

                previousPosition = initialPosition;
            }

        #endregion // Members and constructor


        #region Embellishments

            /// <summary>
            /// Updates the ParticleEmitter instance.
            /// </summary>
            public void Update(GameTime gameTime, Vector3 newPosition)
            {
                if (gameTime == null)
                {
                    throw new ArgumentNullException("gameTime");
                }

                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Zero-length frames emit nothing and avoid dividing by zero; the position is
                // still updated.
                if (elapsedTime > 0)
                {
                    // Works out the speed of the particle.
                    Vector3 velocity = (newPosition - previousPosition) / elapsedTime;

                    float totalElapsedTime = timeLeftOver + elapsedTime;
                    // Starts negative so the first particle lands where the interval left over
                    // from the last frame completes.
                    float currentTime = -timeLeftOver;

                    // If we had any time left over that we didn't use during the
                    // previous update, start the first particle at that time.

                    while (totalElapsedTime > timeBetweenParticles)
                    {
                        currentTime += timeBetweenParticles;
                        totalElapsedTime -= timeBetweenParticles;

                        // Work out the optimal position for this particle. This will produce
                        // evenly spaced particles regardless of the object speed, particle
                        // creation frequency, or game update rate.

                        float mu = currentTime / elapsedTime;

                        Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                        // Create the particle.
                        particleSystem.AddParticle(position, velocity);
                    }

                    // Unused remainder, below one interval, carried into the next update.
                    timeLeftOver = totalElapsedTime;
                }

                previousPosition = newPosition;
            }
        #endregion // Embellishments
    } // class ParticleEmitter
} // namespace Common
