/*
 * Builds one transparent, white-tinted game object from the q mesh and red_datum texture, placed
 * 10 units below the origin, and exposes it through a get-only property.
 */
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace QbTron3D.Dialogs
{
    public sealed class Pointer3D
    {
        private readonly GameObject q;

        public GameObject GameObject { get { return q; } }


        public Pointer3D(ContentManager content)
        {
            q = new DefaultGameObject(content.Load<Model>(@"Meshes\q"));
            q.position.Y = -10f;
            q.transparent = true;
            q.color = Color.White;
            q.texture = content.Load<Texture2D>(@"Textures\red_datum");
        }

    }
}
