// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Nothing is rendered: the text drawn in a frame is the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color }
    public enum DepthFormat { Depth24Stencil8 }
    public enum MultiSampleType { None }
    public enum TextureUsage { None }
    public enum QueryUsages { None }
    public enum ResourceType { RenderTarget }
    public enum DeviceType { Hardware }
    public enum CullMode { CullCounterClockwiseFace }
    public enum Blend { One, SourceAlpha, InverseSourceAlpha }
    public enum CompareFunction { LessEqual }
    public enum PrimitiveType { PointList, TriangleList }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { SaveState }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1 }

    public struct Color : IEquatable<Color>
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a)
        {
            R = (byte)Math.Clamp(r, 0, 255); G = (byte)Math.Clamp(g, 0, 255);
            B = (byte)Math.Clamp(b, 0, 255); A = (byte)Math.Clamp(a, 0, 255);
        }

        public uint PackedValue { get { return (uint)(A << 24 | R << 16 | G << 8 | B); } }
        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        public static bool operator ==(Color a, Color b) { return a.PackedValue == b.PackedValue; }
        public static bool operator !=(Color a, Color b) { return a.PackedValue != b.PackedValue; }
        public bool Equals(Color other) { return this == other; }

        private static Color Rgb(uint rgb) { return new Color((int)(rgb >> 16) & 255, (int)(rgb >> 8) & 255, (int)rgb & 255); }
        public static Color Black { get { return Rgb(0x000000); } }
        public static Color Blue { get { return Rgb(0x0000FF); } }
        public static Color DarkBlue { get { return Rgb(0x00008B); } }
        public static Color DarkGray { get { return Rgb(0xA9A9A9); } }
        public static Color DarkGreen { get { return Rgb(0x006400); } }
        public static Color DarkOrange { get { return Rgb(0xFF8C00); } }
        public static Color DarkRed { get { return Rgb(0x8B0000); } }
        public static Color DarkViolet { get { return Rgb(0x9400D3); } }
        public static Color Gray { get { return Rgb(0x808080); } }
        public static Color Green { get { return Rgb(0x008000); } }
        public static Color Indigo { get { return Rgb(0x4B0082); } }
        public static Color LightGray { get { return Rgb(0xD3D3D3); } }
        public static Color Orange { get { return Rgb(0xFFA500); } }
        public static Color Purple { get { return Rgb(0x800080); } }
        public static Color Red { get { return Rgb(0xFF0000); } }
        public static Color SkyBlue { get { return Rgb(0x87CEEB); } }
        public static Color White { get { return Rgb(0xFFFFFF); } }
        public static Color Yellow { get { return Rgb(0xFFFF00); } }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }
        public float AspectRatio { get { return Height == 0 ? 0 : (float)Width / Height; } }

        /// <summary>The central 90% of the viewport.</summary>
        public Rectangle TitleSafeArea
        {
            get
            {
                int dx = (int)(Width * 0.05f), dy = (int)(Height * 0.05f);
                return new Rectangle(X + dx, Y + dy, Width - 2 * dx, Height - 2 * dy);
            }
        }

        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 v = Transform(source, world * view * projection);
            return new Vector3((v.X + 1) * 0.5f * Width + X, (1 - v.Y) * 0.5f * Height + Y,
                               v.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            var ndc = new Vector3((source.X - X) / Width * 2 - 1, 1 - (source.Y - Y) / Height * 2,
                                  (source.Z - MinDepth) / (MaxDepth - MinDepth));
            Vector4 v = Transform(ndc, Matrix.Invert(world * view * projection));
            return new Vector3(v.X, v.Y, v.Z);
        }

        /// <summary>Point (w = 1) times matrix, divided by the resulting w.</summary>
        private static Vector4 Transform(Vector3 p, Matrix m)
        {
            Vector3 v = Vector3.Transform(p, m);
            float w = p.X * m.M14 + p.Y * m.M24 + p.Z * m.M34 + m.M44;
            return w == 0 ? new Vector4(v, 1) : new Vector4(v / w, 1);
        }
    }

    public sealed class DisplayMode
    {
        public DisplayMode(int width, int height, int refreshRate, SurfaceFormat format)
        {
            Width = width; Height = height; RefreshRate = refreshRate; Format = format;
        }
        public int Width { get; }
        public int Height { get; }
        public int RefreshRate { get; }
        public SurfaceFormat Format { get; }
    }

    public sealed class GraphicsDeviceCapabilities
    {
        public TextureCaps TextureCapabilities { get; } = new TextureCaps();
        /// <summary>
        /// Fixed limits, not read from the hardware as XNA's capabilities are.
        /// </summary>
        public int MaxTextureWidth { get { return 4096; } }
        public int MaxTextureHeight { get { return 4096; } }

        public sealed class TextureCaps
        {
            public bool RequiresPower2 { get { return false; } }
            public bool RequiresSquareOnly { get { return false; } }
        }
    }

    /// <summary>One adapter with one display mode: 1280x720 at 60 Hz.</summary>
    public sealed class GraphicsAdapter
    {
        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();
        public DisplayMode CurrentDisplayMode { get; } = new DisplayMode(1280, 720, 60, SurfaceFormat.Color);
        /// <summary>Test hook: settable, so a test can offer more modes than the one.</summary>
        public IEnumerable<DisplayMode> SupportedDisplayModes { get; set; }

        private GraphicsAdapter() { SupportedDisplayModes = new[] { CurrentDisplayMode }; }

        /// <summary>
        /// Each check returns true for any arguments, while XNA asks the adapter whether the format
        /// or mode is supported.
        /// </summary>
        public bool CheckDepthStencilMatch(DeviceType deviceType, SurfaceFormat adapterFormat,
            SurfaceFormat renderTargetFormat, DepthFormat depthStencilFormat) { return true; }
        public bool CheckDeviceFormat(DeviceType deviceType, SurfaceFormat adapterFormat, TextureUsage usage,
            QueryUsages queryUsages, ResourceType resourceType, SurfaceFormat checkFormat) { return true; }
        public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat,
            bool isFullScreen, MultiSampleType sampleType) { return true; }
        public GraphicsDeviceCapabilities GetCapabilities(DeviceType deviceType) { return new GraphicsDeviceCapabilities(); }
    }

    public sealed class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public int FullScreenRefreshRateInHz { get; set; }
        public bool IsFullScreen { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
    }

    public sealed class RenderState
    {
        public CullMode CullMode { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public CompareFunction DepthBufferFunction { get; set; }
        public bool PointSpriteEnable { get; set; }
    }

    public sealed class VertexStream
    {
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride) { }
    }

    public class GraphicsDevice : IDisposable
    {
        private readonly RenderTarget2D[] targets = new RenderTarget2D[4];
        private readonly List<(string Text, Vector2 Position, Color Color)> texts = new List<(string, Vector2, Color)>();

        internal GraphicsDevice(PresentationParameters parameters) { Reset(parameters); }

        /// <summary>Test hook: the plain text of the last composed frame, one line per screen row.</summary>
        public static string ScreenText { get; private set; } = "";

        public PresentationParameters PresentationParameters { get; private set; }
        public DisplayMode DisplayMode { get { return GraphicsAdapter.DefaultAdapter.CurrentDisplayMode; } }
        public Viewport Viewport { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public RenderState RenderState { get; } = new RenderState();
        public VertexStream[] Vertices { get; } = { new VertexStream(), new VertexStream() };
        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        /// <summary>Setting target 0 sizes the viewport to it; null returns to the back buffer.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            targets[renderTargetIndex] = renderTarget;
            if (renderTargetIndex == 0)
                Viewport = MakeViewport(renderTarget == null ? PresentationParameters.BackBufferWidth : renderTarget.Width,
                                        renderTarget == null ? PresentationParameters.BackBufferHeight : renderTarget.Height);
        }
        public RenderTarget2D GetRenderTarget(int renderTargetIndex) { return targets[renderTargetIndex]; }

        /// <summary>
        /// Clearing and drawing primitives render nothing, unlike XNA. Only text passed to
        /// SpriteBatch.DrawString reaches the composed frame.
        /// </summary>
        public void Clear(Color color) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex,
            int numVertices, int startIndex, int primitiveCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset,
            int primitiveCount) where T : struct { }
        public void Dispose() { }

        internal void Reset(PresentationParameters parameters)
        {
            PresentationParameters = parameters;
            Viewport = MakeViewport(parameters.BackBufferWidth, parameters.BackBufferHeight);
            DepthStencilBuffer = new DepthStencilBuffer(this, parameters.BackBufferWidth, parameters.BackBufferHeight,
                DepthFormat.Depth24Stencil8, parameters.MultiSampleType, parameters.MultiSampleQuality);
        }

        private static Viewport MakeViewport(int width, int height)
        {
            return new Viewport { Width = width, Height = height, MaxDepth = 1 };
        }

        internal void AddText(string text, Vector2 position, Color color) { texts.Add((text, position, color)); }
        internal void BeginFrame() { texts.Clear(); }

        /// <summary>
        /// Composes the frame's text: a string drawn again within 2 pixels (an outline) counts once, in
        /// the colour drawn last; rows by rounded Y, left to right, joined by two spaces. Sets
        /// ScreenText to the plain text and returns it, coloured with 24-bit ANSI escapes if asked.
        /// </summary>
        internal string ComposeFrame(bool ansi)
        {
            var kept = texts.Where((t, i) => !string.IsNullOrEmpty(t.Text) && !texts.Skip(i + 1).Any(u => u.Text == t.Text
                    && Math.Abs(u.Position.X - t.Position.X) <= 2 && Math.Abs(u.Position.Y - t.Position.Y) <= 2))
                .OrderBy(t => Math.Round(t.Position.Y)).ThenBy(t => t.Position.X).ToList();
            var plain = new StringBuilder();
            var colored = new StringBuilder();
            for (int i = 0; i < kept.Count; i++)
            {
                var t = kept[i];
                bool sameRow = i > 0 && Math.Round(kept[i - 1].Position.Y) == Math.Round(t.Position.Y);
                if (sameRow && kept[i - 1].Text == t.Text) continue;
                string gap = i == 0 ? "" : sameRow ? "  " : "\n";
                plain.Append(gap).Append(t.Text);
                colored.Append(gap).Append($"\u001b[38;2;{t.Color.R};{t.Color.G};{t.Color.B}m{t.Text}\u001b[0m");
            }
            ScreenText = plain.ToString();
            return ansi ? colored.ToString() : ScreenText;
        }
    }

    public sealed class DepthStencilBuffer
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality) { Format = format; }
        public DepthFormat Format { get; }
    }

    public abstract class Texture : IDisposable
    {
        public virtual void Dispose() { }
    }

    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels,
            TextureUsage usage, SurfaceFormat format)
        {
            Width = width; Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>Draws nothing; the array must hold exactly Width * Height elements.</summary>
        public void SetData<T>(T[] data) where T : struct
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (data.Length != Width * Height)
                throw new ArgumentException($"SetData needs {Width * Height} elements for a {Width}x{Height} texture, not {data.Length}.");
        }
    }

    public class RenderTarget2D : IDisposable
    {
        private Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, MultiSampleType.None, 0) { }
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
        {
            GraphicsDevice = graphicsDevice; Width = width; Height = height; Format = format;
            MultiSampleType = multiSampleType; MultiSampleQuality = multiSampleQuality;
        }

        public GraphicsDevice GraphicsDevice { get; }
        public int Width { get; }
        public int Height { get; }
        public SurfaceFormat Format { get; }
        public MultiSampleType MultiSampleType { get; }
        public int MultiSampleQuality { get; }

        public Texture2D GetTexture()
        {
            // Gives one blank texture of the target's size, made on the first call and reused
            // after that. XNA's holds what was rendered to the target.
            return texture ??= new Texture2D(GraphicsDevice, Width, Height, 1, TextureUsage.None, Format);
        }
        public void Dispose() { }
    }

    public class SpriteFont
    {
        private readonly float size;

        internal SpriteFont(float size)
        {
            this.size = size;
            // An estimate in place of XNA's font metrics: size 14 gives Math.Ceiling(18.2) = 19.
            LineSpacing = (int)Math.Ceiling(size * 1.3);
        }

        public int LineSpacing { get; }

        /// <summary>Each character is 0.6 of the font size wide; each line is LineSpacing high.</summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = (text ?? "").Split('\n');
            // Width comes from the longest line, not from XNA's per-glyph widths. For example,
            // "Hello" at size 14 measures 5 * 14 * 0.6 = 42 wide and 19 high.
            return new Vector2(lines.Max(l => l.Length) * size * 0.6f, lines.Length * LineSpacing);
        }
    }

    public class SpriteBatch : IDisposable
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public GraphicsDevice GraphicsDevice { get; }

        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode) { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }

        /// <summary>
        /// Texture draws do nothing, and neither these calls nor DrawString need a Begin first. XNA
        /// throws when Draw or DrawString comes before Begin.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth) { }
        public void Draw(Texture2D texture, Vector2 position, Color color) { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            GraphicsDevice?.AddText(text, position, color);
        }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            // Rotation, origin, scale, effects and depth are ignored, so the text is recorded at
            // position alone, whereas XNA transforms the drawn glyphs by them.
            GraphicsDevice?.AddText(text, position, color);
        }

        public void Dispose() { }
    }
}
