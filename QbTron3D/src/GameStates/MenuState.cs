/*
 * Runs the main menu. It tiles a background, restores saved options the first time it loads, and
 * shows an options dialog whose choice either opens a sub-dialog or sets the next game state and
 * marks this one complete. LoadContent rebuilds every dialog and hooks its Closed handler, which
 * is where menu choices are acted on. Update and Draw serve only the first active dialog among
 * main, controls and error, so one dialog takes input at a time.
 */
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using Common.Dialogs;

namespace QbTron3D.GameStates
{	
	public sealed class MenuState : Common.GameStates.BaseState
	{
		private readonly Common.Options.MainOptions options = Common.Options.MainOptions.Instance;

		private bool complete;		
		private SpriteBatch spriteBatch;
		/// <summary>
		/// Last highlighted entry, read from the main dialog on each Update and restored when
		/// LoadContent rebuilds it, so coming back to the menu keeps the cursor in place.
		/// </summary>
		private int index;

		internal OptionsDialog mainOptionsDlg;
		internal BasicDialog controlsDlg;
		internal ThankYouDialog thankYouDlg;
		internal BasicDialog errorDlg;

		private Rectangle dimension;
		private Texture2D backgroundTile;
		private Dialogs.Pointer3D pointer;
		/// <summary>
		/// Limits the loading of saved options to the first LoadContent of this instance, so later
		/// visits keep any changes made since.
		/// </summary>
		private bool inited;
		private Song introSong;

		public override bool IsComplete
		{
			get { return complete; }
		}

		public override GamerPresenceMode PresenceMode
		{
			get { return GamerPresenceMode.AtMenu; }
		}

		public MenuState(GraphicsDeviceManager graphics, ContentManager content) : base(graphics, content, null, null)
		{

		}

		public override void LoadContent()
		{
			backgroundTile = content.Load<Texture2D>("Textures\\menu tile");
			pointer = new QbTron3D.Dialogs.Pointer3D(content);

			if (!inited)
			{
				Common.OptionsSave save = Common.StorageProxy.LoadOptions(PlayerTagName);
				if (save != null)
				{
					Common.Options.MainOptions.Instance["Difficulty"].Value = save.difficulty;
					Common.Options.MainOptions.Instance["Sound"].Value = save.sound;
					Common.Options.MainOptions.Instance["Music"].Value = save.music;
					Common.Options.MainOptions.Instance["Mission Text"].Value = save.text;
				}
				inited = true;
			}
			// load the score
			Common.StorageProxy.LoadHiscore(PlayerTagName);

			Common.SoundProxy.RepeatTrack(true);

			dimension = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);			
			// Reset so the state can be entered again after a previous choice completed it.
			complete = false;

			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

			mainOptionsDlg = new OptionsDialog(options, graphics, "maindlg");
			mainOptionsDlg.Selected = index;
			mainOptionsDlg.Load(content);
			mainOptionsDlg.ClosedEvent += new Dialog.Closed(mainOptionsDlg_ClosedEvent);
			mainOptionsDlg.Show();

			mainOptionsDlg.LeftMargin = 85;
			// Margins are adjusted after Load and Show; TopMargin moves 20 up from its loaded
			// value.
			mainOptionsDlg.TopMargin -= 20;
			mainOptionsDlg.Selector = pointer.GameObject;

			controlsDlg = new BasicDialog(graphics, "controlsdlg");
			controlsDlg.Load(content);
			controlsDlg.ClosedEvent += new Dialog.Closed(controlsDlg_ClosedEvent);
		
			errorDlg = new BasicDialog(graphics, "errordlg");
			errorDlg.Load(content);
			errorDlg.ClosedEvent += new Dialog.Closed(errorDlg_ClosedEvent);

			thankYouDlg = new ThankYouDialog(graphics);
			thankYouDlg.Load(content);
			thankYouDlg.ClosedEvent += new Dialog.Closed(thankYouDlg_ClosedEvent);

			Common.SoundProxy.RepeatTrack(true);

			introSong = content.Load<Song>("Audio\\intro");
			// The intro song starts only if no track is already playing.
			if (!Common.SoundProxy.IsPlayingTrack)
			{
				Common.SoundProxy.PlayTrack(introSong);	
			}
		}

		void errorDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
			errorDlg.Hide();
		}

		void thankYouDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
		}

		void controlsDlg_ClosedEvent(Dialog.UserAction action)
		{
			mainOptionsDlg.Show();
			controlsDlg.Hide();
		}

		private void mainOptionsDlg_ClosedEvent(Dialog.UserAction action)
		{
			// Acts only on OK; any other close action just shows the main dialog again.
			if(action == Dialog.UserAction.OK)
			{
				int selected = mainOptionsDlg.Selected;
				switch (options[selected].Name)
				{
					case "New Game":
						// Mission Text set to On goes to MissionState and any other value goes
						// straight to PlayState.
						if (((Common.Options.BaseOptions.Switch)Common.Options.MainOptions.Instance["Mission Text"].Value) == Common.Options.BaseOptions.Switch.On)
						{
							// Mission Text On leads to MissionState; any other value goes straight
							// to PlayState.
							Next = GetState(typeof(MissionState));
						}
						else
						{
							Next = GetState(typeof(PlayState));
						}
						complete = true;
						break;
					case "Check Point":
						// Next is cast to PlayState, so GetState must return that type here;
						// ResumeLast runs before the switch.
						Next = GetState(typeof(PlayState));
						((PlayState)Next).ResumeLast();
						complete = true;
						break;
					case "Controls":
						mainOptionsDlg.Hide();
						controlsDlg.Show();
						break;
					case "Thank-You Note":
						mainOptionsDlg.Hide();
						thankYouDlg.Show();
						break;
					case "Quit":
						// Current option values are stored under the player's tag, and Next is
						// left null before the state is marked complete.
						Common.OptionsSave save = new Common.OptionsSave();
						save.difficulty = (Common.Options.BaseOptions.Difficulty)Common.Options.MainOptions.Instance["Difficulty"].Value;
						save.sound = (Common.Options.BaseOptions.LevelSwitch)Common.Options.MainOptions.Instance["Sound"].Value;
						save.music = (Common.Options.BaseOptions.LevelSwitch)Common.Options.MainOptions.Instance["Music"].Value;
						save.text = (Common.Options.BaseOptions.Switch)Common.Options.MainOptions.Instance["Mission Text"].Value;
						Common.StorageProxy.SaveOptions(save, PlayerTagName);
						options["Quit"].Select();
						Next = null;
						complete = true;
						break;
					case "High Scores":
						Next = GetState(typeof(ScoresState));
						complete = true;
						break;
					case "Unlock Full Game":
						BuyGame();
						break;
					case "Sound":
						//nothing to do...
						break;
					case "Music":
						//nothing to do...
						break;
				}
			}
			else
			{
				mainOptionsDlg.Show();
			}
		}

		/// <summary>
		/// Starts buy game operation. May show sign in box and so forth.
		/// </summary>
		private void BuyGame()
		{
			try
			{
				// With no signed-in gamer on the controlling pad, a one-pane sign-in for online
				// profiles is shown, and the marketplace is requested either way. Any exception
				// replaces the main dialog with the error dialog.
				SignedInGamer player = Gamer.SignedInGamers[controllingPlayer];
				if (player == null)
				{
					Guide.ShowSignIn(1, true);
				}
				Guide.ShowMarketplace(controllingPlayer);
			}
			catch
			{
				errorDlg.Show();
				mainOptionsDlg.Hide();
			}
		}

		public override void UnloadContent()
		{
			// stop music
			Common.SoundProxy.StopTrack();
			// The song is disposed before content.Unload, which releases everything this
			// ContentManager loaded, including the dialogs' assets.
			introSong.Dispose();

			content.Unload();

			spriteBatch.Dispose();
		}

		public override void Update(GameTime gameTime)
		{
			// Checked in order, so only the first active dialog is updated.
			if (mainOptionsDlg.IsActive)
			{
				mainOptionsDlg.Update(gameTime);
				index = mainOptionsDlg.Selected;
			}
			else if (controlsDlg.IsActive)
			{
				controlsDlg.Update(gameTime); 
			}
			else if (errorDlg.IsActive)
			{
				errorDlg.Update(gameTime);
			}
		}

		public override void Draw(GameTime gameTime)
		{			
			spriteBatch.Begin();
			DrawBackground();
			spriteBatch.End();

			if (mainOptionsDlg.IsActive)
			{
				mainOptionsDlg.Draw();
			}
			else if (controlsDlg.IsActive)
			{
				controlsDlg.Draw();
			}
			else if (errorDlg.IsActive)
			{
				errorDlg.Draw();
			}
		}

		private void DrawBackground()
		{
			int size = backgroundTile.Width;
			// One extra tile on each axis covers the remainder: a 1280-pixel width with 100-pixel
			// tiles gives 12 + 1 columns, the last spanning 1200 to 1300.
			int dx = (graphics.GraphicsDevice.Viewport.Width / size) + 1;
			int dy = (graphics.GraphicsDevice.Viewport.Height / size) + 1;

			for (int x = 0; x < dx; x++)
			{
				for (int y = 0; y < dy; y++)
				{
					spriteBatch.Draw(backgroundTile, new Vector2(x * size, y * size), Color.White);
				}
			}
		}
	}
}
