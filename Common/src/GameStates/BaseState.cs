/*
 * Common base for game states, holding graphics, content, previous and next states and a list of
 * substates. One static controllingPlayer is shared by every state: IdentifyPlayer picks it from
 * whichever pad presses Start, and the static gamer properties look up the signed-in profile at
 * that index, falling back to guest values when none is signed in.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Common.GameStates
{
	public abstract class BaseState : IGameState
	{
        /// <summary>
        /// Defaults to PlayerIndex.One, the enum's first value, until IdentifyPlayer sets it.
        /// </summary>
        public static volatile PlayerIndex controllingPlayer;
		protected readonly ContentManager content;
		protected IGameState previous;
		protected IGameState next;
		protected readonly List<IGameState> substates = new List<IGameState>();
		protected readonly GraphicsDeviceManager graphics;
		private bool suspended = false;
		protected static bool playerDetected = false;

		public static string PlayerTagName
		{
			get
			{
				SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];
				string tag = "Guest";
				if(gamer != null)
				{
					tag = gamer.Gamertag;
				}
				return tag;
			}
		}

		public static AvatarDescription Avatar
		{

			get
			{
				AvatarDescription av;
                SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];
                if (gamer != null)
				{
					av = gamer.Avatar;
				}
				else
				{
                    // A fresh random avatar is made on each read while no gamer is signed in, so
                    // repeated reads can differ.
                    av = AvatarDescription.CreateRandom();
				}
				return av;
			}
		}

        public static Texture2D PlayerImage
        {
            get
            {
                Texture2D texture = null;
                SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];
                if (gamer != null)
                {
                    texture = gamer.GetProfile().GamerPicture;
                }
                return texture;
            }
        }

		

		public abstract GamerPresenceMode PresenceMode
		{
			get;
		}

		public BaseState(GraphicsDeviceManager graphics, ContentManager content, IGameState previous, IGameState next)
		{
			this.content = content;
			this.previous = previous;
			this.next = next;
			this.graphics = graphics;
			// Reads the abstract PresenceMode before the derived constructor body has run, so
			// overrides must not depend on fields that constructor sets.
			SetStatus();
		}

		public abstract bool IsComplete
		{
			get;
		}

		public virtual bool IsSuspended
		{
			get
			{
				return suspended;
			}
			set
			{
				suspended = value;
			}
		}

		public virtual IGameState Previous
		{
			set
			{
				previous = value;
			}
			get
			{
				return previous;
			}
		}

		public virtual IGameState Next
		{
			set
			{
				next = value;
			}
			get
			{
				return next;
			}
		}

		public void Add(IGameState sub)
		{
			substates.Add(sub);
		}

		public abstract void LoadContent();

		public abstract void Update(GameTime time);

		public abstract void UnloadContent();

		public abstract void Draw(GameTime gameTime);

		protected void IdentifyPlayer()
		{
			// Pads are checked in order, so if pads Two and Three both hold Start, Two becomes the
			// controlling player.
			for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i)
			{
				if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
				{
					controllingPlayer = i;
                    playerDetected = true;
                    SignIn();
					break;
				}
			}

		}

		private void SetStatus()
		{
			SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];
			if (gamer != null)
			{
				gamer.Presence.PresenceMode = PresenceMode;
			}
		}

		private void SignIn()
		{
			SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];
			if (gamer == null)
			{
				// Opens the sign-in guide with one pane, allowing local profiles, only when nobody
				// is signed in at the chosen index.
				Guide.ShowSignIn(1, false);
			}
		}

		/// <summary>
		/// Matches the exact runtime type, not subclasses, and the loop keeps going, so the last
		/// matching substate is returned; null when none matches.
		/// </summary>
		public IGameState GetState(Type type)
		{
			IGameState state = null;
			foreach (IGameState s in substates)
			{
				if (s.GetType() == type)
				{
					state = s;
				}
			}
			return state;
		}
	}
}
