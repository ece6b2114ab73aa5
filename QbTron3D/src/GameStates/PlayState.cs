/*
 * Runs one play session of a 3D block game: it builds a stack for the current level, spawns datums
 * into it, turns keyboard and game pad input into rotations and slides, and scores explosions and
 * finished levels. LoadContent must run before Update or Draw, because it creates the panels,
 * dialogs, background texture and level chain that they use. InitLevel rebuilds the stack and
 * exploder for each level. Each frame Update gives control either to the QbTron object while it is
 * active or to normal play, where GenerateAutoSlide, GenerateNewDatum and EndLevel move the game
 * through datums and levels. The options, controls and awards dialogs are updated and drawn one at
 * a time, and the state reports that it is finished through gameOver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using QbTron3D.GameObjects;
using QbTron3D.Moves;
using QbTron3D.Panels;
using Common;
using Common.Dialogs;
using Common.GameStates;
using Common.Options;
using Common.Scene;
using Dialog = Common.Dialogs.Dialog;
using QbTron3D.Dialogs;

namespace QbTron3D.GameStates
{
    /// <summary>
    /// Implements SoundProxy.IMediaListener so that OnTrackStopped can chain the next music track.
    /// </summary>
    internal class PlayState : BaseState, SoundProxy.IMediaListener
    {
        #region Constants

        /// <summary>
        /// Speeds given to Rotation and Slide moves, assigned in the static constructor; forward
        /// slides along Z use twice SlideSpeed.
        /// </summary>
        private static readonly float RotationSpeed;
        private static readonly float SlideSpeed;
        /// <summary>
        /// Base points per explosion, multiplied in GenerateAutoSlide by the difficulty value and
        /// by the square of the bonus.
        /// </summary>
        private readonly int ExplosionScore = 200;
        /// <summary>
        /// Points that EndLevel adds for each finished level, multiplied by the difficulty value.
        /// </summary>
        private readonly int LevelCompletionScore = 10000;
        /// <summary>
        /// Music asset names under Audio; the static constructor sets their order once per process,
        /// and GetRandomTrack then walks through them.
        /// </summary>
        private static readonly string[] Tracks;

        #endregion

        #region Fields

        private OptionsDialog gameOptionsDlg;
        private AwardsDialog awardsDlg;
        private BasicDialog controlsDlg;
        /// <summary>
        /// Also serves as the selector object of the options dialog.
        /// </summary>
        private Pointer3D pointer;
        /// <summary>
        /// Last frame's input, compared with the new state so that single-press checks fire once
        /// per press.
        /// </summary>
        private KeyboardState previousKeyboardState;
        private GamePadState previousGamePadState;
        /// <summary>
        /// Wall-clock time of the last automatic slide; GenerateAutoSlide compares it with the
        /// level's Wait.
        /// </summary>
        private DateTime lastMoved = DateTime.Now;
        /// <summary>
        /// Degrees added or removed each frame while a camera-turn key or D-pad direction is held.
        /// </summary>
        private float cameraAngleIncrement = 2;
        private bool gameOver;
        private Vector2 infoPanelPosition;
        /// <summary>
        /// Set by ResumeLast and read once by LoadContent, which then loads the saved checkpoint
        /// instead of starting fresh.
        /// </summary>
        private bool resume;
        private Song song;
        /// <summary>
        /// Index into Tracks of the song that GetRandomTrack returns next.
        /// </summary>
        private int songIndex;
        private readonly StopWatch stopWatch = new StopWatch();
        /// <summary>
        /// Songs already loaded, keyed by their Tracks index, so each one is loaded only once until
        /// UnloadContent disposes them.
        /// </summary>
        private readonly Dictionary<int, Song> songs = new Dictionary<int, Song>();
        private readonly IScene scene;
        private Stack stack;
        private SliceExploder exploder;
        /// <summary>
        /// Renders the next-datum preview for the right panel and is kept apart from the scene
        /// camera.
        /// </summary>
        private Camera staticCamera;
        /// <summary>
        /// Static, so every PlayState shares it; LoadContent, Resume and EndLevel replace it.
        /// </summary>
        private static Level currentLevel;
        private Texture2D background;
        private Rectangle backRect;
        private RightPanel rightPanel;
        private LeftPanel leftPanel;
        /// <summary>
        /// Starts as a NullMove. The rotate and move helpers and the auto-slide only replace it
        /// once IsComplete is true, so a running move is never cut short by input.
        /// </summary>
        private IMove currentMove = new NullMove();
        private int score;
        /// <summary>
        /// Value returned by the last explosion; it is squared when scoring and shown on the right
        /// panel.
        /// </summary>
        private int bonus;
        /// <summary>
        /// Size of the next-datum preview texture; the constructor anchors it to the bottom right
        /// of the title-safe area.
        /// </summary>
        private readonly Rectangle nextRectangle = new Rectangle(0, 0, 240, 200);
        private readonly ParticleSystem explosion;
        private readonly ParticleSystem smoke;
        private SpriteBatch spriteBatch;
        private readonly QbTron qbTron;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once per process, so all PlayState instances share one track order for the session.
        /// </summary>
        static PlayState()
        {
            RotationSpeed = 5;
            SlideSpeed = 1;
            Tracks = new[] { "track1", "track2", "track3", "track4", "track5", "track6" };
            Util.Shuffle(Tracks);
        }

        /// <summary>
        /// Only wires up shared objects; the panels, dialogs and level chain are created later in
        /// LoadContent.
        /// </summary>
        public PlayState(GraphicsDeviceManager graphics, ContentManager content,
            ParticleSystem explosion, ParticleSystem smoke,
            IGameState previous, IGameState next) : base(graphics, content, previous, next)
        {
            scene = new DefaultScene(graphics);
            this.explosion = explosion;
            this.smoke = smoke;

            staticCamera = new Camera(graphics) {Distance = -45, Elevation = -10};

            var titleSafeArea = graphics.GraphicsDevice.Viewport.TitleSafeArea;
            // With a safe area whose right edge is 1216 and bottom edge is 684, the 240 by 200
            // rectangle lands at X 976, Y 484.
            nextRectangle.X = titleSafeArea.Right - nextRectangle.Width;
            nextRectangle.Y = titleSafeArea.Bottom - nextRectangle.Height;
            qbTron = new QbTron(graphics);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Maps the Difficulty option to a presence mode; Hard and Medium get their own modes, and
        /// any other value falls back to the easy mode.
        /// </summary>
        public override GamerPresenceMode PresenceMode
        {
            get
            {
                var mode = GamerPresenceMode.DifficultyEasy;
                var difficulty = (BaseOptions.Difficulty) MainOptions.Instance["Difficulty"].Value;
                switch (difficulty)
                {
                    case BaseOptions.Difficulty.Hard : mode = GamerPresenceMode.DifficultyHard; break;
                    case BaseOptions.Difficulty.Medium : mode = GamerPresenceMode.DifficultyMedium; break;
                }

                return mode;
            }
        }

        /// <summary>
        /// Becomes true once CheckEndOfGame finds QbTron finished and inactive, once the awards
        /// dialog closes, or once the player exits to the main menu.
        /// </summary>
        public override bool IsComplete { get { return gameOver; } }
        public QbTron QbTron { get { return qbTron; } }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the game at the start of new levels so the player doesn't have to
        /// restart the game completely if he dies during the level.
        /// </summary>
        private void SaveCheckPoint()
        {
            // Stores the current level ID minus one. Resume follows NextLevel that many times from
            // the first level of the chain, so an ID of 3 is saved as 2 and resumed after two
            // steps.
            var gameSave = new GameSave
                               {
                                   score = score, 
                                   level = currentLevel.ID - 1,
                                   difficulty =
                                       (BaseOptions.Difficulty) MainOptions.Instance["Difficulty"].Value
                               };

            // Saved under the player's tag, the same key that Resume loads with.
            StorageProxy.SaveGame(gameSave, PlayerTagName);
        }

        /// <summary>
        /// Starts the game off at the requested level.
        /// </summary>
        private void InitLevel()
        {
            // Fills the 128 by 128 background with a fresh plasma image before the level starts.
            PlasmaGenerator.Randomize();
            PlasmaGenerator.Init(background.Width, background.Height);
            PlasmaGenerator.WhiteSmokePallette();
            background.SetData(PlasmaGenerator.GetColors(PlasmaGenerator.Generate()));

            // The stack is built from this level's size, so currentLevel must already point at the
            // level being started.
            stack = new Stack(currentLevel.StackWidth, currentLevel.StackHeight, currentLevel.StackDepth);
            // The scene is reset before LoadTiles so that tiles from the previous level do not
            // stay in it.
            scene.Reset();
            stack.LoadTiles(scene, content);
            // Rebuilt here because the exploder is given the stack it works on; it must come after
            // the new stack exists.
            exploder = new SliceExploder(stack, scene.Camera, explosion, smoke);
            // Pulls the camera back by the stack's depth plus 1.75 times its width, in cube units.
            // With depth 10, width 5 and CubeSize 10 that gives -100 - 87.5 = -187.5.
            scene.Camera.Distance = -currentLevel.StackDepth * GameConstants.CubeSize -
                GameConstants.CubeSize * currentLevel.StackWidth*1.75f;

            // The right panel shows the new stack's dimensions.
            rightPanel.StackDepth = stack.depth;
            rightPanel.StackHeight = stack.height;
            rightPanel.StackWidth = stack.width;
            // Clears any move left from the previous level so that GenerateAutoSlide can act at
            // once.
            currentMove = new NullMove();

            // If the reset move counts as complete, this call spawns the level's first datum,
            // because CurrentDatum is then checked for being null or stuck.
            GenerateAutoSlide();
        }

        /// <summary>
        /// About as self-explanatory as it gets, load the stuff.
        /// </summary>
        public override void LoadContent()
        {
            // Load the graphics!
            GraphicsProxy.Init(graphics, content);
            // Scores restart at zero; Resume may overwrite score from the save later in this
            // method.
            score = 0;
            bonus = 0;

            pointer = new Pointer3D(content);
            rightPanel = new RightPanel(graphics, content);
            leftPanel = new LeftPanel(graphics, content);
            var viewport = graphics.GraphicsDevice.Viewport;

            // Starts to the right of the left panel and ends at the right panel. It covers the
            // playfield behind the 3D scene and is QbTron's display area too.
            backRect = new Rectangle(leftPanel.X + leftPanel.Width, 0,
                viewport.Width - (leftPanel.X + leftPanel.Width + (-rightPanel.X + rightPanel.Width)), viewport.Height);

            // Uses the fixed 128 by 128 size that InitLevel passes to PlasmaGenerator.
            background = new Texture2D(graphics.GraphicsDevice, 128, 128, 0,
                TextureUsage.None, SurfaceFormat.Color);
            rightPanel.Difficulty =
                        (BaseOptions.Difficulty) MainOptions.Instance["Difficulty"].Value;
            // Shows the score of the first high-score entry.
            rightPanel.HiScore = HiScore.Instance.entries[0].score;
            // Must run before Resume, which replaces it with the saved game's chain, and before
            // InitLevel, which builds the stack from it.
            currentLevel = LevelGenerator.GetLevels((BaseOptions.Difficulty) MainOptions.Instance["Difficulty"].Value);
            // Tracks do not repeat; OnTrackStopped starts the next one each time a track ends.
            SoundProxy.RepeatTrack(false);
            song = GetRandomTrack();
            SoundProxy.PlayTrack(song);
            SoundProxy.RemoveTrackListeners();
            SoundProxy.AddTrackListener(this);
            // The stop watch and gameOver are reset so that a reloaded state starts a new session.
            stopWatch.Reset();
            gameOver = false;

            gameOptionsDlg = new OptionsDialog(new GameOptions(), graphics, "optionsdlg");
            gameOptionsDlg.Load(content);
            gameOptionsDlg.ClosedEvent += gameOptionsDlg_ClosedEvent;
            gameOptionsDlg.LeftMargin = 85;
            gameOptionsDlg.TopMargin = 70;
            // The options dialog uses the 3D pointer as its selection marker.
            gameOptionsDlg.Selector = pointer.GameObject;

            awardsDlg = new AwardsDialog(graphics);
            awardsDlg.Load(content);
            awardsDlg.ClosedEvent += awardsDlg_ClosedEvent;

            controlsDlg = new BasicDialog(graphics, "controlsdlg");
            controlsDlg.Load(content);
            controlsDlg.ClosedEvent += controlsDlg_ClosedEvent;

            qbTron.Load(content);
            qbTron.DisplayArea = backRect;
            // A resumed game skips QbTron inside Resume, and a new game activates it. If no save
            // is found, Resume changes nothing and QbTron is neither activated nor skipped.
            if (resume)
            {
                Resume();
            }
            else
            {
                qbTron.Activate();
            }

            // InitLevel runs after Resume so that the stack matches the resumed level and its
            // size.
            InitLevel();
            // Clearing the flag makes the next LoadContent start a new game unless ResumeLast is
            // called again.
            resume = false;
        }

        

        /// <summary>
        /// Closing the awards dialog saves awards and high scores and ends the session.
        /// </summary>
        private void awardsDlg_ClosedEvent(Dialog.UserAction action)
        {
            awardsDlg.Hide();
            StorageProxy.SaveAwards(Awards.Instance, PlayerTagName);
            StorageProxy.SaveHiscore(HiScore.Instance, PlayerTagName);
            gameOver = true;
        }

        /// <summary>
        /// Reinit the game at the point when the player died.
        /// </summary>
        private void Resume()
        {
            // A null result leaves the level chain, score and difficulty exactly as LoadContent
            // set them.
            var gameSave = StorageProxy.LoadGame(BaseState.PlayerTagName, content);
            if (gameSave != null)
            {
                // Restores the saved difficulty globally, so scoring, presence mode and the level
                // chain follow the saved game and not the menu setting.
                MainOptions.Instance["Difficulty"].Value = gameSave.difficulty;
                // Rebuilds the chain for the saved difficulty and walks forward to the saved
                // level.
                currentLevel = LevelGenerator.GetLevels(gameSave.difficulty);
                for (int i = 0; i < gameSave.level; i++)
                {
                    currentLevel = currentLevel.NextLevel;
                }
                score = gameSave.score;
                rightPanel.Difficulty = gameSave.difficulty;
                // The bonus from the interrupted game is not carried over.
                bonus = 0;

                // QbTron is skipped here instead of activated as in a new game.
                qbTron.Skip();
            }
        }

        /// <summary>
        /// The controls dialog is opened from the options dialog, so closing it returns there.
        /// </summary>
        private void controlsDlg_ClosedEvent(Dialog.UserAction action)
        {
            controlsDlg.Hide();
            gameOptionsDlg.Show();
        }

        /// <summary>
        /// Only an OK action is handled; any other action, or an option name not listed, does
        /// nothing here.
        /// </summary>
        void gameOptionsDlg_ClosedEvent(Dialog.UserAction action)
        {
            if (action == Dialog.UserAction.OK)
            {
                var option = gameOptionsDlg.Options[gameOptionsDlg.Selected];
                if (option.Name == "Resume")
                {
                    gameOptionsDlg.Hide();
                }
                else if (option.Name == "Controls")
                {
                    gameOptionsDlg.Hide();
                    controlsDlg.Show();
                }
                else if (option.Name == "Exit to Main")
                {
                    gameOptionsDlg.Hide();
                    // Sends control back to the previous state; setting gameOver makes IsComplete
                    // report true.
                    next = previous;
                    gameOver = true;
                }
            }
        }

        /// <summary>
        /// Update per gameframe.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Game logic stops while the options or controls dialog is open or the state is
            // suspended, but the awards dialog does not stop it. Dialogs and input are still
            // processed below.
            if (!gameOptionsDlg.IsActive && !controlsDlg.IsActive && !IsSuspended)
            {
                PlasmaGenerator.ShiftPlasma(1);

                // While QbTron is active it takes the whole frame and normal play waits.
                if (qbTron.IsActive)
                {
                    qbTron.Update(gameTime);
                }
                else
                {
                    // Runs before gameplay so that a finished, inactive QbTron ends the game in
                    // this frame.
                    CheckEndOfGame();
                    // Normal gameplay
                    if (!qbTron.HasFinished)
                    {
                        // The preview texture is rendered again every frame.
                        rightPanel.NextImage = RenderNext();
                        rightPanel.Score = score;
                        rightPanel.Bonus = bonus;
                        background.SetData(
                            PlasmaGenerator.GetColors(PlasmaGenerator.Generate()));

                        // Rotate it slowly
                        if (DatumFactory.Next != null)
                        {
                            // Turns the preview camera one degree per frame around the next datum,
                            // looking at its axis with Y fixed at 15.
                            staticCamera.Angle += 1;
                            var axis = DatumFactory.Next.Axis;
                            axis.Y = 15;
                            staticCamera.LookAt = axis;
                        }

                        // A full stack, which GenerateNewDatum sets when a new datum is stuck on
                        // arrival, ends play through qbTron.Wins.
                        if (!stack.IsFull)
                        {
                            GenerateAutoSlide();

                            // The current move advances one step per frame on the current datum
                            // until it reports complete.
                            if(!currentMove.IsComplete)
                            {
                                currentMove.Apply(currentLevel.CurrentDatum, stack);
                            }

                            leftPanel.Level = currentLevel.ID;
                            leftPanel.Progress = currentLevel.Progress;
                            leftPanel.FirstEmptySlice = stack.FirstEmptySlice;
                            leftPanel.StackDepth = stack.depth;
                        }
                        else
                        {
                            qbTron.Wins();
                        }
                    }
                }

                // After QbTron finishes, the scene camera backs away one unit per frame and the
                // exploder stops updating.
                if (qbTron.HasFinished)
                {
                    scene.Camera.Distance -= 1;
                }
                else
                {
                    exploder.Update(gameTime);
                }

            }

            // Only one dialog updates per frame, checked in the order options, controls, awards;
            // Draw uses the same order.
            if (gameOptionsDlg.IsActive)
            {
                gameOptionsDlg.Update(gameTime);
            }
            else if (controlsDlg.IsActive)
            {
                controlsDlg.Update(gameTime);
            }
            else if (awardsDlg.IsActive)
            {
                awardsDlg.Update(gameTime);
            }

            // Process input.
            ProcessXBoxInputs();
            // Input is read every frame, even while a dialog is open, with the game pad first and
            // the keyboard second.
            ProcessPCInputs();
        }

        /// <summary>
        /// Camera shifts to on view layer of datum
        /// </summary>
        private void RestoreCamera()
        {
            // Moves the camera one degree per call toward 180, so an angle of 184 needs four
            // calls. The input handlers call it on frames without camera input, so the view drifts
            // back.
            if (scene.Camera.Angle < 180)
            {
                scene.Camera.Angle += 1;
            }
            else if (scene.Camera.Angle > 180)
            {
                scene.Camera.Angle -= 1;
            }
        }

        /// <summary>
        /// Spawn a new datum and clear existing datum
        /// </summary>
        private void GenerateNewDatum()
        {
            // A complete level ends here instead of spawning another datum.
            if(currentLevel.IsComplete)
            {
                EndLevel();
                return;
            }
            currentLevel.Advance(scene, content);
            // If the new datum is already stuck where it spawned, the stack counts as full, and
            // Update treats that as the end of play.
            stack.IsFull = stack.HasStuck(currentLevel.CurrentDatum);
        }

        /// <summary>
        /// Completion of level, so advance to next level. If no more levels,
        /// player wins.
        /// </summary>
        private void EndLevel()
        {
            // With a difficulty value of 2, finishing a level adds 20000. The score is added
            // before the last-level check, so the final level counts too.
            score += LevelCompletionScore*((int)MainOptions.Instance["Difficulty"].Value);

            // When there is no next level, qbTron.Loses is called and the level chain is not
            // advanced.
            if (currentLevel.NextLevel == null && currentLevel.IsComplete)
            {
                qbTron.Loses();
                return;
            }

            // Order matters: the level advances before SaveCheckPoint so that the checkpoint
            // records the new level, and before InitLevel so that the stack uses the new level's
            // size.
            qbTron.Activate();
            currentLevel = currentLevel.NextLevel;
            DatumFactory.Reset();
            SaveCheckPoint();
            InitLevel();
        }

        /// <summary>
        /// Datum sits waiting for players input throughout the level. This function
        /// generates new datum if this one stuck.
        /// </summary>
        private void GenerateAutoSlide()
        {
            // Acts only between moves, so neither the stuck check nor the timed slide interrupts a
            // rotation or slide.
            if (currentMove.IsComplete)
            {
                if (currentLevel.CurrentDatum == null || stack.HasStuck(currentLevel.CurrentDatum))
                {
                    // With a difficulty value of 2 and a bonus of 3, this adds 200 * 2 * 9 = 3600
                    // points; a bonus of 0 adds nothing.
                    bonus = exploder.Explode();
                    score += ExplosionScore*(int) MainOptions.Instance["Difficulty"].Value*(int)Math.Pow(bonus, 2);
                    GenerateNewDatum();
                }

                // Time since the last auto-slide, compared in milliseconds with the level's Wait.
                var delta = new TimeSpan(DateTime.Now.Ticks - lastMoved.Ticks);
                // Once the wait has passed, a slide along Z at twice SlideSpeed starts, the same
                // move as the forward key; with a Wait of 1000 this happens at most once a second.
                if (delta.TotalMilliseconds > currentLevel.Wait)
                {
                    lastMoved = DateTime.Now;
                    currentMove = new Slide(Axis.Z, -SlideSpeed * 2);
                }
            }
        }

        private void CheckEndOfGame()
        {
            // Evaluated every gameplay frame; the game is over once QbTron has finished and is no
            // longer active.
            gameOver = qbTron.HasFinished && !qbTron.IsActive;
            if(gameOver)
            {
                UpdateScores();
            }
        }

        private void UpdateScores()
        {
            // The entry records the current score, time and difficulty and is marked as new.
            var entry =
                new HiScore.Entry
                    {
                        IsNew = true,
                        score = score,
                        date = DateTime.Now,
                        difficulty = (BaseOptions.Difficulty)MainOptions.Instance["Difficulty"].Value
                    };

            // SetScore takes the entry by reference; only a rank above -1 leads to a save.
            var rank = HiScore.Instance.SetScore(ref entry);
            if (rank > -1)
            {
                StorageProxy.SaveHiscore(HiScore.Instance, PlayerTagName);
            }
        }

        private void ChangeCameraYAngle(float degrees)
        {
            // Wraps with the C# remainder, which keeps the sign: 359 + 2 gives 1, but 1 - 2 gives
            // -1, which RestoreCamera then walks back up toward 180.
            scene.Camera.Angle = (scene.Camera.Angle + degrees) % 360;
        }

        private void ChangeCameraXAngle(float degrees)
        {
        }

        private void ZoomIn()
        {
            // Moves in steps of 6 units, clamped to the Constants zoom range; ZoomOut mirrors this
            // in the other direction.
            scene.Camera.Distance += 6;
            scene.Camera.Distance = MathHelper.Clamp(scene.Camera.Distance,
                Constants.CameraMinZoom, Constants.CameraMaxZoom);
        }

        private void ZoomOut()
        {
            scene.Camera.Distance -= 6;
            scene.Camera.Distance = MathHelper.Clamp(scene.Camera.Distance,
                Constants.CameraMinZoom, Constants.CameraMaxZoom);
        }

        /// <summary>
        /// Reads keyboard and sets relevant flags based on key presses.
        /// Should be called from within Update().
        /// </summary>
        protected virtual void ProcessPCInputs()
        {
            // Only the first matching branch of this chain runs, so at most one keyboard action
            // happens per frame and the branch order sets the priority.
            var ks = Keyboard.GetState();

            // Shift with Left or Right turns the camera for as long as it is held, and takes
            // priority over Escape and plain arrow presses.
            if (ks.IsKeyDown(Keys.Left) && (ks.IsKeyDown(Keys.RightShift) || ks.IsKeyDown(Keys.LeftShift)))
            {
                ChangeCameraYAngle(-cameraAngleIncrement);
            }
            else if (ks.IsKeyDown(Keys.Right) && (ks.IsKeyDown(Keys.RightShift) || ks.IsKeyDown(Keys.LeftShift)))
            {
                ChangeCameraYAngle(cameraAngleIncrement);
            }
            else if (Util.SinglePress(Keys.Escape, ks, previousKeyboardState))
            {
                gameOptionsDlg.Show();
            }
            else if (ks.IsKeyDown(Keys.Up) && (ks.IsKeyDown(Keys.LeftShift) || ks.IsKeyDown(Keys.RightShift)))
            {
            }
            else if (ks.IsKeyDown(Keys.Down) && (ks.IsKeyDown(Keys.LeftShift) || ks.IsKeyDown(Keys.RightShift)))
            {
            }
            else if (ks.IsKeyDown(Keys.LeftAlt) && Util.SinglePress(Keys.Left, ks, previousKeyboardState))
            {
                // Alt with an arrow rotates around X; plain Left and Right below rotate around Z,
                // and Up and Down rotate around Y.
                RotateDatumLeft();
            }
            else if (ks.IsKeyDown(Keys.LeftAlt) && Util.SinglePress(Keys.Right, ks, previousKeyboardState))
            {
                RotateDatumRight();
            }
            else if (Util.SinglePress(Keys.Left, ks, previousKeyboardState))
            {
                RotateDatumZCCW();
            }
            else if (Util.SinglePress(Keys.Right, ks, previousKeyboardState))
            {
                RotateDatumZCW();
            }
            else if (Util.SinglePress(Keys.Down, ks, previousKeyboardState))
            {
                RotateDatumDown();
            }
            else if (Util.SinglePress(Keys.Up, ks, previousKeyboardState))
            {
                RotateDatumUp();
            }
            else if (Util.SinglePress(Keys.A, ks, previousKeyboardState))
            {
                MoveDatum(Direction.Left);
            }
            else if (Util.SinglePress(Keys.D, ks, previousKeyboardState))
            {
                MoveDatum(Direction.Right);
            }
            else if (Util.SinglePress(Keys.W, ks, previousKeyboardState))
            {
                MoveDatum(Direction.Up);
            }
            else if (Util.SinglePress(Keys.S, ks, previousKeyboardState))
            {
                MoveDatum(Direction.Down);
            }
            else if (ks.IsKeyDown(Keys.Enter))
            {
                // Enter is checked as held, not as a single press, so holding it starts a new
                // forward slide each time the previous move completes.
                MoveDatum(Direction.Forth);
            }
            else if (ks.IsKeyDown(Keys.Escape) && previousKeyboardState.IsKeyUp(Keys.Escape))
            {
            }
            else if (ks.IsKeyDown(Keys.Tab) && previousKeyboardState.IsKeyUp(Keys.Tab))
            {
            }
            else if (ks.IsKeyDown(Keys.Space) && previousKeyboardState.IsKeyUp(Keys.Space))
            {
            }
            else if (ks.IsKeyDown(Keys.LeftControl) && previousKeyboardState.IsKeyUp(Keys.LeftControl))
            {
            }
            else if (ks.IsKeyDown(Keys.Delete) && previousKeyboardState.IsKeyUp(Keys.Delete))
            {
            }
            else if (ks.IsKeyDown(Keys.LeftControl) && ks.IsKeyDown(Keys.S) && previousKeyboardState.IsKeyUp(Keys.S))
            {
            }
            else if (ks.IsKeyDown(Keys.LeftControl) && ks.IsKeyDown(Keys.N) && previousKeyboardState.IsKeyUp(Keys.N))
            {
            }
            else if (ks.IsKeyDown(Keys.RightControl) && ks.IsKeyDown(Keys.S) && previousKeyboardState.IsKeyUp(Keys.S))
            {
            }
            else if (ks.IsKeyDown(Keys.RightControl) && ks.IsKeyDown(Keys.L) && previousKeyboardState.IsKeyUp(Keys.L))
            {
            }
            else if (ks.IsKeyDown(Keys.OemMinus))
            {
                ZoomOut();
            }
            else if (ks.IsKeyDown(Keys.OemPlus))
            {
                ZoomIn();
            }
            else
            {
                // Reached only when no branch above matched, including the empty ones, so any
                // handled key stops the camera drifting back in that frame.
                RestoreCamera();
            }

            // Stored last so that the next frame's single-press checks compare against this frame.
            previousKeyboardState = ks;
        }

        /// <summary>
        /// Begin move of datum
        /// </summary>
        private void RotateDatumUp()
        {
            if (currentMove.IsComplete)
            {
                // Up and Down rotate around Y with opposite signs; Left and Right use X, and the
                // ZCW and ZCCW pair uses Z.
                currentMove = new Rotation(Axis.Y, -RotationSpeed);
            }
        }

        private void RotateDatumDown()
        {
            if (currentMove.IsComplete)
            {
                currentMove = new Rotation(Axis.Y, RotationSpeed);
            }
        }

        private void RotateDatumLeft()
        {
            if (currentMove.IsComplete)
            {
                currentMove = new Rotation(Axis.X, -RotationSpeed);
            }
        }

        private void RotateDatumRight()
        {
            if (currentMove.IsComplete)
            {
                currentMove = new Rotation(Axis.X, RotationSpeed);
            }
        }

        private void RotateDatumZCCW()
        {
            if (currentMove.IsComplete)
            {
                currentMove = new Rotation(Axis.Z, RotationSpeed);
            }
        }

        private void RotateDatumZCW()
        {
            if (currentMove.IsComplete)
            {
                currentMove = new Rotation(Axis.Z, -RotationSpeed);
            }
        }

        /// <summary>
        /// Translates the dir argument in local stack terms to negative and positive or axis in
        /// global terms.
        /// </summary>
        /// <param name="dir"></param>
        private void MoveDatum(Direction dir)
        {
            // Ignored while a move is running, and a direction not listed leaves the current move
            // unchanged. Forth slides along negative Z at twice SlideSpeed.
            if (currentMove.IsComplete)
            {
                switch (dir)
                {
                    case Direction.Left :
                        currentMove = new Slide(Axis.X, -SlideSpeed);
                        return;
                    case Direction.Right:
                        currentMove = new Slide(Axis.X, SlideSpeed);
                        return;
                    case Direction.Up:
                        currentMove = new Slide(Axis.Y, SlideSpeed);
                        return;
                    case Direction.Down:
                        currentMove = new Slide(Axis.Y, -SlideSpeed);
                        return;
                    case Direction.Forth :
                        currentMove = new Slide(Axis.Z, -SlideSpeed*2);
                        return;
                }
            }
        }

        /// <summary>
        /// Reads keyboard and sets relevant flags based on key presses.
        /// Should be called from within Update().
        /// </summary>
        protected virtual void ProcessXBoxInputs()
        {
            // In the button chain only one button acts per frame; the D-pad and the sticks below
            // are checked separately and can act in the same frame.
            var gamePadState = GamePad.GetState(BaseState.controllingPlayer);

            if (Util.SinglePress(Buttons.Start, gamePadState, previousGamePadState))
            {
                gameOptionsDlg.Show();
            }

            else if (Util.SinglePress(Buttons.A, gamePadState, previousGamePadState))
            {
                RotateDatumDown();
            }
            else if (Util.SinglePress(Buttons.Y, gamePadState, previousGamePadState))
            {
                RotateDatumLeft();
            }
            else if (Util.SinglePress(Buttons.X, gamePadState, previousGamePadState))
            {
                RotateDatumZCW();
            }
            else if (Util.SinglePress(Buttons.B, gamePadState, previousGamePadState))
            {
                // B toggles the options dialog.
                if(gameOptionsDlg.IsActive)
                {
                    gameOptionsDlg.Hide();
                }
                else
                {
                    gameOptionsDlg.Show();
                }
            }
            else if (Util.SinglePress(Buttons.Start, gamePadState, previousGamePadState))
            {
                gameOptionsDlg.Show();
            }
            else if (Util.SinglePress(Buttons.LeftTrigger, gamePadState, previousGamePadState))
            {
            }
            else if (gamePadState.IsButtonDown(Buttons.RightTrigger))
            {
                // The right trigger is checked as held, like Enter on the keyboard.
                MoveDatum(Direction.Forth);
            }
            else if (Util.SinglePress(Buttons.LeftShoulder, gamePadState, previousGamePadState))
            {
                // do nothing!
            }
            else if (Util.SinglePress(Buttons.RightShoulder, gamePadState, previousGamePadState))
            {
            }

            // D-pad camera turns run outside the button chain, so they can combine with a button
            // press.
            if (gamePadState.DPad.Left == ButtonState.Pressed)
            {
                ChangeCameraYAngle(-cameraAngleIncrement);
            }
            if (gamePadState.DPad.Right == ButtonState.Pressed)
            {
                ChangeCameraYAngle(cameraAngleIncrement);
            }

            // Stick deflection must pass Constants.Tolerance. Each stick axis can start at most
            // one of its two moves, and the move helpers drop it if a move is already running.
            if (gamePadState.ThumbSticks.Right.X < -Constants.Tolerance)
            {
                RotateDatumLeft();
            }
            else if (gamePadState.ThumbSticks.Right.X > Constants.Tolerance)
            {
                RotateDatumRight();
            }

            if (gamePadState.ThumbSticks.Right.Y > Constants.Tolerance)
            {
                RotateDatumUp();
            }
            else if (gamePadState.ThumbSticks.Right.Y < -Constants.Tolerance)
            {
                RotateDatumDown();
            }

            if (gamePadState.ThumbSticks.Left.X > Constants.Tolerance)
            {
                MoveDatum(Direction.Right);
            }
            else if (gamePadState.ThumbSticks.Left.X < -Constants.Tolerance)
            {
                MoveDatum(Direction.Left);
            }

            if (gamePadState.ThumbSticks.Left.Y > Constants.Tolerance)
            {
                MoveDatum(Direction.Up);
            }
            else if (gamePadState.ThumbSticks.Left.Y < -Constants.Tolerance)
            {
                MoveDatum(Direction.Down);
            }
            else
            {
                // Only the left stick's Y axis controls the camera reset, so the reset runs
                // whenever that axis is idle, even with the D-pad held.
                RestoreCamera();
            }

            // Stored last so that the next frame's single-press checks compare against this frame.
            previousGamePadState = gamePadState;
        }

        public override void UnloadContent()
        {
            // Clear the song and dispose of all songs to free memory.
            SoundProxy.RemoveTrackListener(this);
            // The listener was removed first, so a stop notification from StopTrack, if there is
            // one, does not reach this state's OnTrackStopped.
            SoundProxy.StopTrack();
            // Cached songs are disposed and the cache cleared, so GetRandomTrack loads them again
            // after the next LoadContent.
            foreach (var xsong in songs.Values)
            {
                xsong.Dispose();
            }
            songs.Clear();

            content.Unload();
            scene.Reset();
            DatumFactory.Reset();
            // Relies on InitLevel having run, because that is where the exploder is created.
            exploder.Stop();
        }

        /// <summary>
        /// Render.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Draws the scene with the plasma background at alpha 64 of 255, then the panels and
            // QbTron, and at most one dialog on top.
            graphics.GraphicsDevice.Clear(Color.Black);

            Color bgColor = Color.White;
            bgColor.A = 64;

            GraphicsProxy.DrawScene(scene, background, backRect, bgColor);

            leftPanel.Draw();
            rightPanel.Draw();
            qbTron.Draw();

            if (gameOptionsDlg.IsActive)
            {
                gameOptionsDlg.Draw();
            }
            else if (controlsDlg.IsActive)
            {
                controlsDlg.Draw();
            }
            else if (awardsDlg.IsActive)
            {
                awardsDlg.Draw();
            }
        }

        private void DrawPlasma()
        {
            var color = Color.White;
            color.A = 128;

            spriteBatch.Begin();
            spriteBatch.Draw(background, backRect, color);
            spriteBatch.End();
        }

        /// <summary>
        /// Renders the upcoming 3D datum to a 2D surface which can be drawn directly to screen.
        /// </summary>
        private Texture2D RenderNext()
        {
            var objects = new List<GameObject>();
            if (!currentLevel.IsComplete)
            {
                // Sets render states for opaque, depth-tested drawing of the preview cubes.
                graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

                var next = currentLevel.NextDatum;
                // Walks the datum's cells as data[z][y][x], keeps only the filled ones and colors
                // each one green on the object itself.
                for (int z = 0; z < next.data.Length; ++z)
                    for (int y = 0; y < next.data[z].Length; ++y)
                        for (int x = 0; x < next.data[z][y].Length; ++x)
                        {
                            if (next.data[z][y][x] != null)
                            {
                                objects.Add(next.data[z][y][x]);
                                objects.Last().color = Color.Green;
                            }
                        }
            }


 
            // If the level is complete the list stays empty, and the preview shows only the black
            // clear color.
            return GraphicsProxy.GameObjectsToTexture(
                nextRectangle,
                objects.ToArray(),
                staticCamera.ViewMatrix,
                staticCamera.ProjectionMatrix,
                Color.Black);
        }

        internal void ResumeLast()
        {
            // Takes effect only if it is called before LoadContent, which reads and then clears
            // the flag.
            resume = true;
        }

        /// <summary>
        /// Fetch a new song for loading.
        /// </summary>
        /// <returns>A song.</returns>
        protected Song GetRandomTrack()
        {
            // Tracks come out in array order, not by a random pick at each call: with six tracks
            // songIndex goes 0 to 5 and wraps back to 0. Each track is loaded from Audio on first
            // use and served from the cache after that.
            Song tune;
            if (songs.ContainsKey(songIndex))
            {
                tune = songs[songIndex];
            }
            else
            {
                tune = content.Load<Song>(string.Format(@"Audio\{0}", Tracks[songIndex]));
                songs[songIndex] = tune;
            }

            songIndex = (songIndex + 1) % Tracks.Length;

            return tune;
        }

        public virtual void OnTrackStopped()
        {
            // Once QbTron has finished, no new track starts.
            if (!qbTron.HasFinished)
            {
                song = GetRandomTrack();
                SoundProxy.PlayTrack(song);
            }
        }

        #endregion
    }
}
