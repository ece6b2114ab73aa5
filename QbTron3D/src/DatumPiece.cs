using System;
using System.Collections.Generic;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QbTron3D
{
    /// <summary>
    /// The falling piece: a 3x3x3 block of cells, data[x][y][z], some of which hold a cube. The cube
    /// at index (a, b, c) sits at Position + (10a + 5, 10b + 5, 10c + 5), and the piece turns about
    /// Position + Axis.
    /// </summary>
    public sealed class DatumPiece : ICloneable
    {
        private static readonly int Size = 3;

        public readonly GameObject[][][] data;
        private Vector3 position;
        private Vector3 rotation;

        public DatumPiece()
        {
            data = new GameObject[Size][][];
            for (int a = 0; a < Size; a++)
            {
                data[a] = new GameObject[Size][];
                for (int b = 0; b < Size; b++)
                {
                    data[a][b] = new GameObject[Size];
                }
            }
        }

        /// <summary>
        /// The pivot of the turns, relative to Position.
        /// </summary>
        public Vector3 Axis { get; set; }

        /// <summary>
        /// Moving the piece moves its cubes.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                InitXYZ();
            }
        }

        public bool Visible
        {
            set
            {
                foreach (GameObject cube in GameObjects)
                {
                    cube.visible = value;
                }
            }
        }

        public Texture2D Texture
        {
            set
            {
                foreach (GameObject cube in GameObjects)
                {
                    cube.texture = value;
                }
            }
        }

        /// <summary>
        /// The cubes of the piece.
        /// </summary>
        public List<GameObject> GameObjects
        {
            get
            {
                var cubes = new List<GameObject>();
                foreach (GameObject[][] plane in data)
                {
                    foreach (GameObject[] row in plane)
                    {
                        foreach (GameObject cube in row)
                        {
                            if (cube != null)
                            {
                                cubes.Add(cube);
                            }
                        }
                    }
                }
                return cubes;
            }
        }

        /// <summary>
        /// The visual turn during a Rotation move, in radians about X, Y and Z. Each cube shows it
        /// through its rotationEx about Position + Axis; the cells do not change until a Rotate call.
        /// </summary>
        public Vector3 Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                // GameObject.Transform reads rotationEx.angle as (yaw, pitch, roll), so X and Y swap
                // places to turn about the X and Y axes.
                var turn = new GameObject.RotationEx(position + Axis, new Vector3(value.Y, value.X, value.Z));
                foreach (GameObject cube in GameObjects)
                {
                    cube.rotationEx = turn;
                }
            }
        }

        /// <summary>
        /// Places every cube at its cell.
        /// </summary>
        public void InitXYZ()
        {
            for (int a = 0; a < Size; a++)
            {
                for (int b = 0; b < Size; b++)
                {
                    for (int c = 0; c < Size; c++)
                    {
                        if (data[a][b][c] != null)
                        {
                            data[a][b][c].position = position + CellCentre(a, b, c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Where the cube at index (a, b, c) sits, relative to Position.
        /// </summary>
        private static Vector3 CellCentre(int a, int b, int c)
        {
            return new Vector3(a, b, c) * GameConstants.CubeSize + new Vector3(GameConstants.CubeSize / 2f);
        }

        public void RotateRight()
        {
            Turn(new Vector3(MathHelper.PiOver2, 0, 0));
        }

        public void RotateLeft()
        {
            Turn(new Vector3(-MathHelper.PiOver2, 0, 0));
        }

        public void RotateDown()
        {
            Turn(new Vector3(0, MathHelper.PiOver2, 0));
        }

        public void RotateUp()
        {
            Turn(new Vector3(0, -MathHelper.PiOver2, 0));
        }

        public void RotateZCCW()
        {
            Turn(new Vector3(0, 0, MathHelper.PiOver2));
        }

        public void RotateZCW()
        {
            Turn(new Vector3(0, 0, -MathHelper.PiOver2));
        }

        /// <summary>
        /// Moves each cube to the cell where the visual turn by the same angle ends.
        /// </summary>
        private void Turn(Vector3 angle)
        {
            Matrix turn = Matrix.CreateFromYawPitchRoll(angle.Y, angle.X, angle.Z);
            var cubes = new List<GameObject>();
            var cells = new List<Vector3>();
            for (int a = 0; a < Size; a++)
            {
                for (int b = 0; b < Size; b++)
                {
                    for (int c = 0; c < Size; c++)
                    {
                        if (data[a][b][c] != null)
                        {
                            Vector3 turned = Vector3.Transform(CellCentre(a, b, c) - Axis, turn) + Axis;
                            cells.Add((turned - CellCentre(0, 0, 0)) / GameConstants.CubeSize);
                            cubes.Add(data[a][b][c]);
                            data[a][b][c] = null;
                        }
                    }
                }
            }
            for (int i = 0; i < cubes.Count; i++)
            {
                data[(int)Math.Round(cells[i].X)][(int)Math.Round(cells[i].Y)][(int)Math.Round(cells[i].Z)] = cubes[i];
            }
            InitXYZ();
        }

        /// <summary>
        /// A copy with stand-in cubes at the same cells, for testing a move without touching the
        /// scene.
        /// </summary>
        public object Clone()
        {
            var copy = new DatumPiece { Axis = Axis };
            for (int a = 0; a < Size; a++)
            {
                for (int b = 0; b < Size; b++)
                {
                    for (int c = 0; c < Size; c++)
                    {
                        if (data[a][b][c] != null)
                        {
                            copy.data[a][b][c] = new DefaultGameObject();
                        }
                    }
                }
            }
            copy.Position = position;
            return copy;
        }
    }
}
