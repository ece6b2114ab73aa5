using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Common.Scene
{
	/// <summary>
	/// Scene holding objects by id, in load order, built by the subclass's object factory.
	/// </summary>
	public abstract class BaseScene : IScene
	{
		private readonly OrderedDictionary<string, GameObject> objects = new OrderedDictionary<string, GameObject>();

		public Camera Camera { get; private set; }

		protected abstract IObjectFactory ObjectFactory { get; }

		protected BaseScene(GraphicsDeviceManager graphics)
		{
			Camera = new Camera(graphics);
		}

		public GameObject this[String name]
		{
			get { return objects[name]; }
		}

		/// <summary>
		/// The live objects in load order; objects no longer live are dropped from the scene.
		/// </summary>
		public GameObject[] Objects
		{
			get
			{
				for (int i = objects.Count - 1; i >= 0; i--)
				{
					if (!objects.GetAt(i).Value.live) objects.RemoveAt(i);
				}
				GameObject[] result = new GameObject[objects.Count];
				objects.Values.CopyTo(result, 0);
				return result;
			}
		}

		/// <summary>
		/// Creates an object from the resource and stores it under id, replacing any object
		/// already stored there.
		/// </summary>
		public GameObject Load(String id, String resource, ContentManager content)
		{
			GameObject gameObject = ObjectFactory.Create(content, resource);
			objects[id] = gameObject;
			return gameObject;
		}

		public void Reset()
		{
			objects.Clear();
			ObjectFactory.Reset();
		}
	}
}
