// Stand-in for XNA 3.1: Viewport, the screen rectangle and depth range a scene maps to.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Screen rectangle and depth range; projects between world and screen space.</summary>
    public struct Viewport
    {
        public Viewport(int x, int y, int width, int height) : this() { X = x; Y = y; Width = width; Height = height; MaxDepth = 1f; }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        /// <summary>World point to screen: x right, y down in pixels, z the depth in MinDepth..MaxDepth.</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 v = TransformCoordinate(source, world * view * projection);
            return new Vector3((v.X + 1f) * 0.5f * Width + X, (1f - v.Y) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        /// <summary>Screen point (pixels and depth) back to world space; the inverse of Project.</summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 v = new Vector3((source.X - X) / Width * 2f - 1f, 1f - (source.Y - Y) / Height * 2f, (source.Z - MinDepth) / (MaxDepth - MinDepth));
            return TransformCoordinate(v, Matrix.Invert(world * view * projection));
        }

        /// <summary>Row vector (v, 1) times the matrix, divided by w.</summary>
        private static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return new Vector3(
                (v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41) / w,
                (v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42) / w,
                (v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43) / w);
        }
    }
}
