using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Common.Scene
{
	/// <summary>
	/// Implements a basic Object that is rendered in a BasicScene type.
	/// </summary>
	public class DefaultGameObject : Common.DefaultGameObject
	{
		/// <summary>
		/// Model-backed object with no behaviour beyond GameObject.
		/// </summary>
		public DefaultGameObject(Model model) : base(model) {}
	}
}
