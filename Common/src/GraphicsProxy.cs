using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Common.Scene;
using System.Linq;

namespace Common
{
    /// <summary>
    /// Einfache Grafiklib.
    /// </summary>
    public sealed class GraphicsProxy
    {

        /// <summary>
        /// All state is static, so every caller shares one device, one set of render targets and
        /// one set of settings. Init must run before any draw call.
        /// </summary>
        private static float x = 0.0f;
        private static float y = 0.0f;
        private static Vector2 moveObject = new Vector2(0,0);
        static float DoFRange = 10.0f;
        static float DoFDistance = 70.0f;
        static float focusDistance = 0f;
        static float focusRange = 0.0f;
        static float nearClip = 0f;
        static float farClip = 0f;


        static float NearPlane = 1.0f;
        static float FarPlane = 1000.0f;

        /// <summary>
        /// This chooses additive or alpha blending when the glow is laid over the scene.
        /// </summary>
        static bool Additive = true;
        /// <summary>
        /// This is passed to the bloom shader as hirange.
        /// </summary>
        static bool HiRange = false;

        // Width and height of screen...
        private static float width;
        private static float height;

        private static Effect effect;
        private static Effect effectPostDoF;
        private static Effect effectPostBlur;

        // The Depth of Field Effect shader is used to choose which pixels will be altered by the blur effect.
        private static EffectTechnique environmentShader;
        private static EffectTechnique depthMapShader;
        private static EffectTechnique DoFShader;

        // A render target, the effect shader and the scene texture are the three 
        // important components for making this DoF effect work.
        private static RenderTarget2D renderTarget;
        private static Texture2D SceneTexture;

        // This renderTarget will store the scene with only the blur effect.
        private static RenderTarget2D renderBluredTarget;
        private static Texture2D BlureSceneTexture;

        // Work over this renderTarget for a two step gaussian blur. 
        // This render target is needed for the first passage.
        private static RenderTarget2D renderBluredTarget2;

        private static RenderTarget2D depthRT;
        private static DepthStencilBuffer depthSB;


        private static Effect bloomatic;
        private static SpriteBatch sprite;
        private static DepthStencilBuffer rTargDepth;
        private static DepthStencilBuffer bloomDepth;
        private static RenderTarget2D rTarg;
        private static RenderTarget2D bloomTarg;
        private static GraphicsDeviceManager graphics;

        private static void InitBloom(GraphicsDevice device, ContentManager content)
        {
            sprite = new SpriteBatch(device);

            rTarg = CreateRenderTarget(device, device.Viewport.Width, device.Viewport.Height, 1, device.DisplayMode.Format);
            rTargDepth = new DepthStencilBuffer(device, device.Viewport.Width, device.Viewport.Height, device.DepthStencilBuffer.Format, device.PresentationParameters.MultiSampleType, device.PresentationParameters.MultiSampleQuality);
            // The bloom target has a fixed 256x256 size, whatever the viewport size.
            bloomTarg = CreateRenderTarget(device, 256, 256, 1, device.DisplayMode.Format);
            bloomDepth = new DepthStencilBuffer(device, 256, 256, device.DepthStencilBuffer.Format, device.PresentationParameters.MultiSampleType, device.PresentationParameters.MultiSampleQuality);

            bloomatic = content.Load<Effect>(@"FX\Bloomatic");
        }



        /// <summary>
        /// Initialisiert den GraphicsProxy.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="content"></param>
        public static void Init(GraphicsDeviceManager graphics, ContentManager content)
        {
            InitBloom(graphics.GraphicsDevice, content);

            GraphicsProxy.graphics = graphics;
            PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;
            // This starts at back buffer size. GameObjectsToTexture replaces it when it is asked
            // for another size.
            renderTarget = new RenderTarget2D(graphics.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, graphics.GraphicsDevice.DisplayMode.Format);
        }

        /// <summary>
        /// Updatet den GraphicsProxy.
        /// </summary>
        public static void Update()
        {
            Vector4 vecEye = new Vector4(x, y, 80.0f, 0.0f);

            //Sunlight effect Direction & Intensity

            Vector4 vecLightDir = new Vector4(0.0f, 0.0f, 1.0f, 1.0f);

            effect.Parameters["vLightDirection"].SetValue(vecLightDir);
            effect.Parameters["vecEye"].SetValue(vecEye);
        }

        /// <summary>
        /// Erzeugt ein Depthstencil.
        /// </summary>
        /// <param name="target">Das RenderTarget</param>
        /// <param name="depth">Das Tiefenformat</param>
        /// <returns></returns>
        private static DepthStencilBuffer CreateDepthStencil(RenderTarget2D target, DepthFormat depth)
        {
            // This checks the depth format against the adapter's current display format. If the
            // combination is rejected, it falls back to the device's own depth format.
            if (GraphicsAdapter.DefaultAdapter.CheckDepthStencilMatch(DeviceType.Hardware, 
                                                                      GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format,
                                                                      target.Format, 
                                                                      depth))
            {
                return new DepthStencilBuffer(target.GraphicsDevice, target.Width, target.Height, depth, target.MultiSampleType, target.MultiSampleQuality);
            }
            
            return CreateDepthStencil(target);
        }

        /// <summary>
        /// Erzeugt ein Depthstencil.
        /// </summary>
        /// <param name="target">Das RenderTarget</param>
        /// <returns></returns>
        private static DepthStencilBuffer CreateDepthStencil(RenderTarget2D target)
        {
            return new DepthStencilBuffer(target.GraphicsDevice, target.Width, target.Height, target.GraphicsDevice.DepthStencilBuffer.Format, target.MultiSampleType, target.MultiSampleQuality);
        }

        /// <summary>
        /// Zeichnet eine 3D-Modell.
        /// </summary>
        /// <param name="gameObject">Das zu zeichnende GameObject.</param>
        /// <param name="cameraViewMatrix">Die CameraViewMatrix</param>
        /// <param name="cameraProjectionMatrix">Die CameraProjectionMatrix</param>
        public static void DrawGameObject(GameObject gameObject, Matrix cameraViewMatrix, Matrix cameraProjectionMatrix) {
            DrawGameObject(gameObject, gameObject.position, cameraViewMatrix, cameraProjectionMatrix);
        }

        public static void DrawScene(IScene scene)
        {
            // Opaque objects are drawn first, with depth writes on, so that later transparent
            // objects are tested against them.
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            var after = new List<GameObject>();
            foreach (GameObject gameObject in scene.Objects)
            {
                // Invisible objects are skipped. Transparent ones are held back for the second
                // pass.
                if (gameObject.visible)
                {
                    if (!gameObject.transparent)
                    {
                        DrawGameObject(gameObject, scene.Camera.ViewMatrix, scene.Camera.ProjectionMatrix);
                    }
                    else
                    {
                        after.Add(gameObject);
                    }
                }
            }

            // Transparent objects are drawn last and blended over the opaque ones. Depth is still
            // tested, so opaque geometry hides them. Depth is not written, so they do not hide
            // each other. The list is not sorted by distance, so overlapping ones blend in scene
            // order.
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            foreach (GameObject gameObject in after)
            {
                if (gameObject.visible)
                {
                    DrawGameObject(gameObject, scene.Camera.ViewMatrix, scene.Camera.ProjectionMatrix);
                }
            }
        }

        public static void DrawScene(IScene scene, Texture2D background, Rectangle region, Color color)
        {
            // The caller's depth buffer is saved so it can be restored before compositing to the
            // back buffer. rTargDepth has the same size as rTarg, so the two can be bound
            // together.
            DepthStencilBuffer old = graphics.GraphicsDevice.DepthStencilBuffer;
            graphics.GraphicsDevice.DepthStencilBuffer = rTargDepth;
            graphics.GraphicsDevice.SetRenderTarget(0, rTarg);
            graphics.GraphicsDevice.Clear(Color.Black);


            sprite.Begin();
            sprite.Draw(background, region, color);
            sprite.End();

            // SpriteBatch changed the render states, including depth testing, so they are set
            // again before the 3D pass.
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            var after = new List<GameObject>();
            foreach (GameObject gameObject in scene.Objects)
            {
                if (gameObject.visible)
                {
                    if (!gameObject.transparent)
                    {
                        DrawGameObject(gameObject, scene.Camera.ViewMatrix, scene.Camera.ProjectionMatrix);
                    }
                    else
                    {
                        after.Add(gameObject);
                    }
                }
            }

            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
            graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            foreach (GameObject gameObject in after)
            {
                if (gameObject.visible)
                {
                    DrawGameObject(gameObject, scene.Camera.ViewMatrix, scene.Camera.ProjectionMatrix);
                }
            }

            graphics.GraphicsDevice.DepthStencilBuffer = bloomDepth;
            graphics.GraphicsDevice.SetRenderTarget(0, bloomTarg);
            graphics.GraphicsDevice.Clear(Color.Black);
            bloomatic.Parameters["mag"].SetValue(.008f);
            bloomatic.Parameters["alpha"].SetValue(1.0f);
            bloomatic.Parameters["hirange"].SetValue(HiRange);
            bloomatic.Begin();
            // SaveState restores the render states when the batch ends. SpriteBlendMode.None makes
            // the shader output replace the cleared target rather than blend with it. Immediate
            // draws each sprite at once, while the bloom pass is on.
            sprite.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            EffectPass pass = bloomatic.CurrentTechnique.Passes[0];
            pass.Begin();
            // The region of the rendered scene is scaled down into the 256x256 bloom target. When
            // it is stretched back over region later, it appears blurred.
            sprite.Draw(rTarg.GetTexture(), new Rectangle(0, 0, 256, 256), region, Color.White);
            pass.End();

            sprite.End();
            bloomatic.End();




            // The saved depth buffer and the back buffer are restored first. The scene copy uses
            // region as both source and destination, so it lands where it was drawn.
            graphics.GraphicsDevice.DepthStencilBuffer = old;
            graphics.GraphicsDevice.SetRenderTarget(0, null);
            sprite.Begin();
            sprite.Draw(rTarg.GetTexture(), region, region, Color.White);
            sprite.End();

            // Additive adds the glow on top of the scene, so it can only brighten. AlphaBlend
            // mixes it in by the bloom texture's alpha.
            if (Additive)
                sprite.Begin(SpriteBlendMode.Additive);
            else
                sprite.Begin(SpriteBlendMode.AlphaBlend);
            sprite.Draw(bloomTarg.GetTexture(), region, Color.White);
            sprite.End();


        }

        /// <summary>
        /// Zeichnet eine 3D-Modell.
        /// </summary>
        /// <param name="gameObject">Das zu zeichnende GameObject.</param>
        /// <param name="position">Die Position an der das Objekt gezeichnet werden soll.</param>
        /// <param name="cameraViewMatrix">Die CameraViewMatrix</param>
        /// <param name="cameraProjectionMatrix">Die CameraProjectionMatrix</param>
        public static void DrawGameObject(GameObject gameObject, Vector3 position, Matrix cameraViewMatrix, Matrix cameraProjectionMatrix)
        {

            Model model = gameObject.model;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect e in mesh.Effects)
                {
                    // The cast throws InvalidCastException if any mesh uses an effect other than
                    // BasicEffect.
                    BasicEffect effect = (BasicEffect)e;

                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;

                    effect.World = gameObject.Transform; 
                    effect.Projection = cameraProjectionMatrix; 
                    effect.View = cameraViewMatrix;
                    effect.DiffuseColor = gameObject.color.ToVector3();

                    // Mesh effects belong to the model and keep their settings between draws. The
                    // texture is therefore cleared explicitly, or an untextured object would show
                    // the texture from an earlier draw.
                    if (gameObject.texture != null)
                    {
                        effect.Texture = gameObject.texture;
                        effect.TextureEnabled = true;
                    }
                    else
                    {
                        effect.TextureEnabled = false;
                        effect.Texture = null;
                    }
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Zeichnet eine 3D-Modell.
        /// </summary>
        /// <param name="gameObject">Das zu zeichnende GameObject.</param>
        /// <param name="position">Die Position an der das Objekt gezeichnet werden soll.</param>
        /// <param name="scale">Die Skallierung.</param>
        /// <param name="cameraViewMatrix">Die CameraViewMatrix</param>
        public static void DrawGameObject(GameObject gameObject, Vector3 position, Vector3 scale, Matrix cameraViewMatrix)
        {

            Model model = gameObject.model;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect e in mesh.Effects)
                {
                    BasicEffect effect = (BasicEffect)e;

                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;

                    effect.View = cameraViewMatrix;
                    // With XNA's row-vector order, the model is rotated about Z first, then
                    // scaled, then moved to position. Projection is not set here, so the effects
                    // keep the last projection assigned to them.
                    effect.World = Matrix.CreateRotationZ(gameObject.orientation.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
                    effect.DiffuseColor = gameObject.color.ToVector3();
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Erzeugt aus den GameObject eine Textur.
        /// </summary>
        /// <param name="rect">Rectangle für die Textur (BackColor enthält Hintergrundfarbe!!)</param>
        /// <param name="gameObjects">Die zu in die Textur zu zeichnenden GameObjects.</param>
        /// <param name="view">Die CameraViewMatrix</param>
        /// <param name="projection">Die CameraProjectionMatrix</param>
        /// <returns>Das erzeugte Texture2D.</returns>
        public static Texture2D GameObjectsToTexture(Rectangle rect, GameObject[] gameObjects, Matrix view, Matrix projection)
        {
            // The default background is black.
            return GameObjectsToTexture(rect, gameObjects, view, projection, Color.Black);
        }

        private static bool CheckTextureSize(int width, int height, out int newwidth, out int newheight)
        {
            bool changed = false;
            GraphicsDeviceCapabilities caps = GraphicsAdapter.DefaultAdapter.GetCapabilities(DeviceType.Hardware);
            // Check 2D texture capabilities
            if (caps.TextureCapabilities.RequiresPower2)
            {
                changed = true;
                // This rounds up to the next power of two. For example, 300 gives log2 of about
                // 8.23, the ceiling is 9, and the result is 512. A size of 1 stays 1. A size of 0
                // gives Log of negative infinity, so Pow returns 0.
                double val = Math.Ceiling(Math.Log(width) / Math.Log(2));
                width = (int)Math.Pow(2, val);
                val = Math.Ceiling(Math.Log(height) / Math.Log(2));
                height = (int)Math.Pow(2, val);
            }
            if (caps.TextureCapabilities.RequiresSquareOnly)
            {
                changed = true;
                width = Math.Max(width, height);
                height = width;
            }
            // The clamp to the adapter's maximum comes after the power-of-two and square rules.
            // The return value only reports whether one of those rules applied. Clamping never
            // sets it, and it can be true even when the sizes did not change.
            newwidth = Math.Min(caps.MaxTextureWidth, width);
            newheight = Math.Min(caps.MaxTextureHeight, height);
            return changed;
        }

        /// <summary>
        /// Erzeugt ein neues RenderTarget2d.
        /// </summary>
        /// <param name="device">Das Device.</param>
        /// <param name="width">Die Breite des Targets.</param>
        /// <param name="height">Die Höhe des Targets.</param>
        /// <param name="numberLevels">Anzahl der Mipmaps.</param>
        /// <param name="surface">Das Format.</param>
        /// <returns>Das erzeugte RenderTarget2d.</returns>
        private static RenderTarget2D CreateRenderTarget(GraphicsDevice device, 
                                                                   int width, 
                                                                   int height, 
                                                             int numberLevels, 
                                                            SurfaceFormat surface)
        {
            MultiSampleType type = device.PresentationParameters.MultiSampleType;

          

            // If the adapter cannot render to the requested format, the display mode's format is
            // used instead. In that case the back buffer's multisample type is kept without a
            // check. Only a supported format has its multisample type tested, and that type drops
            // to None if unsupported.
            if (!GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(DeviceType.Hardware, 
                                                                  GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format, 
                                                                  TextureUsage.None, 
                                                                  QueryUsages.None, 
                                                                  ResourceType.RenderTarget, 
                                                                  surface))
            {
                surface = device.DisplayMode.Format;
            }
            else
            {
                if (!GraphicsAdapter.DefaultAdapter.CheckDeviceMultiSampleType(DeviceType.Hardware, 
                                                                               surface, 
                                                                               device.PresentationParameters.IsFullScreen, 
                                                                               type))
                {
                    type = MultiSampleType.None;
                }
            }

            return new RenderTarget2D(device, width, height, numberLevels, surface, type, 0);
        }

        /// <summary>
        /// Erzeugt aus den GameObject eine Textur.
        /// </summary>
        /// <param name="rect">Rectangle für die Textur.</param>
        /// <param name="gameObjects">Die zu in die Textur zu zeichnenden GameObjects.</param>
        /// <param name="view">Die CameraViewMatrix</param>
        /// <param name="projection">Die CameraProjectionMatrix</param>
        /// <param name="back">Die Hintergrundfarbe der Textur.</param>
        /// <returns>Das erzeugte Texture2D.</returns>
        public static Texture2D GameObjectsToTexture(Rectangle rect, GameObject[] gameObjects, Matrix view, Matrix projection, Color back)
        {
            // The target is rebuilt only when the size differs. The returned texture stays tied to
            // this shared target. The next call draws over it, and a call with another size
            // disposes it, so callers must use or copy it before calling again.
            if (renderTarget.Width != rect.Width || renderTarget.Height != rect.Height)
            {
                // Free up old target size...
                renderTarget.Dispose();
                renderTarget = CreateRenderTarget(graphics.GraphicsDevice,
                                                              rect.Width,
                                                              rect.Height,
                                                              1,
                                                              graphics.GraphicsDevice.DisplayMode.Format);
            }

            // This is null when the back buffer is current. Passing null at the restore step then
            // returns to the back buffer. The depth buffer is not swapped, so the device's current
            // one is used, and rect must not be larger than it.
            RenderTarget2D stored = graphics.GraphicsDevice.GetRenderTarget(0) as RenderTarget2D;
            graphics.GraphicsDevice.SetRenderTarget(0, renderTarget);
            // Clear(Color) clears depth and stencil as well as color, so nothing drawn earlier
            // occludes these objects.
            graphics.GraphicsDevice.Clear(back);
            foreach (GameObject g in gameObjects)
            {
                // Every object is drawn, with no visibility or transparency checks, using the
                // render states that are currently set.
                DrawGameObject(g, view , projection);
            }
            graphics.GraphicsDevice.SetRenderTarget(0, stored);
            
            return renderTarget.GetTexture();
        }

        /// <summary>
        /// Setzt die Parameter des Depth-of-Field-Shaders.
        /// </summary>
        /// <param name="fD">Die Weite zu der fokusiert werden soll.</param>
        /// <param name="fR">Die Bereichsweite (von Fokus aus).</param>
        /// <param name="nC">Die Nähe der Kamera.</param>
        /// <param name="fC">Die Ferne der Kamera</param>
        private static void SetShaderParameters(float fD, float fR, float nC, float fC)
        {
            // These Parameters of the Dept of Field shader are necessary to adjust
            // the focal distance and focal range of the camera
            focusDistance = fD;
            focusRange = fR;
            nearClip = nC;
            farClip = fC;
            // Far becomes far / (far - near). With near 1 and far 1000 it is 1000 / 999, about
            // 1.001. If near equals far, the float division gives infinity, or NaN when both are
            // 0, so callers must pass different clip distances.
            farClip /= (farClip - nearClip);

            effectPostDoF.Parameters["Distance"].SetValue(focusDistance);
            effectPostDoF.Parameters["Range"].SetValue(focusRange);
            effectPostDoF.Parameters["Near"].SetValue(nearClip);
            effectPostDoF.Parameters["Far"].SetValue(farClip);
        }

        /// <summary>
        /// Erzeugt eine Textur mit dem Tiefenwert des Szene.
        /// </summary>
        /// <param name="dsb">Der DepthStencilBuffer.</param>
        /// <param name="rt2D">Die RenderTargetView2D.</param>
        /// <returns>Die erzeugte Textur.</returns>
        private static Texture2D RenderDepthMap(IScene scene, DepthStencilBuffer dsb, RenderTarget2D rt2D, GraphicsDeviceManager graphics)
        {
            GraphicsDevice graphicsDevice = graphics.GraphicsDevice;
            // Now clear the screen, and draw the whole scene onto a render target...
            // Be sure to reset all our render states first...
            graphicsDevice.RenderState.DepthBufferFunction = CompareFunction.LessEqual;

            graphicsDevice.SetRenderTarget(0, rt2D);

            // The caller's depth buffer is saved so it can be restored after drawing into rt2D.
            DepthStencilBuffer original_DSB = graphicsDevice.DepthStencilBuffer;

            graphicsDevice.DepthStencilBuffer = dsb;

            graphicsDevice.Clear(Color.Black);

            DrawSceneFX(scene, graphics);

            graphicsDevice.SetRenderTarget(0, null);
            graphicsDevice.DepthStencilBuffer = original_DSB;

            return rt2D.GetTexture();
        }

        /// <summary>
        /// Zeichnet die aktuell eingestellte Szene.
        /// </summary>
        public static void DrawSceneFX(IScene scene, GraphicsDeviceManager graphics)
        {
            // SaveState restores the device's render states when the effect ends.
            effect.Begin(SaveStateMode.SaveState);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                foreach (GameObject gameObject in scene.Objects) {
                    var model = gameObject.model;
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (ModelMeshPart meshPart in mesh.MeshParts)
                        {
                            // This is the world-view-projection product in XNA's row-vector order.
                            effect.Parameters["matWorldViewProj"].SetValue(gameObject.Transform * scene.Camera.ViewMatrix * scene.Camera.ProjectionMatrix);
                            effect.Parameters["matInverseWorld"].SetValue(Matrix.Invert(gameObject.Transform));
                            effect.Parameters["vDiffuseColor"].SetValue(gameObject.color.ToVector4());
                            // ColorMap is cleared for an untextured object, or it would keep the
                            // texture the previous object left in the shader.
                            if (gameObject.texture != null)
                            {
                                effect.Parameters["ColorMap"].SetValue(gameObject.texture);
                            }
                            else
                            {
                                effect.Parameters["ColorMap"].SetValue((Texture)null);
                            }
                            // Parameters set inside a pass reach the device only when committed.
                            effect.CommitChanges();

                            // The mesh parts are submitted by hand instead of with mesh.Draw,
                            // which would use the model's own effects rather than this shader.
                            graphics.GraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
                            graphics.GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
                            graphics.GraphicsDevice.Indices = mesh.IndexBuffer;
                            // The minimum vertex index is 0, and the base vertex shifts the part's
                            // indices into the shared vertex buffer.
                            graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.BaseVertex, 0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
                        }
                    }
                }
                pass.End();
            }
            effect.End();
        }
    }
}
