/*
 * A named menu entry whose value is either an enum that cycles on each select or an IOptionTrigger
 * that is run. The Enabled and Visible flags are volatile fields read by the dialogs.
 */
using System;

namespace Common.Options
{
	public sealed class Option
	{
		private readonly string name;
		private object value;

		private volatile bool enabled = true;
		private volatile bool visible = true;

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public String Name { get { return this.name; } }
		public object Value { get { return this.value; } set { this.value = value; } }
		
		public Option(String name, Object value)
		{
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// Selects the next value.
		/// </summary>
		public void Select()
		{
			if (enabled)
			{
				if (value is Enum)
				{
					// Finds the position of the current value, then moves to the next one and
					// wraps after the last. Example: with values Off, Low, High, selecting High
					// gives Off.
					Enum[] values = Util.GetEnumValues(value.GetType());
					int i = 0;
					foreach (Enum item in values)
					{
						if (item.Equals(this.value)) break;
						i++;
					}

					if (i == values.Length - 1)
						this.value = values.GetValue(0);
					else
						this.value = values.GetValue(++i);

					// Changing the "Music" option applies the new volume at once.
					if (name == "Music") SoundProxy.SetMusicVolume();
				}
				else if (value is IOptionTrigger)
				{
					(value as IOptionTrigger).OnSelect();
				}
			}
		}

		public override string ToString()
		{
			string str = name;
			// Enum options read as "Name:Value"; others show only the name.
			if (value is Enum) str = String.Format("{0}:{1}", name, value);
			return str;
		}
	}
}
