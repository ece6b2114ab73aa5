using Common;
using Common.Options;
using Common.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace QbTron3D
{
    /// <summary>
    /// A game level containing defined dimensions of data stack and data rate.
    /// </summary>
    public sealed class Level
    {
        private readonly int id;
        private readonly int stackHeight;
        private readonly int stackWidth;
        private readonly int stackDepth;
        private readonly int minRate;
        private readonly int totalDatums;
        private int datumCount;
        private readonly BaseOptions.Difficulty difficulty;
        private DatumPiece current;

        #region Properties

        /// <summary>
        /// The current datum to place.
        /// </summary>
        public DatumPiece CurrentDatum
        {
            get { return current; }
        }

        /// <summary>
        /// The next datum which will be placed.
        /// </summary>
        public DatumPiece NextDatum
        {
            get { return DatumFactory.Next; }
        }

        /// <summary>
        /// The next level.
        /// </summary>
        public Level NextLevel { get; set; }

        /// <summary>
        /// Is the level completed?
        /// </summary>
        public bool IsComplete
        {
            // True only when the count equals the total exactly; Advance does not stop at the
            // total.
            get { return datumCount == totalDatums; }
        }

        /// <summary>
        /// Identify which level this is.
        /// </summary>
        public int ID
        {
            get { return id; }
        }

        /// <summary>
        /// The stack width.
        /// </summary>
        public int StackWidth
        {
            get { return stackWidth; }
        }

        /// <summary>
        /// The stack height.
        /// </summary>
        public int StackHeight
        {
            get { return stackHeight; }
        }

        /// <summary>
        /// The stack depth (number of datums to fill).
        /// </summary>
        public int StackDepth
        {
            get { return stackDepth; }
        }

        /// <summary>
        /// How much of the level is complete.
        /// </summary>
        public float Progress
        {
            // The share of datums handed out, from 0 to 1, shown on the left panel's dial.
            get { return (float) datumCount/totalDatums; }
        }

        /// <summary>
        /// How long to wait.
        /// </summary>
        public int Wait
        {
            get
            {
                int rate = minRate;
                float halfDatumCount = totalDatums/2.0f;

                // The wait stays at minRate for the first half, then drops as the count grows.
                // With 2000 and 100 datums, count 100 gives 2000 - 800 × (50 / 50) = 1200.
                if (datumCount > halfDatumCount)
                {
                    // Make things hard toward the end by decreasing rate to 60%.
                    var dec = minRate/2.5f*((datumCount/2.0f)/halfDatumCount);
                    rate = (int) (minRate - dec);
                }

                return rate;
            }
        }

        #endregion

        public Level(int id, BaseOptions.Difficulty difficulty, int stackWidth, int stackHeight, int stackDepth,
                     int minDataRate, int totalDatums)
        {
            this.id = id;
            this.difficulty = difficulty;
            this.stackWidth = stackWidth;
            this.stackHeight = stackHeight;
            this.stackDepth = stackDepth;
            this.minRate = minDataRate;
            this.totalDatums = totalDatums;
        }

        /// <summary>
        /// Move to the next datum.
        /// </summary>
        public void Advance(IScene scene, ContentManager content)
        {
            current = DatumFactory.CreateRandom(scene, content);

            var pos = Vector3.Zero;
            // With odd dimensions the piece is moved half a cube so that it lines up with the
            // grid.
            if (stackWidth%2 != 0)
                pos.X = GameConstants.CubeSize/2;
            if (stackHeight%2 != 0)
                pos.Y = GameConstants.CubeSize/2;
            // The piece starts two slices short of the stack depth along Z.
            pos.Z += (StackDepth - 2)*GameConstants.CubeSize;
            // Narrow stacks of 3 or less get an extra cube of offset.
            pos.X = stackWidth > 3 ? pos.X - GameConstants.CubeSize : pos.X - 2 * GameConstants.CubeSize;
            pos.Y = stackHeight > 3 ? pos.Y - GameConstants.CubeSize : pos.Y - 2 * GameConstants.CubeSize;
            current.Position = pos;

            datumCount++;
        }
    }
}
