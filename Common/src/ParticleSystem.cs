using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Common
{
	/// <summary>
	/// Point-sprite particles animated on the GPU by FX\ParticleEffect. The CPU only adds and
	/// retires particles; subclasses choose the look through InitializeSettings.
	/// </summary>
	public abstract class ParticleSystem : DrawableGameComponent
	{
		private readonly ContentManager content;
		private readonly ParticleSettings settings = new ParticleSettings();

		private Effect effect;
		private Texture2D texture;
		private VertexDeclaration vertexDeclaration;

		/// <summary>
		/// Alive particles, oldest first, in particles[0..activeCount).
		/// </summary>
		private ParticleVertex[] particles;
		private int activeCount;

		/// <summary>
		/// Seconds since the system started; particles are stamped with it when added.
		/// </summary>
		private float currentTime;

		private Matrix view;
		private Matrix projection;

		protected ParticleSystem(Game game, ContentManager content)
			: base(game)
		{
			this.content = content;
		}

		protected abstract void InitializeSettings(ParticleSettings settings);

		public override void Initialize()
		{
			InitializeSettings(settings);
			particles = new ParticleVertex[settings.MaxParticles];
			base.Initialize();
		}

		/// <summary>
		/// Each system gets its own copy of the effect, since the settings are stored in the
		/// effect's parameters.
		/// </summary>
		protected override void LoadContent()
		{
			texture = content.Load<Texture2D>(settings.TextureName);
			effect = content.Load<Effect>(@"FX\ParticleEffect").Clone(GraphicsDevice);

			EffectParameterCollection parameters = effect.Parameters;
			parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);
			parameters["DurationRandomness"].SetValue(settings.DurationRandomness);
			parameters["Gravity"].SetValue(settings.Gravity);
			parameters["EndVelocity"].SetValue(settings.EndVelocity);
			parameters["MinColor"].SetValue(settings.MinColor.ToVector4());
			parameters["MaxColor"].SetValue(settings.MaxColor.ToVector4());
			parameters["RotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
			parameters["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
			parameters["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));

			vertexDeclaration = new VertexDeclaration(GraphicsDevice, ParticleVertex.VertexElements);
		}

		public void SetCamera(Matrix view, Matrix projection)
		{
			this.view = view;
			this.projection = projection;
		}

		/// <summary>
		/// Adds a particle moving with the given velocity plus a random horizontal and vertical
		/// velocity from the settings. Nothing is added while MaxParticles are alive.
		/// </summary>
		public void AddParticle(Vector3 position, Vector3 velocity)
		{
			if (activeCount < particles.Length)
			{
				float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity,
					settings.MaxHorizontalVelocity, (float)Util.Random.NextDouble());
				double horizontalAngle = Util.Random.NextDouble() * MathHelper.TwoPi;

				velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
				velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
				velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity,
					settings.MaxVerticalVelocity, (float)Util.Random.NextDouble());

				particles[activeCount].Position = position;
				particles[activeCount].Velocity = velocity;
				particles[activeCount].Random = new Color((byte)Util.Random.Next(256),
					(byte)Util.Random.Next(256), (byte)Util.Random.Next(256), (byte)Util.Random.Next(256));
				particles[activeCount].Time = currentTime;
				activeCount++;
			}
		}

		/// <summary>
		/// Advances the clock and retires the particles that have lived for Duration.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

			float duration = (float)settings.Duration.TotalSeconds;
			int retired = 0;
			while (retired < activeCount && currentTime - particles[retired].Time >= duration)
			{
				retired++;
			}
			if (retired > 0)
			{
				activeCount -= retired;
				Array.Copy(particles, retired, particles, 0, activeCount);
			}

			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			if (activeCount > 0)
			{
				GraphicsDevice device = GraphicsDevice;

				effect.Parameters["View"].SetValue(view);
				effect.Parameters["Projection"].SetValue(projection);
				effect.Parameters["ViewportHeight"].SetValue((float)device.Viewport.Height);
				effect.Parameters["CurrentTime"].SetValue(currentTime);
				effect.Parameters["Texture"].SetValue(texture);

				RenderState renderState = device.RenderState;
				renderState.AlphaBlendEnable = true;
				renderState.SourceBlend = settings.SourceBlend;
				renderState.DestinationBlend = settings.DestinationBlend;
				renderState.PointSpriteEnable = true;
				renderState.DepthBufferWriteEnable = false;

				device.VertexDeclaration = vertexDeclaration;

				effect.Begin();
				foreach (EffectPass pass in effect.CurrentTechnique.Passes)
				{
					pass.Begin();
					device.DrawUserPrimitives(PrimitiveType.PointList, particles, 0, activeCount);
					pass.End();
				}
				effect.End();

				renderState.PointSpriteEnable = false;
				renderState.AlphaBlendEnable = false;
				renderState.DepthBufferWriteEnable = true;
			}

			base.Draw(gameTime);
		}
	}
}
