/*
 * Hosts the game loop as an XNA Game that hands Update and Draw to one current IGameState at a
 * time. The constructor picks the first supported full-screen mode, and Initialize wires the
 * states into a graph that starts at the logo state, which leads to the intro and then the menu.
 * Each Update suspends the state when the window is inactive or, during play, when the controlling
 * gamepad is disconnected, advances it, and on completion unloads it, moves to its Next state and
 * loads that. Menu options are adjusted for trial mode every frame.
 */
using Common;
using Common.GameStates;
using Common.Options;
using QbTron3D.GameStates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace QbTron3D
{
    public class TheGame : Game
    {
        GraphicsDeviceManager graphics;
        IGameState gameState;
        private static readonly VideoMode[] Modes =
            {
                new VideoMode(1920, 1080),
                new VideoMode(1280, 720)
            };
        string player = string.Empty;
        public TheGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // Subscribed before InitVideo so the handler is already attached whenever device
            // settings are prepared.
            graphics.PreparingDeviceSettings += graphics_PreparingDeviceSettings;
            InitVideo();
            graphics.PreferMultiSampling = true;
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this));
            // The current state is unsuspended when StorageProxy reports initialisation, which
            // Update starts.
            StorageProxy.InitializedEvent += storageProxy_Intialized;
        }

        /// <summary>
        /// Tries Modes in order, 1920×1080 then 1280×720, full screen, stopping at the first one
        /// the adapter lists; if neither is listed the game exits.
        /// </summary>
        private void InitVideo()
        {
            var done = false;
            var index = 0;
            while (!done && index < Modes.Length)
            {
                var mode = Modes[index++];
                done = InitGraphicsMode(mode.width, mode.height, true);
            }

            if (!done)
                Exit();
        }

        /// <summary>
        /// Forces a 1920×1080 full-screen back buffer when the adapter lists that mode, taking
        /// format and refresh rate from the listed entry; with several matching entries the last
        /// one wins because the loop does not stop. Without such a mode the settings pass through
        /// unchanged.
        /// </summary>
        private void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (mode.Width == 1920 && mode.Height == 1080)
                {
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat = mode.Format;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = mode.Height;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = mode.Width;
                    e.GraphicsDeviceInformation.PresentationParameters.FullScreenRefreshRateInHz = mode.RefreshRate;
                    e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = true;
                }
            }
        }

        /// <summary>
        /// Builds the state graph: PlayState returns to the menu and registers the scores, menu and
        /// end states that Update later looks up by type through GetState, and the menu registers
        /// play, missions and scores. gameState is set before base.Initialize because the XNA base
        /// call runs LoadContent, which loads the current state.
        /// </summary>
        protected override void Initialize()
        {
            GraphicsProxy.Init(graphics, Content);
            var explosionParticleSystem = new ExplosionParticleSystem(this, Content);
            var explosionSmokeParticleSystem = new ExplosionSmokeParticleSystem(this, Content);

            // Registered as components so they run as part of the base Game loop alongside the
            // states.
            Components.Add(explosionParticleSystem);
            Components.Add(explosionSmokeParticleSystem);

            IGameState play = new PlayState(graphics, Content, explosionParticleSystem, explosionSmokeParticleSystem, null, null);
            IGameState menu = new MenuState(graphics, Content);
            IGameState missions = new MissionState(graphics, Content, null, play);
            IGameState scores = new ScoresState(graphics, Content, menu, menu);
            IGameState end = new EndState(graphics, Content, menu, menu);

            play.Previous = menu;
            play.Next = menu;
            play.Add(scores);
            play.Add(menu);
            play.Add(end);

            IGameState intro = new IntroState(graphics, Content, null, menu);
            IGameState logo = new LogoState(graphics, Content, null, intro);

            menu.Add(play);
            menu.Add(missions);
            menu.Add(scores);

            gameState = logo;
            base.Initialize();
        }

        /// <summary>
        /// Windowed requests succeed when the size fits the current desktop mode; full-screen
        /// requests need an exact width and height match among the adapter's supported modes. On
        /// success the preferred back buffer is set and applied; otherwise nothing changes and
        /// false is returned.
        /// </summary>
        bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen)
        {


            if (bFullScreen == false)
            {
                if ((iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                    && (iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    return true;
                }
            }
            else
            {
                // If we are using a full screen mode, the height and width must
                // be set to match one of the available full screen modes.
                // Typical values are 800x600, 1024x768, 1280x720 etc.

                foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if ((dm.Width == iWidth) && (dm.Height == iHeight))
                    {
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bFullScreen;
                        graphics.ApplyChanges();
                        return true;
                    }
                }
            }
            return false; // mode not available on this computer
        }
        protected override void LoadContent()
        {
            gameState.LoadContent();

        }

        public void storageProxy_Intialized()
        {
            gameState.IsSuspended = false;

        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Retried each frame until StorageProxy reports Initialized.
            if (StorageProxy.Initialized == false)
                StorageProxy.Initialize();

            bool suspend = false;

            if (gameState is PlayState)
            {
                suspend = !GamePad.GetState(BaseState.controllingPlayer).IsConnected;
            }

            // Inactivity suspends any state; only PlayState also suspends on a disconnected
            // controller. Being reassigned every frame, this takes precedence over the value set
            // in storageProxy_Intialized.
            gameState.IsSuspended = !IsActive ? true : suspend;

            gameState.Update(gameTime);

            if (gameState.IsComplete)
            {
                if (gameState.Next == null)
                    Exit();
                else
                {
                    // After play the successor depends on the outcome: a lost game goes to
                    // EndState, which then leads to ScoresState when HiScore has a new entry or to
                    // MenuState otherwise; a game not lost goes straight to ScoresState or
                    // MenuState by the same test.
                    if (gameState is PlayState)
                    {
                        var playState = gameState as PlayState;
                        if (playState.QbTron.Lost)
                        {
                            gameState.Next = gameState.GetState(typeof(EndState));
                            if (HiScore.Instance.HasNew)
                                gameState.Next.Next = gameState.GetState(typeof(ScoresState));
                            else
                                gameState.Next.Next = gameState.GetState(typeof(MenuState));

                        }
                        else
                        {
                            if (HiScore.Instance.HasNew)
                                gameState.Next = gameState.GetState(typeof(ScoresState));
                            else
                                gameState.Next = gameState.GetState(typeof(MenuState));
                        }

                    }

                    gameState.UnloadContent();
                    gameState = gameState.Next;
                    gameState.LoadContent();
                }
            }
            CheckTrial();
            base.Update(gameTime);
        }

        /// <summary>
        /// In trial mode High Scores and Difficulty are disabled; once the trial ends both are
        /// re-enabled, but only while Difficulty is disabled, so the full game does not rewrite
        /// them every frame. Unlock Full Game shows and Check Point is disabled exactly while in
        /// trial, and Thank-You Note stays hidden.
        /// </summary>
        private void CheckTrial()
        {
            if (Guide.IsTrialMode)
            {
                MainOptions.Instance["High Scores"].Enabled = false;
                MainOptions.Instance["Difficulty"].Enabled = false;
            }
            else
            {
                if (!MainOptions.Instance["Difficulty"].Enabled)
                {
                    MainOptions.Instance["High Scores"].Enabled = true;
                    MainOptions.Instance["Difficulty"].Enabled = true;
                }
            }
            MainOptions.Instance["Thank-You Note"].Visible = false;
            MainOptions.Instance["Unlock Full Game"].Visible = Guide.IsTrialMode;
            MainOptions.Instance["Check Point"].Enabled = !Guide.IsTrialMode;
        }

        /// <summary>
        /// Clears to black, draws the current state, then lets base.Draw run the registered
        /// components after it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            gameState.Draw(gameTime);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Width and height pair for the candidate modes tried by InitVideo.
        /// </summary>
        private sealed class VideoMode
        {
            public int width;
            public int height;

            public VideoMode(int width, int height)
            {
                this.width = width;
                this.height = height;
            }
        }
    }
}
