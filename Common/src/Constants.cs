using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Common
{
	/// <summary>
	/// Shared puzzle layout and tuning values; several are derived from others, so change the base
	/// ones.
	/// </summary>
	public sealed class Constants
	{
		#region TimeStamp
		/// <summary>
		/// Three million TimeStamp units between repeats.
		/// </summary>
		public static readonly Int64 RepeatRate = (long)(1e6 * 3); // in TimeStamp Unit.
		#endregion // TimeStamp

        /// <summary>
        /// Array reprensentation of the colors.
        /// </summary>
        public static readonly Color[] Colors = 
        {
            Color.DarkRed,
            Color.SkyBlue,
            Color.Orange,
            Color.DarkGreen,
            Color.Purple,
            Color.DarkBlue
        };

        /// <summary>
        /// Description of Colors
        /// </summary>
        public static readonly string[] Descriptions = 
        {
            "DarkRed",
            "SkyBlue",
            "Orange",
            "DarkGreen",
            "Purple",
            "DarkBlue"
        };

        /// <summary>
        /// Maximum number of colors.
        /// </summary>
        public static readonly Int32 MaxColors = Colors.Length;

        /// <summary>
        /// Maximum number of plates. This value also includes the hole,
        /// which is always in the last position.
        /// </summary>
        public static readonly Int32 MaxPlates = MaxColors + 1;

        /// <summary>
        /// Vertical distance between each plate.
        /// </summary>
        public static readonly Single VerticalStep = 10;

        /// <summary>
        /// Minimum Y coordinate of the pointer.
        /// </summary>
        public static readonly Single MinPointerPos = 0;

        /// <summary>
        /// Maximum Y coordinate of the pointer.
        /// </summary>
        public static readonly Single MaxPointerPos = VerticalStep * (MaxPlates - 1);

        /// <summary>
        /// Radius of the circle plate.
        /// </summary>
        public static readonly Single Radius = 20;

        /// <summary>
        /// Camera's minimum zoom.
        /// </summary>
        public static readonly Single CameraMinZoom = -400;

        /// <summary>
        /// Camera's maximum zoom.
        /// </summary>
        public static readonly Single CameraMaxZoom = -200;

        /// <summary>
        /// Correction value to ease up the visual collision between the 
        /// switch ball and the plates/hole.
        /// </summary>
        public static readonly Single Tolerance = 0.50f;

        /// <summary>
        /// Default spin step per update.
        /// </summary>
        public static readonly Single RotationSpeedNormal = 0.05f;

        /// <summary>
        /// One tenth of a plate gap per step: 10 / 10 = 1 unit, so a slide takes ten steps.
        /// </summary>
        public static readonly Single SlideSpeedNormal = Constants.VerticalStep / 10;
    }
}
