// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Containers are folders under StorageDevice.RootPath.
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice() { }

        /// <summary>Test hook: the folder that holds one folder per title.</summary>
        public static string RootPath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SavedGames",
            Assembly.GetEntryAssembly()?.GetName().Name ?? "QbTron3D");

        public bool IsConnected { get { return true; } }

        /// <summary>Creates the folder RootPath/titleName if needed.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(RootPath, titleName)).FullName);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }
        public string Path { get; }
        public void Dispose() { }
    }
}
