/*
 * Describes one particle vertex: where it starts, how it moves, a random color and a time, laid
 * out in 32 bytes for the graphics device.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio; 
#endregion // using

namespace Common
{
	internal struct ParticleVertex
	{
		public Vector3 Position;
		public Vector3 Velocity;
		/// <summary>
		/// Four packed bytes of random values, passed as the vertex color.
		/// </summary>
		public Color Random;
		public float Time;

		/// <summary>
		/// Number of bytes per vertex.
		/// </summary>
		public const int SizeInBytes = 32;


		/// <summary>
		/// Vertex format.
		/// </summary>
		public static readonly VertexElement[] VertexElements =
		{
			new VertexElement(0,  0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
			new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
			new VertexElement(0, 24, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
			new VertexElement(0, 28, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
		};
	}
}
