using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Reflection;

namespace SyroZo.Utilities
{
	public static class Misc
	{
		/// <summary>
		/// Returns the assembly title.
		/// </summary>
		/// <returns></returns>
		public static string GetAssemblyTitle(Assembly assembly)
		{
			// Get all Title attributes on this assembly
			object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
			// If there is at least one Title attribute
			if (attributes != null && attributes.Length > 0)
			{
				// Select the first one
				AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
				return titleAttribute.Title;
			}
			
			return null;			
		}
		
		/// <summary>
		/// Uses the entry assembly, meaning the program, not this library.
		/// </summary>
		public static string GetEntryAssemblyTitle ()
		{
		 Assembly entryAssembly = Assembly.GetEntryAssembly();
		 return GetAssemblyTitle(entryAssembly);
		}
		
		public static System.Version GetEntryAssemblyVersion()
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			var assemName = entryAssembly.GetName();
			return assemName.Version;
		}
				
		/// <summary>
		/// Builds a XNA.Plane from a point and a normal.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="normal"></param>
		/// <returns>A <see cref="Plane"/> object.</returns>
		public static Plane PlaneFromPointNormal(Vector3 point, Vector3 normal)
		{
			// Plane stores D such that Dot(normal, p) + D is 0 on the plane, hence the negated dot
			// product.
			float d = -normal.X * point.X - normal.Y * point.Y - normal.Z * point.Z;
			return new Plane(normal, d);
		}
		
		/// <summary>
		/// Returns the dot product of a specified Plane and Vector4 objects.
		/// </summary>
		public static float PlaneDotCoord(ref Plane plane, ref Vector3 position)
		{
			return Vector3.Dot(plane.Normal, position) + plane.D;
		}
		
		/// <summary>
		/// Returns the dot product of the specified Plane and Vector4 objects.
		/// The value of the W component of value is ignored, and a value of 0 is used instead.
		/// </summary>
		public static float PlaneDotNormal(ref Plane plane, ref Vector3 vector)
		{
			return Vector3.Dot(plane.Normal, vector);
		}
		
		
		/// <summary>
		/// Determines whether a specified <see cref="Plane"/> is intersected by a specified <see cref="Ray"/>.
		/// </summary>
		/// <param name="plane">The plane to test.</param>
		/// <param name="ray">The ray to test.</param>
		/// <param name="distance"></param>
		/// <returns>
		/// true if <c>ray</c> intersects <c>plane</c>; otherwise, false.
		/// </returns>
		public static bool PlaneIntersectRay(ref Plane plane, ref Ray ray, out float distance)
		{
			distance = 0f;
			float dot = Vector3.Dot(plane.Normal, ray.Direction);
			// Exact comparison: nearly parallel rays still return a very large distance. The
			// distance may be negative when the plane is behind the ray.
			if (dot == 0f)
			{
				//the ray is parallel to the plane
				return false;
			}
			float dot2 = Vector3.Dot(plane.Normal, ray.Position);
			distance = -((dot2 + plane.D) / dot);
			return true;
		}
		
		public static float? Intersects(Ray ray, Plane plane)
		{
			float d = Vector3.Dot(plane.Normal, ray.Direction);
			if (Math.Abs(d) < float.Epsilon)
			{
				return null;
			}
			float num = Vector3.Dot(plane.Normal, ray.Position) + plane.D;
			float t = -(num / d);
			// Unlike PlaneIntersectRay, only hits at or in front of the ray origin are returned.
			if (t >= 0.0f)
			{
				return new float?(t);
			}
			return null;
		}

		/// <summary>
		/// Determines the closest point on a specified <see cref="Plane"/> to a specified point.
		/// </summary>
		/// <param name="plane">The plane to test.</param>
		/// <param name="point">The point to sample plane.</param>
		/// <returns>The closest point on <c>plane</c> to <c>point</c>.</returns>
		public static Vector3 ClosestPointOnPlane(ref Plane plane, ref Vector3 point)
		{
            // Adds D, matching the Dot + D convention of PlaneFromPointNormal and PlaneDotCoord.
            var dot = Vector3.Dot(Vector3.Normalize(plane.Normal), point) + plane.D;

			return point - plane.Normal * dot;
		}
		
		/// <summary>
		/// Returns the signed distance between a specified <see cref="Plane"/> and a specified point.
		/// </summary>
		/// <param name="plane">The plane to test.</param>
		/// <param name="point">The point to sample plane.</param>
		/// <returns>
		/// A positive number if <c>point</c> is on the positive side of <c>plane</c>;
		/// a negative number if <c>point</c> is on the negative side of <c>plane</c>.
		/// </returns>
		public static float PlanePointDistance(ref Plane plane, ref Vector3 point)
		{
			return Vector3.Dot(Vector3.Normalize(plane.Normal), point) + plane.D;
		}
		
		/// <summary>
		/// Wraps the angle in radian.
		/// </summary>
		public static float WrapAngle(float radians)
		{
			// Loops, so any finite input reaches the range -Pi..Pi; very large values take many
			// iterations.
			while (radians < -MathHelper.Pi)
			{
				radians += MathHelper.TwoPi;
			}
			while (radians > MathHelper.Pi)
			{
				radians -= MathHelper.TwoPi;
			}
			return radians;
		}
		
		/// <summary>
		/// Converts the angle in degree into radians.
		/// </summary>
		public static float DegreeToRadian(float angleInDegree) 
		{
			return angleInDegree / 180f * MathHelper.Pi;
		}
		
		/// <summary>
		/// Converts angle in radian into degree.
		/// </summary>
		public static float RadianToDegree(float angleInRadian)
		{
			return angleInRadian / MathHelper.Pi * 180f;
		}
		
		/// <summary>
		/// Returns the linear interpolation between given points.
		/// </summary>
		public static double Lerp(double lower, double higher, double factor)
		{
			// The parameter name passed to the exception is "value", not "factor".
			if (0 > factor || factor > 1)
				throw new ArgumentException("The factor value is not between 0 and 1.", "value");

			return lower + (higher - lower) * factor;
		}

		public static byte Lerp(byte lower, byte higher, double factor)
		{
			if (0 > factor || factor > 1)
				throw new ArgumentException("The factor value is not between 0 and 1.", "value");
			
			// The difference is computed as int and may be negative; the sum stays between lower
			// and higher, so 200 to 100 at 0.5 gives 150.
			return (byte)(lower + (higher - lower) * factor);
		}
		
		/// <summary>
		/// Returns the cosine interpolation between given points.
		/// </summary>
		public static double CosineInterpolate(double lower, double higher, double factor)
		{
			if (0 > factor || factor > 1)
				throw new ArgumentException("The factor value is not between 0 and 1.", "value");
			
			double ft = factor * Math.PI;
			// Maps factor 0..1 to an S-curve 0..1, e.g. factor 0.5 gives 0.5 and 0.25 gives about
			// 0.146.
			double f = (1 - Math.Cos(ft)) * .5;
			return Lerp(lower, higher, f);
		}
		
		/// <summary>
		/// Takes the linear interpolation between a lower and a higher Vector3 on a specific factor value,
		/// and returns a new Vector3, containing the interpolated result. The factor value must be
		/// between zero and one.
		/// </summary>
        public static Vector3 Lerp(Vector3 lower, Vector3 higher, double factor)
		{
            if (0 > factor || factor > 1)
                throw new ArgumentException("The factor value is not between 0 and 1.", "value");

            return lower + (higher - lower) * (float)factor;
		}

		public static Color Lerp(Color color1, Color color2, double blendFactor)
		{
			var alpha	= Lerp(color1.A, color2.A, blendFactor);
			var red		= Lerp(color1.R, color2.R, blendFactor);
			var green	= Lerp(color1.G, color2.G, blendFactor);
			var blue	= Lerp(color1.B, color2.B, blendFactor);

			return new Color(red, green, blue, alpha);
		}
		
		/// <summary>
		/// Transforms the bounding sphere by the given transformation matrix.
		/// </summary>
		/// <param name="sphere"><see cref="BoundingSphere"/> instance.</param>
		/// <param name="transformation">The transformation matrix.</param>
		/// <returns>The transformed <see cref="BoundingSphere"/>.</returns>
        /// <exception cref="ArgumentException">If the matrix transformation is not uniform (non-proportional).</exception>
        public static BoundingSphere TransformBoundingSphere(BoundingSphere sphere, Matrix transformation)
        {
            // The diagonal is compared for unrotated matrices; the radius is scaled by the
            // largest axis length.
            bool axisAligned = transformation.M12 == 0 && transformation.M13 == 0 && transformation.M21 == 0
                && transformation.M23 == 0 && transformation.M31 == 0 && transformation.M32 == 0;
            if (axisAligned && (transformation.M11 != transformation.M22 || transformation.M11 != transformation.M33))
                throw new ArgumentException("The transformation scaling is not proportional.");

            var scale = Math.Max(new Vector3(transformation.M11, transformation.M12, transformation.M13).Length(),
                Math.Max(new Vector3(transformation.M21, transformation.M22, transformation.M23).Length(),
                    new Vector3(transformation.M31, transformation.M32, transformation.M33).Length()));
            var center = Vector3.Transform(sphere.Center, transformation);
            var radius = sphere.Radius * scale;
            return new BoundingSphere(center, radius);
        }

		/// <summary>
		/// Calculates the transformation to rotate object's profile along the given direction.
		/// </summary>
		/// <param name="direction">Direction to rotate the object's profile to.</param>
		/// <param name="vectorAroundZ">Vector that lies around Z axis.</param>
		/// <returns>Rotational transformation.</returns>
		/// <remarks>
		/// Even though the name is intricate, this method would still be most straightforward 
		/// to use if you want to orient the 3D profile to a certain 3D direction. For example, if you 
		/// have a car model on the terrain, and you want its profile to follow the 
		/// normal of the given point, just get the normal and call this method.
		/// </remarks>
        public static Vector3 RotateToDirection(Vector3 direction, Vector3 vectorAroundZ)
        {
            // Make a vector perpendicular to both vectors.
            Vector3 axis = Vector3.Cross( new Vector3(0, 0, 1), Vector3.Normalize(direction));
            if (axis != Vector3.Zero)
                axis.Normalize();

            // Find the angle.
            var angle = (float)Math.Acos(Vector3.Normalize(direction).Z);

            // Copy the normal vector before we rotate it.
            Vector3 turnedVector = Vector3.TransformNormal(vectorAroundZ, Matrix.CreateFromAxisAngle(axis, angle));
			
			// * direction length basically to scale the turned vector
			return turnedVector * direction.Length();
        }

		/// <summary>
		/// Gives the rotation angle to turn an object to face another point.
		/// </summary>
		/// <param name="position">Position of the rotating object.</param>
		/// <param name="faceThis">Point to look at.</param>
		/// <param name="currentAngle">Current object's yaw angle in radians.</param>
		/// <param name="turnSpeed">Turning clamp factor. Helps to prevent huge angle leaps</param>
		public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
		{
			// Consider the 'x' and 'y' coordinates of 'position', and 'faceThis'
			// as if they were on a 2D graph. Using this, we can see that the
			// look vector is:
			float x = faceThis.X - position.X;
			float y = faceThis.Y - position.Y;
			
			// Use the ArcTangent function to calculate what angle we need to be
			var desiredAngle = (float)Math.Atan2(y, x);
			
			// Calculate the shortest angle between the current angle and desired angle
			float difference = WrapAngle(desiredAngle - currentAngle);
			
			// Clamp the maximum rotation value (to avoid difference like > 180 angles)
			difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);
			
			return WrapAngle(currentAngle + difference);
		}
	}
}
