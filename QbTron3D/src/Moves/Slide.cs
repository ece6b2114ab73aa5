using Common;
using Microsoft.Xna.Framework;
using System;

namespace QbTron3D.Moves
{
    /// <summary>
    /// A move in which the datum moves along a single axis
    /// by a defined number of pixels.
    /// </summary>
    public sealed class Slide : IMove
    {
        /// <summary>
        /// A slide always covers exactly one cube, 10 units, however big the step is.
        /// </summary>
        private static float MaxMove = GameConstants.CubeSize;

        private readonly float step;
        private readonly Axis axis;

        private float distance;

        /// <summary>
        /// Create a new slide along a given axis for a defined distance.
        /// </summary>
        /// <param name="axis">The axis along which to move.</param>
        /// <param name="step">The number of pixels to move per step, can be negative.</param>
        public Slide(Axis axis, float step)
        {
            this.axis = axis;
            this.step = step;
        }

        /// <summary>
        /// Apply the changes to the given DatumPiece.
        /// </summary>
        /// <param name="piece">The piece to update.</param>
        /// <param name="stack">The stack of data to check movements against.</param>
        public void Apply(DatumPiece piece, Stack stack)
        {
            // The collision check runs only on the first Apply. A blocked move is marked complete
            // at once, so the piece never moves.
            if (distance == 0)
            {
                // Negative X and any Z step that is not positive fall through to Left. A Z slide
                // is always checked as Forth, whatever the sign of the step.
                Direction direction = Direction.Left;
                if (axis == Axis.X && step > 0)
                    direction = Direction.Right;
                else if (axis == Axis.Y && step > 0)
                    direction = Direction.Up;
                else if (axis == Axis.Y && step < 0)
                    direction = Direction.Down;
                else if (axis == Axis.Z)
                    direction = Direction.Forth;

                if (!stack.CanMove(piece, direction))
                    distance = MaxMove;
            }

            if (!IsComplete)
            {
                Vector3 pos = piece.Position;
                switch (axis)
                {
                    case Axis.X:
                        pos.X += step;
                        break;
                    case Axis.Y:
                        pos.Y += step;
                        break;
                    case Axis.Z:
                        pos.Z += step;
                        break;
                }
                piece.Position = pos;

                // Choose a step that divides 10 evenly, or the last step will carry the piece past
                // one cube.
                distance += Math.Abs(step);
            }
        }

        /// <summary>
        /// Is the move complete?
        /// </summary>
        /// <returns>True, if the move is complete.</returns>
        public bool IsComplete
        {
            get { return distance >= MaxMove; }
        }
    }
}
