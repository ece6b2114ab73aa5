using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace QbTron3D.Panels
{
    /// <summary>
    /// Abstract class that represents a panel of the game
    /// </summary>
    public abstract class Panel
    {
        protected readonly float scale;
        protected readonly Texture2D panel;
        protected Rectangle panelRect;
        protected readonly SpriteBatch spriteBatch;

        /// <summary>
        /// A function that implementing methods will use to define their resource string
        /// </summary>
        /// <returns>the name of the resource file (.png)</returns>
        protected abstract string GetResourceName();

        /// <summary>
        /// A function that implementing methods will use to define their x offset on the game window.
        /// Used to set their position when initialization.
        /// </summary>
        /// <returns>x value</returns>
        protected abstract int GetOffset();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="graphics">the graphis device manager</param>
        /// <param name="content">the content manager for the game</param>
        public Panel(GraphicsDeviceManager graphics, ContentManager content)
        {
            // Scales panels relative to GameConstants.MaxRes, so a viewport exactly that tall
            // draws textures at native size; half that height gives scale 0.5.
            scale = (float)graphics.GraphicsDevice.Viewport.Height / GameConstants.MaxRes;
            // GetResourceName is virtual and called from the base constructor, so subclasses must
            // not rely on their own fields set in their constructors.
            panel = content.Load<Texture2D>($"Textures\\{GetResourceName()}");
            // Truncation to int can shrink a 101-pixel texture at scale 0.5 to 50 pixels.
            panelRect.Width = (int)(panel.Width * scale);
            panelRect.Height = (int)(panel.Height * scale);
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            // Y stays 0, so every panel is drawn from the top edge.
            panelRect.X += GetOffset();
        }

        /// <summary>
        /// getter for the x position
        /// </summary>
        /// <remarks>used in building the hud so that tiles extend underneath the panels</remarks>
        public int X
        {
            get
            {
                // Reads GetOffset again rather than panelRect.X, so the offset must be constant
                // for X to match the drawn position.
                return GetOffset();
            }
        }

        /// <summary>
        /// getter for the panel's width
        /// </summary>
        /// <remarks>used in determining the x offset for the hud's border</remarks>
        public int Width
        {
            get
            {
                return panelRect.Width;
            }
        }

        /// <summary>
        /// Base draw function that draws the panel itself
        /// </summary>
        /// <remarks>Called by the draw function of inheriting classes</remarks>
        public virtual void Draw()
        {
            spriteBatch.Begin();
            spriteBatch.Draw(panel, panelRect, Color.White);
            spriteBatch.End();
        }
    }
}
