// Stand-in for XNA 3.1: BoundingFrustum, the view volume of a view * projection matrix.
namespace Microsoft.Xna.Framework
{
    /// <summary>The six planes of a view * projection matrix, recomputed whenever Matrix is set.</summary>
    public class BoundingFrustum
    {
        private Matrix matrix;
        // Inward-facing: Dot(Normal, p) + D >= 0 inside.
        private readonly Plane[] planes = new Plane[6];

        public BoundingFrustum(Matrix value) { Matrix = value; }

        public Matrix Matrix
        {
            get { return matrix; }
            set
            {
                matrix = value;
                // Clip space of v * M: -w <= x <= w, -w <= y <= w, 0 <= z <= w.
                Vector4 x = new Vector4(value.M11, value.M21, value.M31, value.M41);
                Vector4 y = new Vector4(value.M12, value.M22, value.M32, value.M42);
                Vector4 z = new Vector4(value.M13, value.M23, value.M33, value.M43);
                Vector4 w = new Vector4(value.M14, value.M24, value.M34, value.M44);
                planes[0] = Make(z.X, z.Y, z.Z, z.W);
                planes[1] = Make(w.X - z.X, w.Y - z.Y, w.Z - z.Z, w.W - z.W);
                planes[2] = Make(w.X + x.X, w.Y + x.Y, w.Z + x.Z, w.W + x.W);
                planes[3] = Make(w.X - x.X, w.Y - x.Y, w.Z - x.Z, w.W - x.W);
                planes[4] = Make(w.X + y.X, w.Y + y.Y, w.Z + y.Z, w.W + y.W);
                planes[5] = Make(w.X - y.X, w.Y - y.Y, w.Z - y.Z, w.W - y.W);
            }
        }

        private static Plane Make(float a, float b, float c, float d)
        {
            float length = new Vector3(a, b, c).Length();
            return new Plane(new Vector3(a, b, c) / length, d / length);
        }

        public ContainmentType Contains(Vector3 point)
        {
            foreach (Plane plane in planes)
                if (Vector3.Dot(plane.Normal, point) + plane.D < 0)
                    return ContainmentType.Disjoint;
            return ContainmentType.Contains;
        }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            return Contains(plane => plane.Intersects(sphere));
        }

        public ContainmentType Contains(BoundingBox box)
        {
            return Contains(plane => plane.Intersects(box));
        }

        // Outside one plane is outside the frustum; crossing any plane is a partial overlap.
        private ContainmentType Contains(System.Func<Plane, PlaneIntersectionType> sideOf)
        {
            ContainmentType result = ContainmentType.Contains;
            foreach (Plane plane in planes)
            {
                PlaneIntersectionType side = sideOf(plane);
                if (side == PlaneIntersectionType.Back)
                    return ContainmentType.Disjoint;
                if (side == PlaneIntersectionType.Intersecting)
                    result = ContainmentType.Intersects;
            }
            return result;
        }
    }
}
