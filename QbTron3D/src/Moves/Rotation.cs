/*
 * Animates a piece turning 90 degrees about one axis, increment degrees per Apply call. On the
 * first call it asks the stack whether the turn fits. If it does not, it tries moving the piece
 * one cube along +X, −X, +Y and −Y and keeps the first offset that fits. If no offset fits, it
 * marks itself complete without turning. When the accumulated angle reaches ±90, it calls the
 * piece's quarter-turn method for that axis and sign, then clears the display rotation.
 */
using Common;
using Microsoft.Xna.Framework;

namespace QbTron3D.Moves
{
    public sealed class Rotation : IMove
    {
        /// <summary>
        /// In degrees; IsComplete compares the accumulated angle against both +90 and −90.
        /// </summary>
        private static float MaxRotation = 90;
        /// <summary>
        /// Offsets tried in this order, one cube each, when the turn does not fit in place.
        /// </summary>
        private static Vector3[] Adjustments =
            new[]
                {
                    new Vector3(GameConstants.CubeSize, 0, 0), new Vector3(-GameConstants.CubeSize, 0, 0),
                    new Vector3(0, GameConstants.CubeSize, 0), new Vector3(0, -GameConstants.CubeSize, 0)
                };

        /// <summary>
        /// Zero before the first Apply, and this is what triggers the fit check.
        /// </summary>
        private float angle = 0;
        private readonly Axis axis;
        private readonly float increment;

        public Rotation(Axis axis, float increment)
        {
            this.axis = axis;
            this.increment = increment;
        }

        public void Apply(DatumPiece piece, Stack stack)
        {
            if (angle == 0)
            {
                if (!stack.CanRotate(piece, axis, increment))
                {
                    // Is there a legal move near?  If so update piece's position.
                    DatumPiece shifted = (DatumPiece) piece.Clone();
                    // Only the clone is moved for each test, so the real piece moves only once an
                    // offset that fits is found.
                    foreach (Vector3 adjustment in Adjustments)
                    {
                        shifted.Position = piece.Position + adjustment;
                        if (stack.CanRotate(shifted, axis, increment))
                        {
                            piece.Position += adjustment;
                            break;
                        }
                    }
                }

                // Setting angle to the limit makes IsComplete true, so the piece is left unturned.
                // Otherwise the sound confirms the turn.
                if (!stack.CanRotate(piece, axis, increment))
                    angle = MaxRotation;
                else
                    SoundProxy.PlaySound("DROP");
            }

            if (!IsComplete)
            {
                // Each case builds a vector with only the active axis set, which drops any
                // rotation on the other two axes.
                switch (axis)
                {
                    case Axis.X:
                        {
                            // 0 -> 90 deg.
                            piece.Rotation = new Vector3(piece.Rotation.X + MathHelper.ToRadians(increment), 0, 0);
                            break;
                        }
                    case Axis.Y:
                        {
                            // 0 -> 90 deg.
                            piece.Rotation = new Vector3(0, piece.Rotation.Y + MathHelper.ToRadians(increment), 0);
                            break;
                        }
                    case Axis.Z:
                        {
                            // 0 -> 90 deg.
                            piece.Rotation = new Vector3(0, 0, piece.Rotation.Z + MathHelper.ToRadians(increment));
                            break;
                        }
                }

                // With increment 10, nine calls reach 90 and finish the turn. A negative increment
                // counts down to −90 instead.
                angle += increment;

                if (IsComplete)
                {
                    // At the end of the turn recalculate position.
                    switch (axis)
                    {
                        // A positive increment calls the Right, Down or ZCCW method; a negative
                        // one calls the opposite method.
                        case Axis.X:
                            {
                                if (increment > 0)
                                    piece.RotateRight();
                                else
                                    piece.RotateLeft();
                                break;
                            }
                        case Axis.Y:
                            {
                                if (increment > 0)
                                    piece.RotateDown();
                                else
                                    piece.RotateUp();
                                break;
                            }
                        case Axis.Z:
                            {
                                if (increment > 0) piece.RotateZCCW();
                                else
                                    piece.RotateZCW();
                                break;
                            }
                    }

                    piece.Rotation = Vector3.Zero;
                }
            }
        }

        public bool IsComplete
        {
            get { return angle >= MaxRotation || angle <= -MaxRotation; }
        }
    }
}
