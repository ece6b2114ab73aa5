/*
 * Defines the three axes and the contract for a move applied to a piece and stack that reports
 * completion.
 */
using Common;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace QbTron3D.Moves
{
    public enum Axis { X, Y, Z }

    public interface IMove
    {
        void Apply(DatumPiece piece, QbTron3D.Stack stack);
        bool IsComplete { get; }
    }

}
