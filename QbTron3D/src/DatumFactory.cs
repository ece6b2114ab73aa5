/*
 * Builds falling pieces as small 3D grids of cube scene objects and keeps one piece queued ahead
 * of the one in play. CreateRandom returns the queued piece, building one first if none is queued,
 * then builds and hides a new queued piece with a random shape. Create fills grid cells for the
 * chosen shape, plus extra cells depending on the Difficulty option. A static counter shared by
 * all calls gives each loaded cube its own scene name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Common.Scene;

namespace QbTron3D
{
    public sealed class DatumFactory
    {
        /// <summary>
        /// Piece queued for the following CreateRandom call; null at start and after Reset.
        /// </summary>
        private static DatumPiece next;
        /// <summary>
        /// Appended to "cube" to form scene names; it only increments, so names stay distinct
        /// across pieces and resets.
        /// </summary>
        private static int id = 0;

        public static DatumPiece Next
        {
            get
            {
                return next;
            }

        }

 public static DatumPiece CreateRandom( IScene scene, ContentManager content)
 {
     // On the first call or after Reset nothing is queued, so this call runs Create twice: once
     // for the returned piece and once for the new queued piece.
     DatumPiece result = next;
     if (next == null)
         result = Create((GameConstants.Shapes)Common.Util.Random.Next(0, GameConstants.MaxShapeTypes), scene, content);
     next = Create((GameConstants.Shapes)Common.Util.Random.Next(0, GameConstants.MaxShapeTypes), scene, content);
     // The queued piece stays hidden until a later call returns it, which makes it visible,
     // textures it and moves it to the origin.
     next.Visible = false;
     result.Visible = true;
     result.Texture = content.Load<Texture2D>("Textures\\datum");
     result.Position = new Vector3(0, 0, 0);
     return result;
 }

 public static DatumPiece Create(GameConstants.Shapes shape, IScene scene, ContentManager content)
 {
     DatumPiece result = null;
     // Read on every Create call, so a changed option affects the next piece built.
     var difficulty = (Common.Options.BaseOptions.Difficulty)Common.Options.MainOptions.Instance["Difficulty"].Value;
  
     // Cells are addressed data[i][j][k]; every shape places its base cells in the k = 1 layer.
     switch (shape)
     {
         case GameConstants.Shapes.IShape:
             result = new DatumPiece();
             for (int i = 0; i < 3; i++)
             {
                 result.data[i][1][1] = scene.Load("cube" + id++, "cube", content);
             }
             break;

         case GameConstants.Shapes.LShape:
             result = new DatumPiece();
             for (int i = 0; i < 3; i++)
             {
                 result.data[i][1][1] = scene.Load("cube" + id++, "cube", content);
             }
             result.data[0][2][1] = scene.Load("cube" + id++, "cube", content);

             // Hard falls through to Medium, so Hard adds two cells, Medium one, and any other
             // difficulty none; LShape on Hard has 3 + 1 + 2 = 6 cubes, and id advances by 6.
             switch (difficulty)
             {
                 case Common.Options.BaseOptions.Difficulty.Hard:
                     result.data[2][0][2] = scene.Load("cube" + id++, "cube", content);
                     goto case Common.Options.BaseOptions.Difficulty.Medium;
                 case Common.Options.BaseOptions.Difficulty.Medium:
                     result.data[2][0][1] = scene.Load("cube" + id++, "cube", content);
                     break;
             }
             break;

         case GameConstants.Shapes.TShape:
             result = new DatumPiece();
             for (int i = 0; i < 3; i++)
             {
                 result.data[i][0][1] = scene.Load("cube" + id++, "cube", content);
             }
             result.data[1][1][1] = scene.Load("cube" + id++, "cube", content);
             switch (difficulty)
             {
                 case Common.Options.BaseOptions.Difficulty.Hard:
                     result.data[1][0][2] = scene.Load("cube" + id++, "cube", content);
                     goto case Common.Options.BaseOptions.Difficulty.Medium;
                 case Common.Options.BaseOptions.Difficulty.Medium:
                     result.data[1][1][0] = scene.Load("cube" + id++, "cube", content);
                     break;
             }
             break;

         case GameConstants.Shapes.SquareShape:
             result = new DatumPiece();
             for (int i = 0; i < 2; i++)
             {
                 for (int j = 0; j < 2; j++)
                 {
                     result.data[i][j][1] = scene.Load("cube" + id++, "cube", content);
                 }
             }
             switch (difficulty)
             {
                 case Common.Options.BaseOptions.Difficulty.Hard:
                     result.data[0][1][2] = scene.Load("cube" + id++, "cube", content);
                     goto case Common.Options.BaseOptions.Difficulty.Medium;
                 case Common.Options.BaseOptions.Difficulty.Medium:
                     result.data[1][0][0] = scene.Load("cube" + id++, "cube", content);
                     break;
             }
             break;

         case GameConstants.Shapes.ZShape:
             result = new DatumPiece();
             for (int i = 0; i < 2; i++)
             {
                 for (int j = 0; j < 2; j++)
                 {
                     // Adding i to j shifts the second row one step: cells (0,0), (0,1), (1,1),
                     // (1,2).
                     result.data[i][j + i][1] = scene.Load("cube" + id++, "cube", content);
                 }
             }
             switch (difficulty)
             {
                 case Common.Options.BaseOptions.Difficulty.Hard:
                     result.data[1][2][2] = scene.Load("cube" + id++, "cube", content);
                     goto case Common.Options.BaseOptions.Difficulty.Medium;
                 case Common.Options.BaseOptions.Difficulty.Medium:
                     result.data[0][0][0] = scene.Load("cube" + id++, "cube", content);
                     break;
             }
             break;

         default:
             // Any shape value without a case throws here, so result is never null below.
             throw new InvalidOperationException(string.Format("Shape {0} is not supported", shape));

     }

     result.Axis = new Vector3(15, 15, 15);
     result.InitXYZ();
     return result;
 }

 public static void Reset()
 {
     // The next CreateRandom then builds a new piece to return as well as a new queued one.
     next = null;
 }

 }
}
