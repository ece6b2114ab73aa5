// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Nothing is heard.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect : IDisposable
    {
        internal SoundEffect(TimeSpan duration) { Duration = duration; }
        public TimeSpan Duration { get; }
        public bool Play() { return true; }
        public bool Play(float volume, float pitch, float pan) { return true; }
        public void Dispose() { }
    }
}
