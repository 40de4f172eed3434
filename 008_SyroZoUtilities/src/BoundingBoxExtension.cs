using System;
using Microsoft.Xna.Framework;

namespace SyroZo.Utilities
{
	/// <summary>
	/// Helpers for axis-aligned bounding boxes.
	/// </summary>
	public static class BoundingBoxExtension
	{
		/// <summary>
		/// Widens the box just enough to take in the point; a point already inside changes
		/// nothing.
		/// </summary>
		public static void GrowToContain(ref BoundingBox box, Vector3 point)
		{
			Vector3.Min(ref box.Min, ref point, out box.Min);
			Vector3.Max(ref box.Max, ref point, out box.Max);
		}

		/// <summary>
		/// True if the box spans no length along all three axes, for example a box whose Min and Max are
		/// the same point, or an inverted one.
		/// </summary>
		public static bool IsEmpty(ref BoundingBox box)
		{
			return box.Max.X <= box.Min.X && box.Max.Y <= box.Min.Y && box.Max.Z <= box.Min.Z;
		}

		/// <summary>
		/// Returns the 12 edges of the box as a line list: 24 points, each pair one edge.
		/// </summary>
		public static Vector3[] GetEdgeLineList(this BoundingBox box)
		{
			Vector3 a = box.Min;
			Vector3 b = new Vector3(box.Max.X, box.Min.Y, box.Min.Z);
			Vector3 c = new Vector3(box.Max.X, box.Min.Y, box.Max.Z);
			Vector3 d = new Vector3(box.Min.X, box.Min.Y, box.Max.Z);
			Vector3 e = new Vector3(box.Min.X, box.Max.Y, box.Min.Z);
			Vector3 f = new Vector3(box.Max.X, box.Max.Y, box.Min.Z);
			Vector3 g = box.Max;
			Vector3 h = new Vector3(box.Min.X, box.Max.Y, box.Max.Z);
			return new Vector3[]
			{
				a, b, b, c, c, d, d, a,
				e, f, f, g, g, h, h, e,
				a, e, b, f, c, g, d, h
			};
		}

		/// <summary>
		/// Returns the smallest axis-aligned box that holds the given box after the
		/// transformation; under a rotation the result is larger than the box itself.
		/// </summary>
		public static BoundingBox Transform(this BoundingBox box, Matrix transformation)
		{
			Vector3 center = Vector3.Transform((box.Min + box.Max) * 0.5f, transformation);
			Vector3 extent = (box.Max - box.Min) * 0.5f;
			// Each new half-extent sums the old ones weighted by the absolute matrix entries of
			// that output axis (row vectors: column i of the upper 3x3).
			Vector3 newExtent = new Vector3(
				Math.Abs(transformation.M11) * extent.X + Math.Abs(transformation.M21) * extent.Y + Math.Abs(transformation.M31) * extent.Z,
				Math.Abs(transformation.M12) * extent.X + Math.Abs(transformation.M22) * extent.Y + Math.Abs(transformation.M32) * extent.Z,
				Math.Abs(transformation.M13) * extent.X + Math.Abs(transformation.M23) * extent.Y + Math.Abs(transformation.M33) * extent.Z);
			return new BoundingBox(center - newExtent, center + newExtent);
		}

		/// <summary>
		/// Returns the box moved outward by the amount on every side.
		/// </summary>
		public static BoundingBox Grow(this BoundingBox box, float amount)
		{
			Vector3 growth = new Vector3(amount);
			return new BoundingBox(box.Min - growth, box.Max + growth);
		}

		/// <summary>
		/// Returns the box scaled by the factor about its own center.
		/// </summary>
		public static BoundingBox Scale(this BoundingBox box, float factor)
		{
			Vector3 center = (box.Min + box.Max) * 0.5f;
			Vector3 extent = (box.Max - box.Min) * (0.5f * factor);
			return new BoundingBox(center - extent, center + extent);
		}
	}
}
