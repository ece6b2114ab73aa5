/*
 * Plays the intro logo sequence. LoadContent builds a small scene with a spinning logo model, a
 * pane and a sign. Each Update spins the logo and steps the alpha of a full-screen white overlay
 * down, then back up. Draw renders the logo into a texture for the pane from a mirrored camera
 * elevation, draws the scene, and lays the overlay on top. The state reports IsComplete once the
 * overlay is nearly opaque again, and the logo sound starts on the first unsuspended update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Common.Scene;

namespace Common.GameStates {
    public sealed class LogoState : BaseState
    {
        public override GamerPresenceMode PresenceMode { get { return GamerPresenceMode.AtMenu; } }

        // graphics
        SpriteBatch spriteBatch;

        /// <summary>
        /// Guards PlaySound so the logo sound starts only once per state instance.
        /// </summary>
        bool logoPlayed = false;
        IScene scene;

        Texture2D blank;
        Texture2D mask;

        Rectangle blankRect = new Rectangle(0, 0, 600, 600);
        Rectangle paneRect = new Rectangle(0, 0, 512, 512);

        Rectangle screenRect;
        Color color = Color.White;

        GameObject logo;
        GameObject pane;

        /// <summary>
        /// False while the overlay fades away and the logo grows. It is set once alpha is 3 or
        /// below, and after that alpha only climbs.
        /// </summary>
        bool fadingOut;

        public LogoState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
            : base(graphics, content, previous, next) {
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            screenRect = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
        }

        /// <summary>
        /// Only the fading-out phase can reach this. LoadContent starts alpha at 250 and the first
        /// phase lowers it.
        /// </summary>
        public override bool IsComplete { get { return color.A > 253; } }

        public override void LoadContent() {
            // Replaces the batch created in the constructor with one bound to the current graphics
            // device.
            spriteBatch.Dispose();
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            scene = new DefaultScene(graphics);
            scene.Camera.Angle = 0;
            scene.Camera.Distance = -1030;
            scene.Camera.LookAt = new Vector3(0, 10, 0);

            logo = scene.Load("logo", "logo", content);
            logo.scale = 0.002f;
            logo.color = Color.White;
            logo.texture = content.Load<Texture2D>(@"Textures\logo");
            logo.orientation.Y = (float)Math.PI;

            pane = scene.Load("pane", "pane", content);
            pane.transparent = false;
            pane.scale = 2;
            pane.position.Z = -25;
            pane.position.Y = -22;
            
            mask = content.Load<Texture2D>(@"Textures\mask");

            GameObject sign = scene.Load("sign", "sign", content);
            sign.texture = content.Load<Texture2D>(@"Textures\sign");
            sign.transparent = true;
            sign.color = Color.White;
            sign.scale = 0.1f;
            sign.position.Z = 15;
            blank = content.Load<Texture2D>(@"Textures\blank");

            scene.Camera.Elevation = -20;

            // The overlay starts almost opaque. The pane shows the blank texture until the first
            // Draw renders the logo into it.
            color.A = 250;
            pane.texture = blank;
            // Centres the 600x600 rectangle: on an 800x600 viewport X becomes 100 and Y becomes 0.
            blankRect.X = (graphics.GraphicsDevice.Viewport.Width - blankRect.Width) / 2;
            blankRect.Y = (graphics.GraphicsDevice.Viewport.Height - blankRect.Height) / 2;
        }

        public override void UnloadContent() {
            spriteBatch.Dispose();
            content.Unload();
        }

        private void PlaySound() {
            if (!logoPlayed) {
                SoundProxy.PlaySound("logo");
                logoPlayed = true;
            }
        }

        public override void Update(GameTime gameTime) {
            // Overrides the -1030 distance set in LoadContent on every update.
            scene.Camera.Distance = 100;
            if (!IsSuspended) {
                logo.orientation.Y += 0.02f;
                if (fadingOut) {
                    // Alpha moves in steps of 2. From 250 it reaches 2 after 124 updates, and the
                    // next update sets fadingOut. It then climbs 4, 6, ... 252, 254. At 254
                    // IsComplete turns true and the < 253 check stops further growth, so the byte
                    // never wraps.
                    if (color.A < 253) {
                        color.A += 2;
                    }
                } else {
                    if (color.A > 3) {
                        color.A -= 2;
                        logo.scale += 0.0015f;
                    } else {
                        fadingOut = true;
                    }
                }
                PlaySound();
            }
        }

        public override void Draw(GameTime gameTime) {
            // Negates the elevation only while rendering the logo into the pane texture, giving a
            // mirrored view, then restores it before the scene is drawn.
            float e = scene.Camera.Elevation;
            scene.Camera.Elevation = -e;
            pane.texture = GraphicsProxy.GameObjectsToTexture(paneRect, new GameObject[] { logo }, scene.Camera.ViewMatrix, scene.Camera.ProjectionMatrix);
            scene.Camera.Elevation = e;
            scene.Camera.Orientation = Vector3.Up;
            GraphicsProxy.DrawScene(scene, blank, screenRect, Color.White);
            // SaveState restores the device render states after the sprite pass, so the 3D drawing
            // is not left with sprite settings. The white overlay uses the current faded alpha.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            spriteBatch.Draw(blank, screenRect, color);
            spriteBatch.End();
        }
    }
}
