/*
 * Keeps the playfield as a stack of depth layers, each a width × height grid of cube slots, and
 * answers movement and landing questions for a piece moving toward layer 0. World positions map to
 * slot indices through CoordsToIndex, which every check uses, so it must agree with LoadTiles,
 * where columns and rows are centred on the origin and layer d is centred at d * CubeSize +
 * CubeSize / 2 along Z. CanMove and CanRotate only test; HasStuck stores a landed piece's cubes in
 * the layers, and Compress closes empty layers by moving later ones down one index and recolouring
 * them by layer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QbTron3D.Moves;
using Common;
using Common.Scene;

namespace QbTron3D
{
    public sealed class Stack
    {
        public bool IsFull { get; set; }
        internal readonly int width;
        internal readonly int height;
        internal readonly int depth;
        /// <summary>
        /// Indexed by layer, 0 being the back layer a piece lands against; each slot holds the cube
        /// GameObject occupying it or null.
        /// </summary>
        internal readonly Slice[] slices;
        Texture2D plainTile;
        Texture2D highlightTile;

        /// <summary>
        /// Allocates depth empty slices; tiles are created later by LoadTiles.
        /// </summary>
        public Stack(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            slices = new Slice[depth];
            for (int i = 0; i < slices.Length; i++)
            {
                slices[i] = new Slice(width, height);
            }
        }

        /// <summary>
        /// Clears the tiles list, then loads one floor tile per cell and, for every layer, wall
        /// tiles along the top and bottom edges (a quarter turn about X) and along the left and
        /// right edges (about Y). bleft and bbottom are the centres of the first column and row;
        /// with width 4 and CubeSize 10, bleft is -20 + 5 = -15 and columns sit at -15, -5, 5 and
        /// 15.
        /// </summary>
        internal void LoadTiles(IScene scene, ContentManager content)
        {
            tiles.Clear();

            var bleft = -(width * GameConstants.CubeSize / 2) + GameConstants.CubeSize / 2;
            var bbottom = -(height * GameConstants.CubeSize / 2) + GameConstants.CubeSize / 2;
            plainTile = content.Load<Texture2D>("Textures\\tile");
            highlightTile = content.Load<Texture2D>("Textures\\datum");

            int h, w;
            GameObject go;

            for (h = 0; h < height; h++)
            {
                for (w = 0; w < width; w++)
                {
                    go = scene.Load("btile" + (width * h + w), "tile", content);
                    go.position.X = w * GameConstants.CubeSize + bleft;
                    go.position.Y = h * GameConstants.CubeSize + bbottom;
                    go.texture = plainTile;
                    go.transparent = true;
                    tiles.Add(go);
                }
            }

            // back wall

            var halfCube = GameConstants.CubeSize / 2;
            // From here bbottom is the lower edge of the grid rather than the centre of the bottom
            // row, so the bottom wall sits at bbottom, the top wall at -bbottom, and side-wall
            // rows add half a cube back.
            bbottom -= GameConstants.CubeSize / 2;
            // idx increments for every top/bottom pair and every side pair across all layers, and
            // is combined with width * d into the names passed to scene.Load.
            var idx = 0;

            for (var d = 0; d < depth; d++)
            {
                for (w = 0; w < width; w++)
                {
                    idx++;
                    go = scene.Load("w1tile" + (width * d + idx), "tile", content);
                    go.position.X = w * GameConstants.CubeSize + bleft;
                    go.position.Z = d * GameConstants.CubeSize + halfCube;
                    go.position.Y = -bbottom;

                    go.texture = plainTile;
                    go.orientation.X = MathHelper.PiOver2;
                    go.transparent = true;

                    tiles.Add(go);

                    go = scene.Load("w2tile" + (width * d + idx), "tile", content);
                    go.position.X = w * GameConstants.CubeSize + bleft;
                    go.position.Z = d * GameConstants.CubeSize + halfCube;
                    go.position.Y = bbottom;
                    go.texture = plainTile;
                    go.orientation.X = -MathHelper.PiOver2;
                    go.transparent = true;
                    tiles.Add(go);
                }

                for (h = 0; h < height; h++)
                {
                    idx++;
                    go = scene.Load("w3tile" + (width * d + idx), "tile", content);
                    // Side walls stand half a cube outside the outer column centres, at the grid's
                    // left and right edges: -20 and 20 in the width 4, CubeSize 10 example.
                    go.position.X = bleft - GameConstants.CubeSize / 2;
                    go.position.Z = d * GameConstants.CubeSize + halfCube;
                    go.position.Y = h * GameConstants.CubeSize + bbottom + GameConstants.CubeSize / 2;
                    go.texture = plainTile;
                    go.orientation.Y = MathHelper.PiOver2;

                    go.transparent = true;
                    tiles.Add(go);

                    go = scene.Load("w4tile" + (width * d + idx), "tile", content);
                    go.position.X = -bleft + GameConstants.CubeSize / 2;
                    go.position.Z = d * GameConstants.CubeSize + halfCube;
                    go.position.Y = h * GameConstants.CubeSize + bbottom + GameConstants.CubeSize / 2;
                    go.texture = plainTile;
                    go.orientation.Y = -MathHelper.PiOver2;

                    go.transparent = true;
                    tiles.Add(go);
                }
            }
        }

        /// <summary>
        /// Inverse of the tile layout: X and Y subtract half a cube, divide by CubeSize, add half
        /// the grid size and round up; Z is ceil(z / CubeSize) - 1. With width 4 and CubeSize 10, x
        /// = -15 gives -2 + 2 = 0 and x = 15 gives 3; z = 5, the centre of layer 0, gives 0 and z =
        /// 15 gives 1. Results can fall outside the grid, so HasStuck and CanRotate range-check
        /// them before indexing.
        /// </summary>
        private Vector3 CoordsToIndex(Vector3 pos)
        {
            var halfCubeSize = GameConstants.CubeSize / 2;

            //indexes
            //ceiling is good  
            var index = new Vector3(
               (float)System.Math.Ceiling((pos.X - halfCubeSize) / GameConstants.CubeSize + width / 2f),
               (float)System.Math.Ceiling((pos.Y - halfCubeSize) / GameConstants.CubeSize + height / 2f),
               (float)System.Math.Ceiling(pos.Z / GameConstants.CubeSize) - 1f);

            return index;
        }

        /// <summary>
        /// Colour per layer index, used by HasStuck and Compress; those lookups need depth to be at
        /// most its 11 entries.
        /// </summary>
        internal static readonly Color[] Colors = new[]
                                                      {
                                                                        Color.DarkRed,
                                                                        Color.Red,
                                                                        Color.DarkOrange,
                                                                        Color.Orange,
                                                                        Color.Yellow,
                                                                        Color.Green,
                                                                        Color.DarkGreen,
                                                                        Color.Blue,
                                                                        Color.DarkBlue,
                                                                        Color.Indigo,
                                                                        Color.DarkViolet,
                                                                    };

        /// <summary>
        /// Every floor and wall tile from LoadTiles; HightlightTiles scans this list.
        /// </summary>
        public List<GameObject> tiles = new List<GameObject>();
        //
        // For the tile highlighting there seems to be a assumption here that the
        // pos of all gameObjects of the datum is equal to the tile coords. 
        //
        public void HightlightTiles(DatumPiece datum)
        {
            var hhalf = 0f;
            var vhalf = 0f;
            if (width % 2 != 0)
                hhalf = GameConstants.CubeSize / 2;
            if (height % 2 != 0)
                vhalf = GameConstants.CubeSize / 2;
            var xpos = (int)(((width / 2) * GameConstants.CubeSize) + hhalf);
            var x2pos = -xpos;
            var ypos = (int)(((height / 2) * GameConstants.CubeSize) + vhalf);
            var y2pos = -ypos;

            foreach (var go in tiles)
            {
                go.texture = plainTile;
                var data = datum.data;

                for (var y = 0; y < data.Length; y++)
                {
                    for (var x = 0; x < data.Length; x++)
                    {
                        for (var z = 0; z < data.Length; z++)
                        {
                            var o = data[y][x][z];
                            if (o != null && o.position.Z == go.position.Z)
                            {
                                if (go.position.X == x2pos || go.position.X == xpos)
                                {
                                    if (go.position.Y == o.position.Y)
                                        go.texture = highlightTile;
                                }
                                if (go.position.Y == y2pos || go.position.Y == ypos)
                                {
                                    if (go.position.X == o.position.X)
                                        go.texture = highlightTile;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A piece sticks when any cube is in layer 0 or the layer one index lower than a cube's
        /// own already holds a cube. Then every in-range cube is written into slices at its own
        /// layer, made opaque and coloured by that layer, and the KLICK sound plays; cubes outside
        /// the grid are not stored. Otherwise only the wall highlights are refreshed. Returns
        /// whether the piece stuck.
        /// </summary>
        public bool HasStuck(DatumPiece datum)
        {
            var iscolliding = false;

            var gameObjects = datum.GameObjects;

            foreach (var go in gameObjects)
            {
                var index = CoordsToIndex(go.position);
                if (index.Z == 0)
                {
                    iscolliding = true;
                    break;
                }
                // A Z index of 0 breaks out above and negatives fail this test, so inside it
                // index.Z - 1 is a valid layer.
                if (index.Z >= 0 && index.Z < depth && index.X >= 0 && index.X < width && index.Y >= 0 && index.Y < height)
                {
                    var slice = slices[(int)index.Z - 1];
                    if (slice.slots[(int)index.X][(int)index.Y] != null)
                    {
                        iscolliding = true;
                        break;
                    }
                }
            }

            if (iscolliding)
            {
                foreach (var go in gameObjects)
                {
                    var index = CoordsToIndex(go.position);
                    if (index.Z >= 0 && index.Z < depth && index.X >= 0 && index.X < width && index.Y >= 0 && index.Y < height)
                    {
                        var slice = slices[(int)index.Z];
                        slice.slots[(int)index.X][(int)index.Y] = go;
                        go.texture = null;
                        go.transparent = false;
                        go.color = Colors[(int)index.Z];
                    }
                }
                SoundProxy.PlaySound("KLICK");
            }
            else
                HightlightTiles(datum);

            return iscolliding;
        }

        /// <summary>
        /// Counts filled layers from 0 and stops at the first empty one, so layers [filled, filled,
        /// empty, filled] give 2; when no layer is empty the result is depth.
        /// </summary>
        public int FirstEmptySlice
        {
            get
            {
                var cnt = 0;
                foreach (var sl in slices)
                {
                    if (sl.IsEmpty)
                        break;
                    cnt++;
                }
                return cnt;
            }
        }

        /// <summary>
        /// Applies the rotation to the object returned by datum.Clone() and tests that: a positive
        /// inc picks RotateRight, RotateDown or RotateZCCW for X, Y or Z, any other inc the
        /// opposite turn, and an unlisted axis tests the unrotated clone. Returns false as soon as
        /// a turned cube is outside the grid or on an occupied slot.
        /// </summary>
        public bool CanRotate(DatumPiece datum, Axis axis, float inc)
        {
            var result = true;
            var turned = (DatumPiece)datum.Clone();
            switch (axis)
            {
                case Axis.X:
                    if (inc > 0)
                        turned.RotateRight();
                    else
                        turned.RotateLeft();
                    break;

                case Axis.Y:
                    if (inc > 0)
                        turned.RotateDown();
                    else
                        turned.RotateUp();
                    break;

                case Axis.Z:
                    if (inc > 0)
                        turned.RotateZCCW();
                    else
                        turned.RotateZCW();
                    break;

                default:
                    break;
            }
            var gameObjects = turned.GameObjects;
            foreach (var go in gameObjects)
            {
                var index = CoordsToIndex(go.position);
                if (index.Z < depth && index.Z >= 0 && index.X < width && index.X >= 0 && index.Y < height && index.Y >= 0)
                {
                    var slice = slices[(int)index.Z];
                    result = slice.slots[(int)index.X][(int)index.Y] == null;
                }
                else
                    result = false;

                if (!result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Cubes at or beyond depth are not checked. Right tests column X + 1 and Left tests column
        /// X − 1. Forth tests the layer toward 0.
        /// </summary>
        public bool CanMove(DatumPiece datum, Common.Direction dir)
        {
            // result starts true and only the listed directions change it, so any other Direction
            // allows the move.
            var result = true;

            var gameObjects = datum.GameObjects;

            foreach (var go in gameObjects)
            {
                var index = CoordsToIndex(go.position);
                if (index.Z < depth)
                {
                    var slice = slices[(int)index.Z];

                    switch (dir)
                    {
                        case Common.Direction.Right:
                            result = index.X + 1 < width &&
                                     slice.slots[(int)index.X + 1][(int)index.Y] == null;
                            break;

                        case Common.Direction.Left:
                            result = index.X - 1 >= 0 &&
                                     slice.slots[(int)index.X - 1][(int)index.Y] == null;
                            break;

                        case Common.Direction.Up:
                            result = index.Y + 1 < height &&
                                     slice.slots[(int)index.X][(int)index.Y + 1] == null;
                            break;

                        case Common.Direction.Down:
                            result = index.Y - 1 >= 0 &&
                                     slice.slots[(int)index.X][(int)index.Y - 1] == null;
                            break;

                        case Common.Direction.Forth:
                            result = index.Z - 1 >= 0 &&
                                      slices[(int)index.Z - 1].slots[(int)index.X][(int)index.Y] == null;
                            break;
                    }
                }

                if (!result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// For each empty layer with a non-empty layer after it, shifts every later layer down one
        /// index until the empty position is filled: Copy moves the cubes and pulls their Z back by
        /// CubeSize, and Clear(false) empties the source while leaving its cubes live. [A, empty,
        /// B, empty] becomes [A, B, empty, empty] after one shift. The HasNonEmptySliceAfter check
        /// is what lets the while loop end.
        /// </summary>
        internal void Compress()
        {
            int i, j;
            for (i = 0; i < depth; i++)
            {
                if (slices[i].IsEmpty && HasNonEmptySliceAfter(i))
                {
                    while (slices[i].IsEmpty)
                    {
                        for (j = i; j < depth - 1; j++)
                        {
                            slices[j].Copy(slices[j + 1]);
                            slices[j + 1].Clear(false);
                        }
                    }
                }
            }

            // Every occupied slot is recoloured by its new layer, because Copy moves cubes without
            // changing their colour.
            var ci = 0;
            foreach (var sli in slices)
            {
                for (i = 0; i < sli.slots.Length; i++)
                {
                    for (j = 0; j < sli.slots[i].Length; j++)
                    {
                        if (!sli.IsFree(i, j))
                        {
                            sli.slots[i][j].color = Colors[ci];
                        }
                    }
                }
                ci++;
            }
        }

        /// <summary>
        /// Starts at index itself, not index + 1; Compress only calls it for an empty layer, so
        /// there the result depends on later layers alone.
        /// </summary>
        private bool HasNonEmptySliceAfter(int index)
        {
            var result = false;
            for (var i = index; i < depth; i++)
            {
                result = !slices[i].IsEmpty;
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Empties every occupied layer with delete true, which sets each removed cube's live flag
        /// to false.
        /// </summary>
        public void Clear()
        {
            foreach (var sli in slices)
            {
                if (!sli.IsEmpty)
                    sli.Clear(true);
            }
        }

        /// <summary>
        /// One layer of the stack, addressed slots[x][y] with x below width and y below height.
        /// </summary>
        public sealed class Slice
        {
            internal readonly GameObject[][] slots;

            public Slice(int width, int height)
            {
                slots = new GameObject[width][];
                for (var i = 0; i < width; i++)
                {
                    slots[i] = new GameObject[height];
                }
            }

            public bool IsFree(int x, int y)
            {
                return slots[x][y] == null;
            }

            /// <summary>
            /// True only when every slot is null; a zero-width slice counts as both empty and full.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    var result = true;
                    for (var i = 0; i < slots.Length; i++)
                    {
                        for (var j = 0; j < slots[i].Length; j++)
                        {
                            result = slots[i][j] == null;
                            if (!result)
                                break;
                        }
                        if (!result)
                            break;
                    }
                    return result;
                }
            }

            /// <summary>
            /// True only when every slot holds a cube; stops at the first null.
            /// </summary>
            public bool IsFull
            {
                get
                {
                    var result = true;
                    for (var i = 0; i < slots.Length; i++)
                    {
                        for (var j = 0; j < slots[i].Length; j++)
                        {
                            result = slots[i][j] != null;
                            if (!result)
                                break;
                        }
                        if (!result)
                            break;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Takes over other's non-null cubes and moves each back one CubeSize in Z to match its
            /// new layer; slots free in other keep whatever this slice already held, so Compress
            /// relies on the target layer already being empty. other still references the cubes
            /// until its Clear runs.
            /// </summary>
            internal void Copy(Slice other)
            {
                for (var i = 0; i < slots.Length; i++)
                {
                    for (var j = 0; j < slots[i].Length; j++)
                    {
                        if (!other.IsFree(i, j))
                        {
                            slots[i][j] = other.slots[i][j];
                            var p = slots[i][j].position;
                            p.Z -= GameConstants.CubeSize;
                            slots[i][j].position = p;
                        }
                    }
                }
            }

            /// <summary>
            /// delete true marks each removed cube not live; delete false keeps it live because
            /// Compress has already moved it into another slice.
            /// </summary>
            internal void Clear(bool delete)
            {
                for (var i = 0; i < slots.Length; i++)
                {
                    for (var j = 0; j < slots[i].Length; j++)
                    {
                        if (!IsFree(i, j))
                        {
                            slots[i][j].live = !delete;
                            slots[i][j] = null;
                        }
                    }
                }
            }
        }
    }
}
