using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace Common.Scene
{
	/// <summary>
	/// Builds scene objects from named content resources.
	/// </summary>
	public interface IObjectFactory
	{
		GameObject Create(ContentManager content, String resource);
		void Reset();
	}

	public interface IScene
	{
		/// <summary>
		/// Gets the associated Camera with this IScene implementor.
		/// </summary>
		Camera Camera { get; }

		/// <summary>
		/// Looks up an object by the name it was loaded under.
		/// </summary>
		GameObject this[String name] { get; }
		GameObject[] Objects { get; }

		GameObject Load(String id, String resource, ContentManager content);
		void Reset();
	}
}
