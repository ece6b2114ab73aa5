using System;
using System.Collections.Generic;
using Common.Options;

namespace Common
{
	/// <summary>
	/// High-score table, best first, saved by StorageProxy. Empty slots have score 0.
	/// </summary>
	public sealed class HiScore
	{
		/// <summary>
		/// The table in use; StorageProxy replaces it when it loads one.
		/// </summary>
		public static HiScore Instance { get; set; } = new HiScore();

		public Entry[] entries = new Entry[StorageProxy.MaxSlots];

		/// <summary>
		/// An empty table. Its slots get a defined difficulty, as XmlSerializer rejects 0, which
		/// is not a Difficulty value.
		/// </summary>
		public HiScore()
		{
			for (int i = 0; i < entries.Length; i++)
			{
				entries[i].difficulty = BaseOptions.Difficulty.Easy;
			}
		}

		public struct Entry
		{
			public int score;
			public DateTime date;
			public BaseOptions.Difficulty difficulty;

			/// <summary>
			/// Set on an entry the player has not seen in the table yet.
			/// </summary>
			public bool IsNew { get; set; }

			/// <summary>
			/// The columns shown for this entry: score, date and difficulty. An empty slot shows
			/// only its zero score.
			/// </summary>
			public IEnumerable<string> AsEnumerable()
			{
				bool empty = score == 0;
				return new string[]
				{
					score.ToString("00000000"),
					empty ? String.Empty : date.ToShortDateString(),
					empty ? String.Empty : difficulty.ToString()
				};
			}
		}

		public bool HasNew
		{
			get
			{
				foreach (Entry entry in entries)
				{
					if (entry.IsNew) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Inserts the entry above the first slot it beats, moving the lower entries down and
		/// dropping the last one.
		/// </summary>
		/// <returns>The 0-based rank, or -1 when the score does not make the table.</returns>
		public int SetScore(ref Entry entry)
		{
			for (int rank = 0; rank < entries.Length; rank++)
			{
				if (entry.score > entries[rank].score)
				{
					Array.Copy(entries, rank, entries, rank + 1, entries.Length - rank - 1);
					entries[rank] = entry;
					return rank;
				}
			}
			return -1;
		}

		/// <summary>
		/// Marks every entry as seen.
		/// </summary>
		public void Touch()
		{
			for (int i = 0; i < entries.Length; i++)
			{
				entries[i].IsNew = false;
			}
		}
	}
}
