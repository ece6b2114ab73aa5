using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using Common.Options;

namespace Common
{
	/// <summary>
	/// Plays sound effects and music tracks at the volumes chosen in the main options.
	/// </summary>
	public sealed class SoundProxy
	{
		/// <summary>
		/// Told when the playing track stops.
		/// </summary>
		public interface IMediaListener
		{
			void OnTrackStopped();
		}

		private static ContentManager content;
		private static readonly Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
		private static readonly List<IMediaListener> listeners = new List<IMediaListener>();
		private static bool subscribed;

		public static bool IsPlayingTrack
		{
			get { return MediaPlayer.State == MediaState.Playing; }
		}

		/// <summary>
		/// Off is silent, Low half volume and Medium full volume.
		/// </summary>
		private static float GetVolume(string option)
		{
			switch ((BaseOptions.LevelSwitch)MainOptions.Instance[option].Value)
			{
				case BaseOptions.LevelSwitch.Low: return 0.5f;
				case BaseOptions.LevelSwitch.Medium: return 1.0f;
				default: return 0;
			}
		}

		/// <summary>
		/// Plays Audio\name, unless sound is off. Each effect is loaded once.
		/// </summary>
		public static void PlaySound(string name)
		{
			float volume = GetVolume(MainOptions.SoundOption);
			if (volume > 0)
			{
				if (content == null)
				{
					content = new ContentManager(new GameServiceContainer(), "Content");
				}
				SoundEffect sound;
				if (!sounds.TryGetValue(name, out sound))
				{
					sound = content.Load<SoundEffect>(String.Format(@"Audio\{0}", name));
					sounds[name] = sound;
				}
				sound.Play(volume, 0, 0);
			}
		}

		public static void SetMusicVolume()
		{
			MediaPlayer.Volume = GetVolume(MainOptions.MusicOption);
		}

		public static void PlayTrack(Song song)
		{
			SetMusicVolume();
			MediaPlayer.Play(song);
		}

		public static void StopTrack()
		{
			MediaPlayer.Stop();
		}

		public static void RepeatTrack(bool repeat)
		{
			MediaPlayer.IsRepeating = repeat;
		}

		public static void AddTrackListener(IMediaListener listener)
		{
			if (!subscribed)
			{
				MediaPlayer.MediaStateChanged += MediaPlayer_MediaStateChanged;
				subscribed = true;
			}
			listeners.Add(listener);
		}

		public static void RemoveTrackListener(IMediaListener listener)
		{
			listeners.Remove(listener);
		}

		public static void RemoveTrackListeners()
		{
			listeners.Clear();
		}

		/// <summary>
		/// Notifies a copy of the list, so listeners may add or remove listeners meanwhile.
		/// </summary>
		private static void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
		{
			if (MediaPlayer.State == MediaState.Stopped)
			{
				foreach (IMediaListener listener in listeners.ToArray())
				{
					listener.OnTrackStopped();
				}
			}
		}
	}
}
