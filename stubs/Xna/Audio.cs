// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Nothing is heard.

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        internal SoundEffect() { }
        public bool Play(float volume, float pitch, float pan) { return true; }
    }
}
