// Stand-in for XNA 3.1: Plane, the points p with Dot(Normal, p) + D = 0.
namespace Microsoft.Xna.Framework
{
    /// <summary>A plane: Dot(Normal, p) + D is positive in front (the side the normal points to).</summary>
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }

        /// <summary>Through three points; the normal is Normalize(Cross(point2 - point1, point3 - point1)).</summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.Normalize(Vector3.Cross(point2 - point1, point3 - point1));
            D = -Vector3.Dot(Normal, point1);
        }

        public PlaneIntersectionType Intersects(BoundingBox box)
        {
            // The corners farthest along and against the normal decide the side.
            Vector3 far = new Vector3(Normal.X >= 0 ? box.Max.X : box.Min.X, Normal.Y >= 0 ? box.Max.Y : box.Min.Y, Normal.Z >= 0 ? box.Max.Z : box.Min.Z);
            Vector3 near = new Vector3(Normal.X >= 0 ? box.Min.X : box.Max.X, Normal.Y >= 0 ? box.Min.Y : box.Max.Y, Normal.Z >= 0 ? box.Min.Z : box.Max.Z);
            if (Vector3.Dot(Normal, near) + D > 0)
                return PlaneIntersectionType.Front;
            if (Vector3.Dot(Normal, far) + D < 0)
                return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }

        public PlaneIntersectionType Intersects(BoundingSphere sphere)
        {
            float distance = Vector3.Dot(Normal, sphere.Center) + D;
            if (distance > sphere.Radius)
                return PlaneIntersectionType.Front;
            if (distance < -sphere.Radius)
                return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }
    }
}
