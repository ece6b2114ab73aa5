/*
 * Builds scene objects from mesh resources and caches each loaded Model by resource name. Each
 * Create returns a new object, but every object with the same resource shares one Model.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Common.Scene
{
	/// <summary>
	/// Creates the Scene objects to render.
	/// </summary>
	public class DefaultObjectFactory : IObjectFactory
	{
		private readonly Dictionary<String, Model> loaded = new Dictionary<string, Model>();

		public GameObject Create(ContentManager content, string resource)
		{
			Model model;
			if (loaded.ContainsKey (resource)) {
				model = loaded[resource];
			} else {
				// Loads from the Meshes folder, for example resource "ball" becomes "Meshes\ball".
				model = content.Load<Model>(String.Format("Meshes\\{0}", resource));
				loaded[resource]=model;
			}
			
			return new DefaultGameObject(model);
		}

		public void Reset()
		{
			// Only drops the cache; the next Create for a name loads it again through the
			// ContentManager.
			loaded.Clear ();
		}
	}
}
