/*
 * Shared constants: five shape kinds numbered 0 to 4, a 4×4×8 small stack size held as enum
 * values, and the cube size.
 */
namespace QbTron3D
{
    public sealed class GameConstants
    {
        public enum Shapes
        {
            IShape = 0,
            ZShape = 1,
            TShape = 2,
            SquareShape = 3,
            LShape = 4
        }

        public enum SmallStack
        {
            Width = 4,
            Height = 4,
            Depth = 8
        }

        /// <summary>
        /// Reference screen height; MissionState scales its text by viewport height divided by
        /// this.
        /// </summary>
        public static int MaxRes = 1080;
        public static readonly int MaxShapeTypes = 5;
        public static readonly int CubeSize = 10;
    }
}
