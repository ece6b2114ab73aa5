// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Nothing is heard; songs only take their time.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing }

    public sealed class Song : IDisposable
    {
        internal Song(TimeSpan duration) { Duration = duration; }
        public TimeSpan Duration { get; }
        public void Dispose() { }
    }

    /// <summary>The game loop advances the play time each frame; a song that ends stops or, if repeating, starts over.</summary>
    public static class MediaPlayer
    {
        private static Song song;
        private static TimeSpan position;
        private static float volume = 1;

        public static MediaState State { get; private set; }
        public static bool IsRepeating { get; set; }
        public static float Volume { get { return volume; } set { volume = Math.Clamp(value, 0f, 1f); } }
        public static event EventHandler<EventArgs> MediaStateChanged;

        public static void Play(Song song)
        {
            MediaPlayer.song = song;
            position = TimeSpan.Zero;
            SetState(MediaState.Playing);
        }

        public static void Stop()
        {
            position = TimeSpan.Zero;
            SetState(MediaState.Stopped);
        }

        internal static void Advance(TimeSpan elapsed)
        {
            if (State != MediaState.Playing || song == null) return;
            position += elapsed;
            if (position < song.Duration) return;
            if (IsRepeating) position = TimeSpan.Zero;
            else Stop();
        }

        private static void SetState(MediaState state)
        {
            if (State == state) return;
            State = state;
            MediaStateChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
