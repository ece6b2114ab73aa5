/*
 * Animates a robot head on four wheels that drops into view, types out a taunt or verdict one
 * character at a time while tilting, and then either rises out again or fades the screen. Load
 * must run before anything else, because it builds the models, formats the message arrays for the
 * current player and primes the taunt enumerator. Activate, Loses and Wins each start the drop and
 * set which messages Talk picks from. The hasFinished flag decides whether the sequence ends by
 * pulling up or by fading. Update advances the current state once per frame, and Draw renders
 * wheels, sprite holders, head and then either the text or the fade overlay.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Common;
using Common.GameStates;

namespace QbTron3D.GameObjects
{
	public sealed class QbTron
	{
		/// <summary>
		/// Horizontal angle for QbTron's head.
		/// </summary>
		private static readonly float AngleX = -1.3744469f;
		/// <summary>
		/// Initial amplitude when QbTron is rocking.
		/// </summary>
		private static readonly float MaxRockingAmplitude = 0.15f;
		/// <summary>
		/// Initial speed when QbTron is rocking.
		/// </summary>
		private static readonly float MaxRockingSpeed = 0.11f;
		/// <summary>
		/// Decay of amplitude from iteration to iteration when QbTron is rocking.
		/// </summary>
		private static readonly float RockingAmplitudeDecay = 0.0009f;
		/// <summary>
		/// Decay of speed from iteration to iteration when QbTron is rocking.
		/// </summary>
		private static readonly float RockingSpeedDecay = 0.0005f;
		/// <summary>
		/// QbTron height when he is not there (well, he is).
		/// </summary>
		private static readonly float RestY = 50;
		/// <summary>
		/// The speed of dropping down and pulling up.
		/// </summary>
		private static readonly float Speed = 0.019f;

		/// <summary>
		/// InitMessages fills each {0} with the player's tag name; lines without a placeholder pass
		/// through string.Format unchanged.
		/// </summary>
		private static readonly string[] WelcomeMessages = new[]
		{
			"Welcome {0}.",
			"Hello {0}, you think you can shut me down?",
			"You dare to challenge me {0}?",
			"Good to see a human being, I was getting bored.",
			"Go ahead {0}, amuse me..."
		};

		private static readonly string[] Messages = new[]
		{
			"Ha ha ha! A human challenger - let us see.",
			"Once upon a time there was a little hacker...",
			"Hmmmm. Should I be impressed???",
			"Still here {0}?",
			"Does not compute...",
			"You are a worthy opponent {0}, nevertheless...",
			"I am invincible! Abandon all hope.",
			"What are you doing {0}?!",
			"If only I were capable of emotion...",
			"Unauthorised users should logout immediately.",
			"You are very tiresome {0}.",
			"I wish it was possible for me to get angry.",
		};

		/// <summary>
		/// Used unformatted in Talk, so these lines carry no placeholder.
		/// </summary>
		private static readonly string[] ComputerFailMessages = new[]
		{
			"OHH-NOOOOOO!",
			"THIS CANNOT BE!",
			"IMPOSSIBLE!",
			"THIS IS THE END!!!!!",
			"@%$#",
		};

		private static readonly string[] ComputerWinMessages = new[]
		{
			"MUAHAHAHA! No surprise really!",
			"Try connecting some other time.",
			"It was fun to see you try! ...Human",
			"Is that all?",
			"I told you so, {0}...",
			"Better luck next time!",
		};

		/// <summary>
		/// Sine input of the height curve: 0 means the head is at RestY. DropDown raises it and
		/// PullUp lowers it back to 0.
		/// </summary>
		private float progress;
		private State currentState;
		/// <summary>
		/// Outcome seen from the player's side: Loses sets Win, Wins sets Loss and Activate sets
		/// EndOfLevel. Talk, Update and DrawHolders branch on it.
		/// </summary>
		private Status status;
		private readonly Camera camera;
		private readonly GraphicsDeviceManager graphics;
		/// <summary>
		/// Set by Loses and Wins. Once true, Talk ends with Fading instead of PullingUp, and Draw
		/// keeps the fade overlay after the state returns to Idle.
		/// </summary>
		private bool hasFinished;
		private Rectangle displayArea;
		private float currentRockingAmplitude;
		private float currentRockingAngle;
		private float currentRockingSpeed;
		/// <summary>
		/// Cosine of progress, the slope of the height curve, reused as the per-frame wheel spin.
		/// </summary>
		private float downSpeed;

		private GameObject head;
		/// <summary>
		/// Counts down by 2 in Fade; DrawFade turns it into an overlay alpha of 255 - opacity.
		/// </summary>
		private float opacity = 255;
		/// <summary>
		/// Counts down during Talking when status is Win; DrawHolders uses 256 - eyeOpacity as the
		/// alpha of the overlay on the head.
		/// </summary>
		private float eyeOpacity = 255;
		private readonly GameObject[] wheels = new GameObject[4];
		private string message = string.Empty;
		private string spoken = string.Empty;
		private SpriteFont font;
		private readonly SpriteBatch spriteBatch;
		/// <summary>
		/// Milliseconds between typed characters in Talk.
		/// </summary>
		private int speechDelay = 50;
		/// <summary>
		/// Milliseconds the fully typed message stays on screen before the robot leaves.
		/// </summary>
		private int messageDelay = 900;

		/// <summary>
		/// Per-instance formatted copies of the static templates, filled by InitMessages and sized
		/// from them so the indices match.
		/// </summary>
		private readonly string[] messages = new string[Messages.Length];
		private readonly string[] welcomeMessages = new string[WelcomeMessages.Length];
		private readonly string[] computerWinMessages = new string[ComputerWinMessages.Length];

		public Rectangle DisplayArea { set { displayArea = value; } }

		private DateTime lastSpoken;

		private Texture2D red;
		private Texture2D blank;
		private Rectangle blankRect;

		/// <summary>
		/// Viewport height relative to GameConstants.MaxRes; it sizes the holder sprites and their
		/// pixel offsets.
		/// </summary>
		private float scale = 1f;

		private Rectangle holderRect;
		private Texture2D holder;

		/// <summary>
		/// Initializes a new instance of the <see cref="QbTron"/> class.
		/// </summary>
		/// <param name="graphics">The graphics.</param>
		public QbTron(GraphicsDeviceManager graphics)
		{
			this.graphics = graphics;
			// Covers the whole viewport for the fade overlay.
			blankRect = new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
			camera = new Camera(graphics);
			camera.LookAt = new Vector3(0, 0, 0);
			camera.Distance = -90;
			// The height is cast to float so the division keeps its fraction.
			scale = (float) graphics.GraphicsDevice.Viewport.Height/GameConstants.MaxRes;
		}

		/// <summary>
		/// Advances the taunt enumerator by one; iterator is null until Load creates it.
		/// </summary>
		public void Skip()
		{
			// After the last taunt the enumerator starts over, so Current stays valid.
			if (!iterator.MoveNext())
			{
				iterator.Reset();
				iterator.MoveNext();
			}
		}

		#region Initialization

		/// <summary>
		/// Inits the messages, including the first welcome message.
		/// </summary>
		private void InitMessages()
		{
			// initialize messages			
			Util.Shuffle(Messages);
			// The static arrays are templates. Each Load formats them into this robot's own arrays,
			// so the current player's name is used and every taunt is kept.
			for (int i = 0; i < Messages.Length; i++)
			{
				messages[i] = string.Format(Messages[i], BaseState.PlayerTagName);
			}
			Util.Shuffle(WelcomeMessages);
			for (int i = 0; i < WelcomeMessages.Length; i++)
			{
				welcomeMessages[i] = string.Format(WelcomeMessages[i], BaseState.PlayerTagName);
			}
			for (int i = 0; i < ComputerWinMessages.Length; i++)
			{
				computerWinMessages[i] = string.Format(ComputerWinMessages[i], BaseState.PlayerTagName);
			}
		}

		public void Load(ContentManager content)
		{
			InitMessages();		

			Util.Shuffle(ComputerFailMessages);
			Util.Shuffle(computerWinMessages);

			// The first taunt after each Load is replaced by a welcome line, so the first
			// activation greets the player.
			messages[0] = welcomeMessages[0];
			// MoveNext must be called before Current is valid; Talk reads Current and then calls
			// Skip.
			iterator = ((IEnumerable<string>)messages).GetEnumerator();
			iterator.MoveNext();

			red = content.Load<Texture2D>("Textures\\red");
			blank = content.Load<Texture2D>("Textures\\blank");

			holder = content.Load<Texture2D>("Textures\\holder");			
			// Holder size scaled to the resolution. DrawHolders reuses this one rectangle for all
			// three sprites and only moves its X and Y.
			holderRect = new Rectangle(0, 0, (int)(holder.Width * scale), (int)(holder.Height * scale));

			Texture2D wheelTxt = content.Load<Texture2D>("Textures\\wheel");
			Model wheelMdl = content.Load<Model>("Meshes\\wheel");

			for (int i = 0; i < wheels.Length; i++)
			{
				wheels[i] = new DefaultGameObject(wheelMdl);
				wheels[i].texture = wheelTxt;
				wheels[i].scale = .08f;
			}

			head = new DefaultGameObject(content.Load<Model>("Meshes\\qbtron"));
			head.texture = content.Load<Texture2D>("Textures\\face");
			head.color = Color.White;
			font = content.Load<SpriteFont>("Fonts\\Default");

			// The head keeps this tilt and Z position; SetPosition changes only its Y.
			head.orientation.X = AngleX;
			head.position.Z = 15;
			// Parked at RestY, with progress 0 to match, and hidden until an activation call.
			SetPosition(new Vector3(0, RestY, 0));
			hasFinished = false;

			currentState = State.Idle;
			opacity = 255;
			eyeOpacity = 255;
			progress = 0;
			SetVisible(false);
		}
		#endregion

		public void Activate()
		{
			// Mid-game appearance: hasFinished is left as it is, so after Load the robot pulls
			// back up after its taunt.
			status = QbTron.Status.EndOfLevel;
			SetVisible(true);
			currentState = State.DroppingDown;
			SoundProxy.PlaySound("SERVO");
		}

		public void Loses()
		{
			// Player-win ending: Talk picks a fail line, and the eyes dim while it talks.
			status = QbTron.Status.Win;
			SetVisible(true);
			currentState = State.DroppingDown;
			hasFinished = true;
			SoundProxy.PlaySound("SERVO");
		}

		public void Wins()
		{
			// Player-loss ending: Talk picks from the formatted win lines.
			status = QbTron.Status.Loss;
			SetVisible(true);
			currentState = State.DroppingDown;
			hasFinished = true;
			SoundProxy.PlaySound("SERVO");
		}
		
		public bool IsActive
		{
			// True from the start of the drop until PullUp or Fade sets Idle.
			get { return currentState != State.Idle; }
		}
		
		private void SetVisible(bool visible)
		{
			foreach (GameObject obj in wheels)
			{
				obj.visible = visible;
			}
			head.visible = visible;
		}

		public void Update(GameTime time)
		{
			// Idle has no case, so nothing moves until an activation call changes the state.
			switch (currentState)
			{
				case State.DroppingDown:
					DropDown();
					break;
				case State.Talking:
					Talk();
					break;
				case State.PullingUp:
					PullUp();
					break;
				case State.Fading:
					Fade();					
					break;
			}

			// Dims the eyes only while the player-win verdict is shown. Starting at 255 and
			// dropping 2 per frame, it stops at 5 after 125 frames.
			if (status == Status.Win && currentState == State.Talking && eyeOpacity > 5)
			{
				eyeOpacity -= 2;
			}
		}

		public void Fade()
		{
			// From 255, opacity falls under 5 after 126 steps, leaving it at 3 and the overlay
			// alpha at 252.
			if (opacity < 5)
			{
				currentState = State.Idle;
				return;
			}
			opacity -= 2;
		}

		public void SetPosition(Vector3 pos)
		{
			// Wheels take the full vector, offset 18 left or right and 7.5 up or down; e.g. pos
			// (0,50,0) puts wheel 0 at (-18,57.5,0) and wheel 3 at (18,57.5,0). The head only
			// takes Y.
			head.position.Y = pos.Y;
			wheels[0].position = pos - new Vector3(18f, -7.5f, 0);
			wheels[1].position = pos - new Vector3(18f, 7.5f, 0);
			wheels[2].position = pos + new Vector3(18f, -7.5f, 0);
			wheels[3].position = pos + new Vector3(18f, 7.5f, 0);
		}

		private void DrawHolders()
		{
			spriteBatch.Begin();
			//left hand
			Vector2 center = camera.Project(head.position);
			Vector2 pos = center;
			pos.X = displayArea.X;			
			// The left holder is pushed 37 * scale to the left of displayArea's left edge.
			holderRect.X = (int)(pos.X - 37 * scale);
			holderRect.Y = (int)(pos.Y - 100 * scale);
			spriteBatch.Draw(holder, holderRect, Microsoft.Xna.Framework.Graphics.Color.White);

			//right hand
			pos.X = displayArea.X + displayArea.Width - holderRect.Width;			
			// The right holder is aligned to displayArea's right edge, pushed 37 * scale outward
			// and drawn flipped.
			holderRect.X = (int)(pos.X + 37 * scale);			
			spriteBatch.Draw(holder, holderRect, null, Microsoft.Xna.Framework.Graphics.Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

			//head
			pos.X = center.X - holderRect.Width / 2;
			// The red sprite is centred on the head's projected X and is the same size as the
			// holders.
			holderRect.X = (int)pos.X;
			spriteBatch.Draw(red, holderRect, Microsoft.Xna.Framework.Graphics.Color.White);

			if (status == Status.Win)
			{
				Microsoft.Xna.Framework.Graphics.Color eyeColor = Microsoft.Xna.Framework.Graphics.Color.White;
				// Alpha grows as eyeOpacity falls: 256 - 255 gives 1 at first, and 256 - 5 gives
				// 251 when the dimming stops.
				eyeColor.A = (byte)(256 - eyeOpacity);
				spriteBatch.Draw(blank, holderRect, eyeColor);
			}
			spriteBatch.End();
		}

        public bool Lost
        {
            get
            {
                return status == Status.Win;
            }
        }

		private void ResetGraphics()
		{
			// SpriteBatch changes blending, depth and culling render states, so these are restored
			// before each 3D model draw.
			graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
			graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
		}
		
		private void DrawFade()
		{
			spriteBatch.Begin();
			Microsoft.Xna.Framework.Graphics.Color c = Microsoft.Xna.Framework.Graphics.Color.White;
			// Alpha rises as Fade lowers opacity, from 0 at 255 up to 252 when Fade stops.
			c.A = (byte)(255 - opacity);
			spriteBatch.Draw(blank, blankRect, c);
			spriteBatch.End();
		}

		private void DrawWheels()
		{
			foreach (GameObject obj in wheels)
			{
				GraphicsProxy.DrawGameObject(obj, camera.ViewMatrix, camera.ProjectionMatrix);
			}
		}

		private void DrawText()
		{
			spriteBatch.Begin();

			Vector2 pos;
			Viewport v = graphics.GraphicsDevice.Viewport;
			// Centred horizontally and placed 40 pixels above the bottom of the title-safe area.
			pos = new Vector2((v.Width - font.MeasureString(spoken).X) / 2, graphics.GraphicsDevice.Viewport.TitleSafeArea.Bottom - 40);
			// Four black copies, offset one pixel left, up, right and down, form an outline behind
			// the red text drawn last.
			spriteBatch.DrawString(font, spoken, pos - new Vector2(1, 0), Microsoft.Xna.Framework.Graphics.Color.Black);
			spriteBatch.DrawString(font, spoken, pos - new Vector2(0, 1), Microsoft.Xna.Framework.Graphics.Color.Black);
			spriteBatch.DrawString(font, spoken, pos - new Vector2(-1, 0), Microsoft.Xna.Framework.Graphics.Color.Black);
			spriteBatch.DrawString(font, spoken, pos - new Vector2(0, -1), Microsoft.Xna.Framework.Graphics.Color.Black);
			spriteBatch.DrawString(font, spoken, pos, Microsoft.Xna.Framework.Graphics.Color.Red);

			spriteBatch.End();
		}

		public void Draw()
		{
			// Nothing is drawn while the parts are hidden, which is the case after Load and after
			// PullUp.
			if (head.visible)
			{
				ResetGraphics();
				DrawWheels();

				DrawHolders();

				// A second reset is needed because DrawHolders used SpriteBatch. The head is drawn
				// after the holders so it appears over them.
				ResetGraphics();
				GraphicsProxy.DrawGameObject(head, camera.ViewMatrix, camera.ProjectionMatrix);

				if (currentState == State.Talking)
				{
					DrawText();
				}
				else if (currentState == State.Fading || (currentState == State.Idle && hasFinished))
				{
					// The overlay stays after Fade returns to Idle, because the parts are only
					// hidden on the PullUp path.
					DrawFade();
				}
			}
		}

		public void DropDown()
		{
			// Height is 50 - sin(progress) * 50, so it falls fast at first and slows near the
			// bottom.
			progress += Speed;
			downSpeed = (float)Math.Cos(progress);
			head.position.Y = RestY - (float)Math.Sin(progress) * RestY; //go from restY to 0
			SetPosition(head.position);
			// The left and right wheels turn in opposite directions by cos(progress)/3, so they
			// spin less as the descent slows.
			for (int i = 0; i < wheels.Length; i++)
			{
				GameObject w = wheels[i];
				if (i < 2)
				{
					w.orientation.Z -= downSpeed / 3;
				}
				else
				{
					w.orientation.Z += downSpeed / 3;
				}
			}
			// Y drops below 5 once sin(progress) exceeds 0.9: at frame 59, progress 1.121 gives Y
			// of about 4.98.
			if (head.position.Y < 5)
			{
				currentState = State.Talking;
				// Rocking restarts at full amplitude and speed each time speaking begins.
				StartRocking();
			}
		}		

		private void StartRocking()
		{
			currentRockingAmplitude = MaxRockingAmplitude;
			currentRockingAngle = 0;
			currentRockingSpeed = MaxRockingSpeed;
		}

		public void PullUp()
		{
			Rock();
			// Retraces the drop curve backwards, with the wheels spinning the other way.
			progress -= Speed;
			downSpeed = (float)Math.Cos(progress);
			head.position.Y = RestY - (float)Math.Sin(progress) * RestY; //go from restY to 0
			SetPosition(head.position);
			for (int i = 0; i < wheels.Length; i++)
			{
				GameObject w = wheels[i];
				if (i < 2)
				{
					w.orientation.Z += downSpeed / 3;
				}
				else
				{
					w.orientation.Z -= downSpeed / 3;
				}
			}
			// From about 1.121, progress reaches 0 after roughly 59 frames. The parts are then
			// hidden, so Draw skips them.
			if (progress <= 0)
			{
				currentState = State.Idle;
				SetVisible(false);
			}
		}

		private string GetRandomMessage(string[] messages)
		{
			// Random.Next excludes its upper bound, so every entry can be chosen.
			return messages[Util.Random.Next(0, messages.Length)];
		}

		public void Talk()
		{
			Rock();

			// Time since the last typed character. lastSpoken starts at its default value, so the
			// first character appears at once.
			TimeSpan time = new TimeSpan(DateTime.Now.Ticks - lastSpoken.Ticks);

			// Once the whole message is typed and messageDelay has passed, the text is cleared and
			// the robot leaves.
			if (spoken == message && string.Empty != spoken)
			{
				if (time.TotalMilliseconds > messageDelay)
				{
					spoken = string.Empty;
					message = string.Empty;
					//hide... come up
					if (!hasFinished)
					{
						currentState = State.PullingUp;
						SoundProxy.PlaySound("SERVO");
					}
					else
					{
						currentState = State.Fading;
					}
				}
			}
			else if (time.TotalMilliseconds > speechDelay)
			{
				// A new message is chosen only when none is in progress.
				if (message == string.Empty)
				{
					// Status Loss keeps the formatted win lines; Win swaps in the fail lines.
					string[] endMessages = computerWinMessages;
					switch (status)
					{
						case Status.Win:
							endMessages = ComputerFailMessages;
							break;
					}
					if (status == Status.EndOfLevel)
					{
						// Taunts come in order, starting over after the last one.
						message = iterator.Current;
						Skip();
					}
					else
					{
						message = GetRandomMessage(endMessages);
					}
				}
				// spoken is always a prefix of message, so its length indexes the next character;
				// a 12-character line takes at least 12 speechDelay periods to type.
				spoken += message[spoken.Length];
				lastSpoken = DateTime.Now;
			}
		}

		/// <summary>
		/// Rocks Qbtron while talking.
		/// </summary>
		private void Rock()
		{
			// The tilt swings around AngleX. Amplitude and speed shrink on each call and are
			// clamped at 0, so the swing dies out and never reverses.
			head.orientation.X = AngleX + (float)(currentRockingAmplitude*Math.Sin(currentRockingAngle));
			currentRockingAngle += currentRockingSpeed;
			currentRockingAmplitude -= RockingAmplitudeDecay;
			currentRockingSpeed -= RockingSpeedDecay;
			currentRockingSpeed = MathHelper.Clamp(currentRockingSpeed, 0, MaxRockingSpeed);
			currentRockingAmplitude = MathHelper.Clamp(currentRockingAmplitude, 0, MaxRockingAmplitude);
		}
		
		public bool HasFinished
		{
			get
			{
				return hasFinished;
			}
		}

		/// <summary>
		/// Walks the messages array; it is created in Load and advanced by Skip.
		/// </summary>
		private IEnumerator<string> iterator;

		/// <summary>
		/// Flow: Idle, DroppingDown, Talking, then PullingUp or Fading, and back to Idle.
		/// </summary>
		enum State
		{
			Idle,
			DroppingDown,
			Talking,
			PullingUp,
			Fading
		}

		enum Status
		{
			EndOfLevel,
			Win,
			Loss
		}
	}
}
