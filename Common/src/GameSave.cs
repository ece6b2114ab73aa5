/*
 * Holds a saved run's score, level and difficulty for XML storage.
 */
using Common.Options;

namespace Common
{
	public sealed class GameSave
	{
		public int score;
		public int level;
		public BaseOptions.Difficulty difficulty;
	}
}
