// Stand-in for XNA 3.1: Point, an integer 2D position.
namespace Microsoft.Xna.Framework
{
    /// <summary>An integer x/y pair.</summary>
    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y) { X = x; Y = y; }
    }
}
