/*
 * Builds a linked chain of ten levels that share one difficulty and returns the first; the others
 * are reached through NextLevel. Along the chain the minimum data rate falls from 2000 to 1050 and
 * the datum total from 100 to 25. Stack sizes shrink overall, from 5×5×11 down to 3×3×8.
 */
using Common.Options;

namespace QbTron3D
{
    public static class LevelGenerator
    {
        /// <summary>
        /// Datum total for level 1; each later level subtracts from it.
        /// </summary>
        private static readonly int MaxDatums = 100;

        /// <summary>
        /// Get the first level.  Owing to the instance variables, will need a new level object for each game.
        /// </summary>
        /// <returns>The first level.</returns>
        public static Level GetLevels(BaseOptions.Difficulty difficulty)
        {
            // The arguments are id, difficulty, width, height, depth, minimum data rate and total
            // datums.
            Level first = new Level(1, difficulty, 5, 5, 11, 2000, MaxDatums);
            Level previous = first;
            Level level = new Level(2, difficulty, 5, 4, 11, 1750, MaxDatums - 10);
            previous.NextLevel = level;
            previous = level;
            level = new Level(3, difficulty, 4, 5, 11, 1500, MaxDatums - 20);
            previous.NextLevel = level;
            previous = level;
            level = new Level(4, difficulty, 4, 4, 10, 1450, MaxDatums - 30);
            previous.NextLevel = level;
            previous = level;
            level = new Level(5, difficulty, 5, 3, 10, 1350, MaxDatums - 40);
            previous.NextLevel = level;
            previous = level;
            level = new Level(6, difficulty, 3, 5, 9, 1250, MaxDatums - 50);
            previous.NextLevel = level;
            previous = level;
            level = new Level(7, difficulty, 3, 4, 9, 1200, MaxDatums - 60);
            previous.NextLevel = level;
            previous = level;
            level = new Level(8, difficulty, 4, 3, 9, 1150, MaxDatums - 65);
            previous.NextLevel = level;
            previous = level;
            level = new Level(9, difficulty, 3, 3, 9, 1100, MaxDatums - 70);
            previous.NextLevel = level;
            previous = level;
            level = new Level(10, difficulty, 3, 3, 8, 1050, MaxDatums - 75);
            // Level 10 keeps a null NextLevel, which ends the chain.
            previous.NextLevel = level;
            return first;
        }
    }
}
