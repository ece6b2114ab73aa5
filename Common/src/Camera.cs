using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Design;

namespace Common
{
	/// <summary>
	/// Represents a camera that can move about in the 3D space.
	/// </summary>
	public sealed class Camera
	{
		private readonly string name;
		public string Name {
			get { return name; }
		}

		/// <summary>
		/// Elevation is clamped to these limits, so one call can tilt at most a full turn either
		/// way.
		/// </summary>
		public static readonly float MaxCameraXAngle = 360f;			// Max Camera X angle
		public static readonly float MinCameraXAngle = -360f;			// Min Camera X angle
		private static readonly float DefaultAngle = 45f;				// Default camera Y angle
		private static readonly float DefaultDistance = 120f;			// Default distance of camera from render point

		/// <summary>
		/// Camera world-space position.
		/// </summary>
		private Vector3 cameraPosition = new Vector3(0f, 
			0.0f, DefaultDistance);

		/// <summary>
		/// Camera world-space lookat position.
		/// </summary>
		private Vector3 cameraLookAt = new Vector3(0f, 0f, 0f);

		private Matrix cameraViewMatrix = Matrix.Identity;

		private Matrix cameraProjectionMatrix = Matrix.Identity;

		/// <summary>
		/// Distance betwen the camera position and the lookat point
		/// </summary>
		private float cameraDistance = -DefaultDistance;

		/// <summary>
		/// Camera Y angle around the Y axis.
		/// </summary>
		private float cameraYAngle = 180f;

		/// <summary>
		/// Camera X angle around the X axis.
		/// </summary>
		private float cameraXAngle = 10f;

		/// <summary>
		/// Viewing angle of the camera in degrees.
		/// </summary>
		private float viewAngle = DefaultAngle;

		/// <summary>
		/// Up vector
		/// </summary>
		private Vector3 orientation = Vector3.Up;

		/// <summary>
		/// Creates a new camera.
		/// </summary>
		/// <param name="distance">Distance from the lookat point</param>
		public Camera(GraphicsDeviceManager graphics, string name, float distance)
		{
			// Set before Reset, because Reset places the camera at this distance on the Z axis.
			cameraDistance = distance;
			// Reset also keeps the device manager, which Project and Unproject need later.
			Reset(graphics);
			this.name = name;
		}

		/// <summary>
		/// The default distance is negated, so the camera starts 120 units down negative Z before
		/// the Y angle turns it.
		/// </summary>
		public Camera(GraphicsDeviceManager graphics) :
			this(graphics, "DefaultCamera", -DefaultDistance)
		{
		}

		/// <summary>
		/// Recalculates the Camera Position 
		/// and view matrix.
		/// </summary>
		private void RecalculateCameraPosition()
		{
			// The position is always rebuilt from distance and angles, so any earlier position
			// value is discarded.
			cameraPosition = GetCameraPosition(cameraDistance,
				cameraYAngle, cameraXAngle);

			cameraViewMatrix = Matrix.CreateLookAt(cameraPosition, cameraLookAt, orientation);
		}

		public Vector3 GetCameraPosition(float distance, float angleY, float angleX)
		{
			// XNA multiplies row vectors, so (0,0,distance) is tilted about X first, then turned
			// about Y, then moved to LookAt. With distance -120 and both angles 0, the camera sits
			// at LookAt + (0,0,-120).
			return Vector3.Transform(new Vector3(0f, 0.0f, distance),
				Matrix.CreateRotationX(MathHelper.ToRadians(angleX)) *
				Matrix.CreateRotationY(MathHelper.ToRadians(angleY)) *
				Matrix.CreateTranslation(LookAt));
		}

		/// <summary>
		/// Normalize the Y angle of the camera.
		/// </summary>
		private void NormalizeCameraAngle()
		{
			// Only one turn is added to negative angles: -90 becomes 270, but -400 becomes -40.
			// Values of 360 or more are kept as they are.
			if (cameraYAngle < 0f)
			{
				cameraYAngle = 360f + cameraYAngle;
			}
		}

		/// <summary>
		/// Angle of the camera around the Y axis.
		/// </summary>
		public float Angle
		{
			get { return cameraYAngle; }
			set
			{
				cameraYAngle = value;
				NormalizeCameraAngle();
				RecalculateCameraPosition();
			}
		}

		public float ViewAngle
		{
			get { return viewAngle; }
			// The projection is built only in Reset, so a new view angle takes effect after the
			// next Reset.
			set { viewAngle = value; }
		}

		/// <summary>
		/// Angle of the camera around the X axis.
		/// </summary>
		public float Elevation
		{
			get { return cameraXAngle; }
			set
			{
				cameraXAngle = value;

				if (cameraXAngle > MaxCameraXAngle)
				{
					cameraXAngle = MaxCameraXAngle;
				}
				if (cameraXAngle < MinCameraXAngle)
				{
					cameraXAngle = MinCameraXAngle;
				}

			
				RecalculateCameraPosition();
			}
		}

		/// <summary>
		/// Camera View Location
		/// </summary>
		public CameraLocation Location
		{
			get
			{
				CameraLocation location = CameraLocation.Front;
				// Boundaries 225 and 315 count as Right, and 45 and 135 count as Left. An angle
				// outside 0 to 360 matches no range and keeps the Front default.
				if (cameraYAngle >= 225 && cameraYAngle <= 315)
				{
					location = CameraLocation.Right;
				}
				else if ((cameraYAngle >= 0 && cameraYAngle < 45) || 
					(cameraYAngle > 315 && cameraYAngle < 360))
				{
					location = CameraLocation.Back;
				}
				else if (cameraYAngle > 135 && cameraYAngle < 225)
				{
					location = CameraLocation.Front;
				
				}
				else if (cameraYAngle >= 45 && cameraYAngle <= 135)
				{
					location = CameraLocation.Left;
				}
				return location;
			}
		}

		public Matrix ViewMatrix
		{
			get { return cameraViewMatrix; }
		}

		public Matrix ProjectionMatrix
		{
			get { return cameraProjectionMatrix; }
		}

		/// <summary>
		/// Gets or sets the focal point for the camera.
		/// </summary>
		public Vector3 LookAt
		{
			get { return cameraLookAt; }
			set
			{
				Vector3 offset = cameraLookAt - value;
				cameraLookAt = value;
				cameraPosition += offset; 
				// The position is rebuilt around the new focal point, so the orbit angles and
				// distance are kept.
				RecalculateCameraPosition();
			}
		}

		public Vector3 Orientation
		{
			set
			{
				orientation = value;
				RecalculateCameraPosition();
			}
		}

		public float Distance
		{
			get { return cameraDistance; }
			set
			{
				cameraDistance = value;
				RecalculateCameraPosition();
			}
		}

		public Vector2 Project(Vector3 point)
		{
			Vector3 v = graphics.GraphicsDevice.Viewport.Project(point,
				cameraProjectionMatrix, cameraViewMatrix, Matrix.Identity);

			return new Vector2(v.X, v.Y);
		}

		

		private GraphicsDeviceManager graphics;
		public void Reset(GraphicsDeviceManager graphics)
		{
			this.graphics = graphics;
			cameraPosition = new Vector3(0f, 0.0f, cameraDistance);
			cameraLookAt = new Vector3(0f, 0f, 0f);
			cameraViewMatrix = Matrix.Identity;
			// This is written to the field directly, not through Angle, so it stays -180 until
			// Angle is set.
			cameraYAngle = -180f;
			cameraXAngle = 0f;

			// The near plane is 1 and the far plane is 10000, in world units.
			cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(viewAngle),
				graphics.GraphicsDevice.Viewport.AspectRatio, 1,
				10000.0f);

			RecalculateCameraPosition();
		}

		/// <summary>
		/// Projects a width by height rectangle lying at the world origin, and returns its
		/// on-screen size in pixels. The values are made absolute because screen Y grows downward.
		/// </summary>
		public Vector2 Measure(float width, float height)
		{
			Vector2 size = new Vector2();
			Vector3 v = new Vector3(width, height, 0.0f);
			Vector2 v2 = Project(v);
			
			v = new Vector3(0.0f, 0.0f, 0.0f);
			size = v2 - Project(v);
			size.X = Math.Abs(size.X);
			size.Y = Math.Abs(size.Y);
			return size;
		}

		public Vector3 Unproject(Vector2 point)
		{
			Viewport v = graphics.GraphicsDevice.Viewport;
			Vector3 target = v.Unproject(new Vector3(point, 0.0f),
				cameraProjectionMatrix, cameraViewMatrix, Matrix.Identity);

			// Only X and Y are scaled by the negated distance. With the default of -120, they are
			// multiplied by 120.
			target.X = target.X * -cameraDistance;
			target.Y = target.Y * -cameraDistance;
			return target;
		}

		public enum CameraLocation
		{
			Front,
			Back,
			Left,
			Right
		};
	}
}
