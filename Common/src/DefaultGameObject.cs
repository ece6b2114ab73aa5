using Microsoft.Xna.Framework.Graphics;

namespace Common
{
    /// <summary>
    /// Repräsentiert ein GameObject.
    /// </summary>
    public class DefaultGameObject : GameObject
    {
        /// <summary>
        /// Erzeugt ein leeres neues GameObject.
        /// </summary>
        public DefaultGameObject() : base(null) { }

        /// <summary>
        /// Erzeugt ein neues GameObject.
        /// </summary>
        /// <param name="model">Das Model.</param>
        public DefaultGameObject(Model model) : base(model) { }

        /// <summary>
        /// Updatet das GameObject.
        /// </summary>
        /// <param name="time">Die Spielzeit.</param>
        public override void Update(Microsoft.Xna.Framework.GameTime time) { }
    }
}
