using System;
using System.Collections.Generic;

namespace Common.Options
{
	/// <summary>
	/// Named menu entries, kept in the order they were added, which is the order they are shown.
	/// </summary>
	public abstract class BaseOptions
	{
		/// <summary>
		/// The score is multiplied by the difficulty's value.
		/// </summary>
		public enum Difficulty { Easy = 1, Medium = 2, Hard = 3 }
		public enum LevelSwitch { Off, Low, Medium }
		public enum Switch { On, Off }

		protected readonly OrderedDictionary<string, Option> options = new OrderedDictionary<string, Option>();

		public Option this[string name]
		{
			get { return options[name]; }
		}

		public Option this[int index]
		{
			get { return options.GetAt(index).Value; }
		}

		public IEnumerable<Option> Items
		{
			get { return options.Values; }
		}

		public int Count
		{
			get { return options.Count; }
		}

		public bool Contains(string name)
		{
			return options.ContainsKey(name);
		}
	}
}
