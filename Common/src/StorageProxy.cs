/*
 * Chooses a storage device through the Guide and reads and writes per-user XML files in one named
 * container. Initialize starts the asynchronous selector, whose callback stores the device and
 * raises InitializedEvent. Until a device is held, Save does nothing and Load returns null.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Xml.Serialization;

namespace Common
{
	public sealed class StorageProxy
	{
		public delegate void Intialized();
		public static event Intialized InitializedEvent;

		private static readonly string AwardsFile = "awards.xml";
		private static readonly string HiscoreFile = "hiscore.xml";
		private static readonly string SaveFile = "qbtron.xml";
		private static readonly string OptionsFile = "options.xml";
		/// <summary>
		/// Set while a selector is open or a device is held, so Initialize does not ask again.
		/// </summary>
		private static volatile bool showed = false;

		private static object sync = new object();

		private static readonly string StorageName = "QbTron";
		private static volatile StorageDevice device;

		public static readonly int MaxSlots = 10;

		public static bool Initialized
		{
			get
			{
				// A removed device is dropped and showed cleared, so the next Initialize prompts
				// again.
				if (device != null && !device.IsConnected)
				{
					device = null;
					showed = false;
				}
				return (device != null && device.IsConnected);
			}
		}

		public static void Initialize()
		{
			// Does nothing while the Guide is on screen or a selection is pending or done; a Guide
			// exception leaves both fields cleared for a later retry.
			if (!Guide.IsVisible && !showed)
			{
				if (device == null || !device.IsConnected)
				{
					try
					{
						Guide.BeginShowStorageDeviceSelector(
							StorageDeviceSelectorCallback, null);
						showed = true;
					}
					catch
					{
						device = null;
						showed = false;
						// Ignore guide exceptions
					}
				}
			}
		}

		private static void FireEvent()
		{
			if (InitializedEvent != null)
			{
				InitializedEvent();
			}
		}

		private static void StorageDeviceSelectorCallback(IAsyncResult result)
		{
			if (result != null && result.IsCompleted)
			{
				device = Guide.EndShowStorageDeviceSelector(result);
				// A cancelled selector gives no device; Initialize may then ask again.
				showed = device != null;
				// Raised for cancelled selections too, when device is null, so a handler cannot
				// assume a device exists.
				FireEvent();
			}
			else
			{
				device = null;
				showed = false;
			}
		}

		private static string GetUserFileName(string user, string file)
		{
			// A user Guest and file awards.xml give Guest-awards.xml, keeping each player's files
			// apart in the shared container.
			return String.Format("{0}-{1}", user, file);
		}

		/// <summary>
		/// Without a device nothing is written; File.Create replaces any existing file, and the
		/// container is disposed even if serialization throws, with the exception passed to the
		/// caller.
		/// </summary>
		private static void Save(Object obj, string fileName)
		{
			if (device != null)
			{
				StorageContainer container =
					device.OpenContainer(StorageName);
				

				FileStream output = null;

				try
				{
					string filePath = Path.Combine(container.Path, fileName);
					output = File.Create(filePath);
					XmlSerializer serializer =
						new XmlSerializer(obj.GetType());

					serializer.Serialize(output, obj);
				}
				finally
				{
					if (output != null)
						output.Close();
					container.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns null when there is no device, no file, or any error opening or deserializing, so
		/// callers treat null as nothing saved.
		/// </summary>
		private static Object Load(string fileName, Type type)
		{
			Object obj = null;
			if (device != null)
			{
				try
				{
					using (StorageContainer container =
					device.OpenContainer(StorageName))
					{
						String filePath = Path.Combine(container.Path, fileName);

						if (File.Exists(filePath))
						{
							FileStream stream = File.OpenRead(filePath);

							try
							{
								try
								{
									XmlSerializer serializer = new XmlSerializer(type);
									obj = serializer.Deserialize(stream);
								}
								catch
								{

								}
							}
							finally
							{
								stream.Close();
							}
						}
					}
				}
				catch
				{

				}
			}
			return obj;
		}

		/// <summary>
		/// Without a saved file the current Instance is returned unchanged; a loaded copy also
		/// becomes the new Instance.
		/// </summary>
		public static Awards LoadAwards(string user)
		{
			Awards awards = Awards.Instance;
			Object obj = Load(GetUserFileName(user, AwardsFile), typeof(Awards));
			if (obj != null)
			{
				awards = (Awards)obj;
				Awards.Instance = awards;
			}
			return awards;
		}

		public static void SaveAwards(Awards awards, string user)
		{
			Save(awards, GetUserFileName(user, AwardsFile));
		}

		
		public static GameSave LoadGame(string user, ContentManager content)
		{
			// Null when no game has been saved for this user.
			return (GameSave) Load(GetUserFileName(user, SaveFile), typeof(GameSave));
		}

		public static void SaveGame(GameSave save, string user)
		{
			Save(save, GetUserFileName(user, SaveFile));
		}

		public static OptionsSave LoadOptions(string user)
		{
			return (OptionsSave)Load(GetUserFileName(user, OptionsFile), typeof(OptionsSave));
		}

		public static void SaveOptions(OptionsSave options, string user)
		{
			Save(options, GetUserFileName(user, OptionsFile));
		}

		public static void SaveHiscore(HiScore hiScore, string user)
		{
			Save(hiScore, GetUserFileName(user, HiscoreFile));
		}

		public static HiScore LoadHiscore(string user)
		{
			HiScore hiScore = HiScore.Instance; 
			Object obj = Load(GetUserFileName(user, HiscoreFile), typeof(HiScore));
			if (obj != null)
			{
				hiScore = (HiScore)obj;
				HiScore.Instance = hiScore;
			}
			return hiScore;
		}
	}
}
