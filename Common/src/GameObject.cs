/*
 * Base for scene objects whose public position, orientation, rotation, pivoted rotation and scale
 * fields are combined into a world matrix. Transform caches that matrix and rebuilds it only when
 * one of those five fields differs from the copy saved at the last rebuild, so it can be read
 * every frame. RotationEx pairs a pivot point with angles and compares by value, which the change
 * check depends on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Common
{
	public abstract class GameObject
	{
		[XmlIgnore]
		internal Model model;

		[XmlIgnore]
		public Texture2D texture;
		public bool transparent;

		[XmlIgnore]
		public bool visible = true;

		public Vector3 position = Vector3.Zero;
		public Vector3 orientation = Vector3.Zero;
		public Vector3 rotation = Vector3.Zero;
		public RotationEx rotationEx = RotationEx.Zero;

		public float scale = 1.0f;
		public Color color = Color.Gray;
		
		
		/// <summary>
		/// Snapshots start at -1 so the first Transform read rebuilds, unless every watched field
		/// happens to equal these values.
		/// </summary>
		private Vector3 previousPosition = new Vector3(-1, -1, -1);
		private Vector3 previousOrientation = new Vector3(-1, -1, -1);
		private Vector3 previousRotation = new Vector3(-1, -1, -1);
		private RotationEx previousRotationEx = new RotationEx(new Vector3(-1, -1, -1), new Vector3(-1, -1, -1));
		private float previousScale = -1;
		private Matrix transform = Matrix.Identity;

		public bool live = true;
		
		public GameObject(Model model)
			: base()
		{
			this.model = model;
		}

		public abstract void Update(GameTime time);


		public virtual Matrix Transform
		{
			get
			{
				// The matrix is rebuilt when any of these five fields has changed.
				if (!previousPosition.Equals(position) || 
					!previousOrientation.Equals(orientation) ||
					!previousRotation.Equals(rotation) ||
					!previousRotationEx.Equals(rotationEx) ||
					previousScale != scale)
				{
					// Translating by fin, rotating, then translating back rotates about origin
					// minus position; with position and origin both (10,0,0), fin is zero and the
					// spin is about the model's own origin.
					Vector3 fin = position - rotationEx.origin;

					transform = Matrix.CreateTranslation(fin);
					transform *= Matrix.CreateFromYawPitchRoll(rotationEx.angle.X,
						rotationEx.angle.Y, rotationEx.angle.Z);
					transform *= Matrix.CreateTranslation(-fin);

					// Orientation takes Y as yaw and X as pitch, unlike rotationEx.angle, which
					// takes X as yaw.
					transform *= Matrix.CreateFromYawPitchRoll(orientation.Y,
						orientation.X, orientation.Z) *
						Matrix.CreateScale(scale) *
						Matrix.CreateTranslation(position);
					// Applied after the translation, so this rotation turns the object about the
					// world origin: an object at (10,0,0) given a yaw swings around the Y axis at
					// radius 10.
					transform *= Matrix.CreateFromYawPitchRoll(rotation.Y,
						rotation.X, rotation.Z);
					
					previousPosition = position;
					previousOrientation = orientation;
					previousRotation = rotation;
					previousRotationEx = rotationEx;
					previousScale = scale;
				}
				
				return transform;
			}
		}

		public struct RotationEx
		{
			public RotationEx(Vector3 origin, Vector3 angle)
			{
				this.origin = origin;
				this.angle = angle;
			}

            public static RotationEx Zero =
                new RotationEx(
                    Vector3.Zero,
                    Vector3.Zero);


			public Vector3 origin;
			public Vector3 angle;

			public override bool Equals(Object obj)
			{
				bool equals = false;
				if (obj is GameObject.RotationEx)
				{
					equals = (this == (RotationEx)obj);
				}
				return equals;
			}
			
			public override string ToString()
			{
				return String.Format("Rotation:[Origin:{0} Angle:{1}]", origin, angle);
			}

			public override int GetHashCode()
			{
				return origin.GetHashCode() + angle.GetHashCode();
			}

			public static bool operator ==(RotationEx a, RotationEx b)
			{
				return a.origin == b.origin && a.angle == b.angle;
			}

			public static bool operator !=(RotationEx a, RotationEx b)
			{
				return a.origin != b.origin || a.angle != b.angle;
			}
		}
	}
}
