using System;
using System.Linq;
using Common;
using Common.Scene;
using Cube = Common.DefaultGameObject;
using Microsoft.Xna.Framework;
using QbTron3D.Moves;
using Xunit;

namespace QbTron3D.Tests
{
    public class PieceTests
    {
        /// <summary>
        /// A piece built by the game's factory (Easy shapes), placed at this position.
        /// </summary>
        private static DatumPiece Piece(GameHarness harness, GameConstants.Shapes shape, Vector3 position)
        {
            if (harness.Game.GraphicsDevice == null) harness.Game.RunOneFrame();
            var scene = new DefaultScene(GameHarness.Get<GraphicsDeviceManager>(harness.Game, "graphics"));
            DatumPiece piece = DatumFactory.Create(shape, scene, harness.Game.Content);
            piece.Position = position;
            return piece;
        }

        /// <summary>
        /// Runs the move to its end and returns how far the piece went.
        /// </summary>
        private static Vector3 Run(IMove move, DatumPiece piece, Stack stack)
        {
            Vector3 start = piece.Position;
            do move.Apply(piece, stack); while (!move.IsComplete);
            return piece.Position - start;
        }

        /// <summary>
        /// Where the cube is drawn: its transform applied to the model's centre.
        /// </summary>
        private static Vector3 Centre(GameObject cube) { return Vector3.Transform(Vector3.Zero, cube.Transform); }

        private static Vector3 X(float x) { return new Vector3(x, 0, 0); }

        [Fact]
        public void PieceSlidesOneCubeButNotThroughWallsOrSettledCubes()
        {
            using (var harness = new GameHarness())
            {
                var stack = new Stack(5, 5, 3);
                // An I piece along X: columns 1..3, row 0, layer 2.
                DatumPiece piece = Piece(harness, GameConstants.Shapes.IShape, new Vector3(-15, -35, 10));
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.Y, -1), piece, stack));
                Assert.Equal(X(10), Run(new Slide(Axis.X, 1), piece, stack));
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.X, 1), piece, stack));
                Assert.Equal(20, piece.data[2][1][1].position.X);
                Assert.Equal(-X(10), Run(new Slide(Axis.X, -1), piece, stack));
                stack.slices[2].slots[0][0] = new Cube();
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.X, -1), piece, stack));
                stack.slices[2].slots[0][0] = null;
                Assert.Equal(-X(10), Run(new Slide(Axis.X, -1), piece, stack));
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.X, -1), piece, stack));

                // Rows: up from 0 to 1, then blocked by a settled cube at row 2; the top wall above row 4.
                Assert.Equal(new Vector3(0, 10, 0), Run(new Slide(Axis.Y, 1), piece, stack));
                stack.slices[2].slots[2][2] = new Cube();
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.Y, 1), piece, stack));
                stack.slices[2].slots[2][2] = null;
                piece.Position += new Vector3(0, 30, 0);
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.Y, 1), piece, stack));

                // The drop: one layer, then held above a settled cube, then down to the floor.
                var drop = new Vector3(0, 0, -10);
                Assert.Equal(drop, Run(new Slide(Axis.Z, -2), piece, stack));
                stack.slices[0].slots[2][4] = new Cube();
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.Z, -2), piece, stack));
                stack.slices[0].slots[2][4] = null;
                Assert.Equal(drop, Run(new Slide(Axis.Z, -2), piece, stack));
                Assert.Equal(Vector3.Zero, Run(new Slide(Axis.Z, -2), piece, stack));
            }
        }

        [Fact]
        public void RotationCommitsTheCubesWhereTheVisualTurnEnds()
        {
            using (var harness = new GameHarness())
            {
                var stack = new Stack(5, 5, 11);
                // An L piece in the middle of the pit: columns 1..3, rows 2..3, layer 4.
                DatumPiece piece = Piece(harness, GameConstants.Shapes.LShape, new Vector3(-15, -15, 30));
                foreach (Axis axis in new[] { Axis.X, Axis.Y, Axis.Z })
                {
                    var turn = new Rotation(axis, 5);
                    for (int step = 0; step < 17; step++) turn.Apply(piece, stack);
                    var cubes = piece.GameObjects;
                    var before = cubes.Select(c => c.position).ToList();
                    // Where each cube is drawn at 85 degrees, one step before the turn ends.
                    var shown = cubes.Select(Centre).ToList();
                    Assert.Equal(Vector3.Zero, Run(turn, piece, stack));
                    for (int i = 0; i < cubes.Count; i++)
                    {
                        Assert.True((shown[i] - cubes[i].position).Length() < 1.5f, axis + ": cube " + i + " not where it was turning to");
                        Assert.True((Centre(cubes[i]) - cubes[i].position).Length() < 0.01f, axis + ": turn shown twice");
                    }
                    Assert.NotEqual(before, cubes.Select(c => c.position).ToList());
                }
            }
        }

        [Fact]
        public void RotationOutOfThePitIsKickedInwardOrDropped()
        {
            using (var harness = new GameHarness())
            {
                var stack = new Stack(5, 5, 11);
                // An I piece along X in the top row: turned about Z it would reach row 5.
                DatumPiece piece = Piece(harness, GameConstants.Shapes.IShape, new Vector3(-15, 5, 0));
                Assert.Equal(new Vector3(0, -10, 0), Run(new Rotation(Axis.Z, 5), piece, stack));
                Assert.Equal(new[] { 0f, 10f, 20f }, piece.GameObjects.Select(c => c.position.Y).OrderBy(y => y));
                Assert.All(piece.GameObjects, c => Assert.Equal(0, c.position.X));

                // With every other column of its layer taken, no kick helps: nothing happens.
                for (int x = 0; x < 5; x++)
                    for (int y = 0; y < 5; y++)
                        if (x != 2) stack.slices[1].slots[x][y] = new Cube();
                var cells = piece.GameObjects.Select(c => c.position).ToList();
                var turn = new Rotation(Axis.Z, 5);
                turn.Apply(piece, stack);
                Assert.True(turn.IsComplete);
                Assert.Equal(cells, piece.GameObjects.Select(c => c.position));
                Assert.Equal(Vector3.Zero, piece.Rotation);
            }
        }

        [Fact]
        public void StuckPieceIsStoredInItsLayerAndColouredByIt()
        {
            using (var harness = new GameHarness())
            {
                var stack = new Stack(5, 5, 3);
                // I pieces at columns 1..3, row 2: one on the floor, one above it, one in the air.
                DatumPiece floor = Piece(harness, GameConstants.Shapes.IShape, new Vector3(-15, -15, -10));
                DatumPiece above = Piece(harness, GameConstants.Shapes.IShape, new Vector3(-15, -15, 0));
                DatumPiece free = Piece(harness, GameConstants.Shapes.IShape, new Vector3(-25, -5, 10));
                Assert.True(stack.HasStuck(floor));
                Assert.True(stack.HasStuck(above));
                Assert.False(stack.HasStuck(free));
                for (int x = 1; x <= 3; x++)
                {
                    Assert.Same(floor.data[x - 1][1][1], stack.slices[0].slots[x][2]);
                    Assert.Same(above.data[x - 1][1][1], stack.slices[1].slots[x][2]);
                }
                Assert.All(floor.GameObjects, c => Assert.Equal(Stack.Colors[0], c.color));
                Assert.All(above.GameObjects, c => Assert.Equal(Stack.Colors[1], c.color));
                Assert.True(stack.slices[2].IsEmpty);
                Assert.Equal(2, stack.FirstEmptySlice);
            }
        }
    }
}
