/*
 * A scene that builds its objects with a model-caching factory.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Common.Scene
{
	public sealed class DefaultScene : BaseScene
	{
		/// <summary>
		/// Static, so every DefaultScene shares one model cache, and a Reset on it affects them
		/// all.
		/// </summary>
		private static readonly IObjectFactory factory = new DefaultObjectFactory();

		public DefaultScene(GraphicsDeviceManager graphics): base(graphics){}

		protected override IObjectFactory ObjectFactory
		{
			get { return DefaultScene.factory; }
		}
	}
}
