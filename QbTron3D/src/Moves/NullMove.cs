/*
 * A move that changes nothing and reports itself complete at once.
 */
namespace QbTron3D.Moves
{
    public sealed class NullMove : IMove
    {
        #region IMove Members

        public void Apply(DatumPiece piece, Stack stack)
        { }

        public bool IsComplete
        {
            get { return true; }
        }

        #endregion
    }
}
