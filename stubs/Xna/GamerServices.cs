// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Nobody signs in and nothing is sold.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode { AtMenu, DifficultyEasy, DifficultyMedium, DifficultyHard }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
        public string Gamertag { get; protected set; }
    }

    public sealed class SignedInGamerCollection
    {
        internal SignedInGamerCollection() { }
        /// <summary>Always null: nobody is signed in.</summary>
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public sealed class SignedInGamer : Gamer
    {
        private SignedInGamer() { }
        public AvatarDescription Avatar { get; }
        public GamerPresence Presence { get; } = new GamerPresence();
        public GamerProfile GetProfile() { return new GamerProfile(); }
    }

    public sealed class GamerPresence
    {
        internal GamerPresence() { }
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public sealed class GamerProfile
    {
        internal GamerProfile() { }
        public Texture2D GamerPicture { get; }
    }

    public sealed class AvatarDescription
    {
        private AvatarDescription() { }
        public static AvatarDescription CreateRandom() { return new AvatarDescription(); }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>True unless a test sets it false: the game runs as a trial.</summary>
        public static bool SimulateTrialMode { get; set; } = true;
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        /// <summary>
        /// Always false, since no guide screen is ever shown here; in XNA it is true while the
        /// guide is open.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// Shows nothing and returns at once, whereas XNA opens the sign-in guide.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly) { }

        /// <summary>Throws: nobody is signed in to buy anything.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("The marketplace needs a signed-in gamer, and nobody is signed in.");
        }

        /// <summary>Completes at once: the callback runs before this returns.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            var result = new SelectorResult(state);
            callback?.Invoke(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((SelectorResult)result).Device;
        }

        private sealed class SelectorResult : IAsyncResult
        {
            public SelectorResult(object state) { AsyncState = state; }
            public StorageDevice Device { get; } = new StorageDevice();
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
