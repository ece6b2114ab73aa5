using System;
using System.Reflection;
using Microsoft.Xna.Framework.Input;

namespace Common
{
	/// <summary>
	/// Shared random source and small helpers for arrays, enums and input.
	/// </summary>
	public static class Util
	{
		public static readonly Random Random = new Random();

		/// <summary>
		/// Puts the elements in random order, in place (Fisher–Yates).
		/// </summary>
		public static void Shuffle<T>(T[] array)
		{
			for (int i = array.Length - 1; i > 0; i--)
			{
				int j = Random.Next(i + 1);
				T tmp = array[i];
				array[i] = array[j];
				array[j] = tmp;
			}
		}

		/// <summary>
		/// The values of an enum type in declaration order.
		/// </summary>
		public static Enum[] GetEnumValues(Type enumType)
		{
			FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
			Enum[] values = new Enum[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				values[i] = (Enum)fields[i].GetValue(null);
			}
			return values;
		}

		/// <summary>
		/// True only on the update where the key goes down.
		/// </summary>
		public static bool SinglePress(Keys key, KeyboardState now, KeyboardState before)
		{
			return now.IsKeyDown(key) && before.IsKeyUp(key);
		}

		/// <summary>
		/// True only on the update where the button goes down.
		/// </summary>
		public static bool SinglePress(Buttons button, GamePadState now, GamePadState before)
		{
			return now.IsButtonDown(button) && before.IsButtonUp(button);
		}
	}
}
