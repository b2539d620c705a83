/*
 * Static 2D vector helpers on PointF for adding, subtracting, scaling, length, distance,
 * normalizing and dot products; each call returns a new point and leaves its inputs untouched.
 */
using System;
using System.Drawing;

namespace PinballEditor
{
	public sealed class MathUtil
	{
		public static PointF Add (PointF pt1, PointF pt2)
		{
			return new PointF (pt1.X + pt2.X, pt1.Y + pt2.Y);
		}

		public static PointF Sub (PointF pt1, PointF pt2)
		{
			return new PointF (pt1.X - pt2.X, pt1.Y - pt2.Y);
		}

		public static PointF Scale (PointF pt1, float v)
		{
			return new PointF (pt1.X * v, pt1.Y * v);
		}
		
		public static float Length (PointF pt)
		{
			return (float)Math.Sqrt (pt.X * pt.X + pt.Y * pt.Y);
		}

		public static float Dist (PointF pt1, PointF pt2)
		{
			// Takes the length of pt2 minus pt1, so the argument order does not change the result.
			return Length (Sub (pt2, pt1));
		}

		public static PointF Normalize (PointF pt)
		{
			float l = Length (pt);
			// Vectors of length 0.001 or less give PointF.Empty instead of a near-infinite scale
			// factor.
			if (l > 0.001f)
				return Scale (pt, 1.0f / l);
			else
				return PointF.Empty;
		}

		public static float Dot (PointF pt1, PointF pt2)
		{
			return pt1.X * pt2.X + pt1.Y * pt2.Y;
		}

		/// <summary>
		/// The private constructor means the class cannot be instantiated; it is used only through
		/// its static methods.
		/// </summary>
		private MathUtil ()
		{
		}
	}
}
