using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable UnusedAutoPropertyAccessor.Global	
namespace SyroZo.Utilities.Core
{
	/// <summary>
	/// The Ray is a mathematical model of a line that starts in the given point 
	/// and goes to infinity in the straight line direction.
	/// The limited ray has it's end.
	/// </summary>
	/// <remarks>
	/// This class is a modification of the MonoGame's Ray class 
	/// which is based on the XNA's Ray.
	/// This class uses it's own instance buffer. 
	/// Use ReleaseAllInstances() method to clear the buffer.
	/// Don't use the new keyword to create new instances of this class. 
	/// Use LimitedRay.GetNewInstance() instead.
	/// </remarks>
	[SuppressMessage("ReSharper", "UnusedMember.Global")]
	public class LimitedRay
	{
		#region Variables

		private Vector3 start;                          //	the ray beginning
		private Vector3 end;                            //  the ray end
		private Vector3 vector;                         //	vector parameter
		private Vector3 normal;                         //	normal parameter
		private float length;                           //	length aka magnitude of a vector
		private float lengthSquare;                     //	the square of the length is more useful in some cases			
		private Vector3 middle;                         //  the point in the middle
		private BoundingBox boundingBox;                //	BoundingBox that contains the ray (not minimal)

		#endregion

		#region Buffer (static instances)

		/// <summary>
		/// The pool is never shrunk; instances below usedInstances are handed out, and
		/// ReleaseAllInstances only resets the counter, so earlier references stay alive and get
		/// overwritten by later GetNewInstance calls.
		/// </summary>
		private static readonly List<LimitedRay> instaces = new List<LimitedRay>();
		private static int usedInstances;

		public static LimitedRay GetNewInstance(Vector3 start, Vector3 end)
		{
			var instance = GetInstanceFromBuffer();
			instance.start = start;
			instance.end = end;
			instance.UpdateInternals();
			return instance;
		}

		public static LimitedRay GetNewInstance(Ray ray, float maxDistance)
		{
			var instance = GetInstanceFromBuffer();
			instance.start = ray.Position;
			instance.end = ray.Position + ray.Direction * maxDistance;
			instance.UpdateInternals();
			return instance;
		}

		/// <summary>
		/// After this call every instance returned so far may be reused; callers must not keep
		/// references across a release.
		/// </summary>
		public static void ReleaseAllInstances()
		{
			usedInstances = 0;
		}

		/// <summary>
		/// Reuses the next pooled instance if one exists, otherwise grows the pool by one. Either
		/// way usedInstances ends one higher.
		/// </summary>
		private static LimitedRay GetInstanceFromBuffer()
		{
			LimitedRay instance = null;

			int instances = instaces.Count;

			if (instances > usedInstances)
			{
				instance = instaces[usedInstances];
				usedInstances++;
			}
			else // need new instance
			{
				instance = new LimitedRay();
				instaces.Add(instance);
				usedInstances++;
			}

			return instance;
		}

		#endregion

		#region Constructors

		private LimitedRay() { }

		/// <summary>
		/// Instances made with new are not in the pool, so ReleaseAllInstances never hands them out
		/// again.
		/// </summary>
		public LimitedRay(Vector3 start, Vector3 end)
		{
			this.start = start;
			this.end = end;
			UpdateInternals();
		}

		public LimitedRay(Ray ray, float maxDistance)
		{
			start = ray.Position;
			end = ray.Position + ray.Direction * maxDistance;
			UpdateInternals();
		}

		#endregion

		#region Properteis

		/// <summary>
		/// Gets or sets the origin of the LimitedRay.
		/// </summary>
		public Vector3 Start
		{
			get { return start; }
			// Setting Start or End calls UpdateInternals, so Vector, Normal, Length,
			// Middle and BoundingBox follow the new values.
			set { start = value; UpdateInternals(); }
		}

		/// <summary>
		/// Gets or sets the end of the LimitedRay.
		/// </summary>
		public Vector3 End
		{
			get { return end; }
			set { end = value; UpdateInternals(); }
		}

		public Vector3 Vector { get { return vector; } }

		public Vector3 Normal { get { return normal; } }

		public float Length { get { return length; } }

		public float LengthSquare { get { return lengthSquare; } }

		public Vector3 Middle { get { return middle; } }

		public BoundingBox BoundingBox { get { return boundingBox; } }

		#endregion

		#region Collision and Transformation methods

		/// <summary>
		/// Gets the closest point on the ray to the given point.
		/// If an end of the ray is closer that the closest point on the infinite ray,
		/// it is returned.
		/// </summary>
		/// <param name="point">A given point.</param>
		/// <returns>The closest point on the ray to the given point.</returns>
		public Vector3 GetClosestPoint(Vector3 point)
		{
			// Projects the point onto the direction; d is the distance along the ray from start,
			// clamped to 0..length by the two checks below.
			var p = point - start;
			float d = Vector3.Dot(normal, p);

			if (d < 0)
				return start;
			if (d > length)
				return end;
			return start + normal*d;
		}

		/// <summary>
		/// Checks if the point is inside the LimitedRay bounding box.
		/// </summary>
		/// <param name="point">The point to check.</param>
		/// <returns>True, if the point is inside.</returns>
		public bool IsInside(Vector3 point)
		{
			var p1 = point - start;
			// True only when the point is closer than the ray length to both ends, a lens-shaped
			// region rather than the axis-aligned BoundingBox.
			if (p1.LengthSquared() < lengthSquare)
			{
				var p2 = point - end;
				return (p2.LengthSquared() < lengthSquare);
			}

			return false;
		}

		/// <summary>
		/// Transforms the LimitedRay by the given matrix.
		/// </summary>
		/// <param name="transformation">The transformation to apply.</param>
		public void Transform(Matrix transformation)
		{
			start = Vector3.Transform(start, transformation);
			end = Vector3.Transform(end, transformation);
			UpdateInternals();
		}

		/// <summary>
		/// Determines whether a LimitedRay intersects a sphere.
		/// </summary>
		/// <param name="sphere">The sphere to test.</param>
		/// <returns>True, if the LimitedRay and the sphere intersect; otherwise false.</returns>
		public bool Intersects(BoundingSphere sphere)
		{
			var ld = Normal;
			var ce = sphere.Center - start;

			// Quadratic terms for a line from the ray's start along Normal; with a unit normal a2
			// is 1. The sphere center is taken relative to the start.
			var a = (ld.X * ce.X) + (ld.Y * ce.Y) + (ld.Z * ce.Z);
			var a2 = (ld.X * ld.X) + (ld.Y * ld.Y) + (ld.Z * ld.Z);
			var b = ((ce.X * ce.X) + (ce.Y * ce.Y) + (ce.Z * ce.Z)) - (sphere.Radius * sphere.Radius);

			var discriminant = (a * a) - (a2 * b);
			if (discriminant < 0)
				return false;

			var sqrtVal = (float)Math.Sqrt(discriminant);
			var t1 = (a + sqrtVal) / a2;
			var t2 = (a - sqrtVal) / a2;

			// The root interval must overlap 0..length along the ray.
			return t2 <= length && t1 >= 0;
		}

		/// <summary>
		/// Determines whether a LimitedRay intersects a sphere.
		/// </summary>
		/// <param name="sphere">The sphere to test.</param>
		/// <param name="intersectionPoint">First intersection point in ray's direction.</param>
		/// <returns>True, if the LimitedRay and the sphere intersect; otherwise false.</returns>
		public bool Intersects(BoundingSphere sphere, out Vector3? intersectionPoint)
		{
			intersectionPoint = null;

			Ray ray = new Ray(start, normal);

			var result = ray.Intersects(sphere);
			if (!result.HasValue)
				return false;
			// Ray.Intersects returns distance along the unit normal, so it compares directly with
			// length.
			if (result.Value > length)
				return false;

			intersectionPoint = start + normal * result.Value;

			return true;
		}

		public bool Intersects(BoundingBox box, out Vector3? intersectionPoint)
		{
			intersectionPoint = null;

			Ray ray = new Ray(start, normal);

			var result = ray.Intersects(box);
			if (!result.HasValue)
				return false;
			if (result.Value > length)
				return false;

			intersectionPoint = start + normal * result.Value;

			return true;
		}

		/// <summary>
		/// Gets whether or not a specified BoundingBox intersects with this LimitedRay..
		/// </summary>
		/// <param name="box">The box to test.</param>
		/// <returns>True if the LimitedRay and BoundingBox intersect; False otherweise.</returns>
		public bool Intersects(BoundingBox box)
		{
			// Slab test limited to the segment: an overlap counts only if the entry distance is
			// below length and the exit distance above zero.
			float tmin = 0;
			float tmax = length;

			// func getIntersection(bmin, bmax)
			{
				float temp1, temp2, t3, t4, t5, t6;

				// A zero component gives an infinite reciprocal, which keeps the slab bounds at
				// plus or minus infinity for that axis.
				var tmpX = 1 / normal.X;
				if (tmpX >= 0)
				{
					temp1 = (box.Min.X - start.X) * tmpX;
					temp2 = (box.Max.X - start.X) * tmpX;
				}
				else
				{
					temp1 = (box.Max.X - start.X) * tmpX;
					temp2 = (box.Min.X - start.X) * tmpX;
				}

				var tmpY = 1 / normal.Y;
				if (tmpY >= 0)
				{
					t3 = (box.Min.Y - start.Y) * tmpY;
					t4 = (box.Max.Y - start.Y) * tmpY;
				}
				else
				{
					t3 = (box.Max.Y - start.Y) * tmpY;
					t4 = (box.Min.Y - start.Y) * tmpY;
				}

				// Slab intervals on X and Y do not overlap, so the line misses the box.
				if (temp1 > t4 || t3 > temp2)
					return false;

				if (t3 > temp1) temp1 = t3;
				if (t4 < temp2) temp2 = t4;

				var tmpZ = 1 / normal.Z;
				if (tmpZ >= 0)
				{
					t5 = (box.Min.Z - start.Z) * tmpZ;
					t6 = (box.Max.Z - start.Z) * tmpZ;
				}
				else
				{
					t5 = (box.Max.Z - start.Z) * tmpZ;
					t6 = (box.Min.Z - start.Z) * tmpZ;
				}

				if (temp1 > t6 || t5 > temp2)
					return false;

				if (t5 > temp1) temp1 = t5;
				if (t6 < temp2) temp2 = t6;

				return (temp1 < tmax) && (temp2 > tmin);
			}
		}

		#endregion

		/// <summary>
		/// Must run after start or end change. Equal start and end give length 0, and normal
		/// becomes NaN from the division.
		/// </summary>
		private void UpdateInternals()
		{
			vector = end - start;
			length = vector.Length();
			lengthSquare = length * length;
			normal = vector / length;
			middle = (start + end) * .5f;

			// Min starts at float.MaxValue and Max at float.MinValue so the first Min/Max against
			// start always replaces them.
			boundingBox.Min = new Vector3(float.MaxValue);
			boundingBox.Max = new Vector3(float.MinValue);
			Vector3.Min(ref boundingBox.Min, ref start, out boundingBox.Min);
			Vector3.Max(ref boundingBox.Max, ref start, out boundingBox.Max);
			Vector3.Min(ref boundingBox.Min, ref end, out boundingBox.Min);
			Vector3.Max(ref boundingBox.Max, ref end, out boundingBox.Max);
		}
	}

}
