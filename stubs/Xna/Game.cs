// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. The loop runs at a fixed 60 Hz and prints each changed frame's text.
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime() { }
        /// <summary>Only the elapsed game time is kept: it is all the game reads.</summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }
        public TimeSpan ElapsedGameTime { get; }
    }

    /// <summary>Holds no services: nothing in the game asks for one.</summary>
    public sealed class GameServiceContainer : IServiceProvider
    {
        public object GetService(Type type) { return null; }
    }

    public class GameComponent
    {
        public GameComponent(Game game) { Game = game; }
        public Game Game { get; }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public override void Initialize() { base.Initialize(); LoadContent(); }
        protected virtual void LoadContent() { }
        public virtual void Draw(GameTime gameTime) { }
    }

    /// <summary>A component added after the game has initialized is initialized at once.</summary>
    public sealed class GameComponentCollection : Collection<GameComponent>
    {
        internal bool Initialized;
        protected override void InsertItem(int index, GameComponent item)
        {
            base.InsertItem(index, item);
            if (Initialized) item.Initialize();
        }
    }

    public sealed class GraphicsDeviceInformation
    {
        public PresentationParameters PresentationParameters { get; set; }
    }

    public sealed class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            GraphicsDeviceInformation = graphicsDeviceInformation;
        }
        public GraphicsDeviceInformation GraphicsDeviceInformation { get; }
    }

    public class GraphicsDeviceManager : IDisposable
    {
        public GraphicsDeviceManager(Game game)
        {
            game.GraphicsManager = this;
        }

        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        /// <summary>Resizes the device's back buffer and viewport; before the device exists it does nothing.</summary>
        public void ApplyChanges() { GraphicsDevice?.Reset(Prepare()); }

        internal void CreateDevice() { GraphicsDevice = new GraphicsDevice(Prepare()); }

        private PresentationParameters Prepare()
        {
            var parameters = new PresentationParameters
            {
                BackBufferWidth = PreferredBackBufferWidth, BackBufferHeight = PreferredBackBufferHeight,
                BackBufferFormat = SurfaceFormat.Color, IsFullScreen = IsFullScreen,
                FullScreenRefreshRateInHz = IsFullScreen ? 60 : 0, MultiSampleType = MultiSampleType.None
            };
            var info = new GraphicsDeviceInformation { PresentationParameters = parameters };
            PreparingDeviceSettings?.Invoke(this, new PreparingDeviceSettingsEventArgs(info));
            return info.PresentationParameters;
        }

        public void Dispose() { GraphicsDevice?.Dispose(); }
    }

    public class Game : IDisposable
    {
        private static readonly TimeSpan Step = TimeSpan.FromTicks(166667);
        private bool started, exiting;
        private string lastPrinted = "";

        public Game()
        {
            Components = new GameComponentCollection();
            Content = new ContentManager(null, "");
        }

        internal GraphicsDeviceManager GraphicsManager { get; set; }
        public GameComponentCollection Components { get; }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get { return GraphicsManager?.GraphicsDevice; } }
        /// <summary>
        /// Always true here, while XNA reports false when the game window does not have focus.
        /// </summary>
        public bool IsActive { get { return true; } }

        /// <summary>Initializes every component, then loads content.</summary>
        protected virtual void Initialize()
        {
            foreach (GameComponent component in Components.ToArray()) component.Initialize();
            Components.Initialized = true;
            LoadContent();
        }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime)
        {
            // Updates every component in the order added. XNA skips components whose Enabled is
            // false and orders the rest by UpdateOrder.
            foreach (GameComponent component in Components.ToArray()) component.Update(gameTime);
        }
        protected virtual void Draw(GameTime gameTime)
        {
            // Draws every drawable component in the order added. XNA skips components that are not
            // Visible and orders the rest by DrawOrder.
            foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().ToArray())
                component.Draw(gameTime);
        }

        public void Exit() { exiting = true; }

        /// <summary>Runs Update then Draw at 60 Hz in real time until Exit; prints each changed frame.</summary>
        public void Run()
        {
            Start();
            bool ansi = !Console.IsOutputRedirected;
            var pace = Stopwatch.StartNew();
            long frames = 0;
            while (!exiting)
            {
                string frame = Frame(ansi);
                if (frame != lastPrinted)
                {
                    Console.WriteLine("----");
                    Console.WriteLine(frame);
                    lastPrinted = frame;
                }
                // Each frame always runs one Update and one Draw. When behind schedule the loop
                // only skips the sleep, and once more than a second late it restarts its clock.
                // XNA's fixed-step loop instead may run Update several times before one Draw.
                TimeSpan wait = TimeSpan.FromTicks(Step.Ticks * ++frames) - pace.Elapsed;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                else if (wait < TimeSpan.FromSeconds(-1)) { frames = 0; pace.Restart(); }
            }
            UnloadContent();
        }

        /// <summary>Test hook: the first call creates the device and initializes; each call runs one Update and one Draw.</summary>
        public void RunOneFrame()
        {
            Start();
            Frame(false);
        }

        private void Start()
        {
            if (started) return;
            started = true;
            if (GraphicsManager == null) new GraphicsDeviceManager(this);
            GraphicsManager.CreateDevice();
            Initialize();
        }

        private string Frame(bool ansi)
        {
            Keyboard.Poll();
            MediaPlayer.Advance(Step);
            var time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, Step);
            GraphicsDevice.BeginFrame();
            Update(time);
            Draw(time);
            return GraphicsDevice.ComposeFrame(ansi);
        }

        public void Dispose()
        {
            Content?.Unload();
            GraphicsManager?.Dispose();
        }
    }
}
