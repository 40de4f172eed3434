namespace SyroZo.Utilities.Core
{
  /// <summary>
  /// An axis-aligned rectangle in screen space with float coordinates; Y grows downward.
  /// </summary>
  public struct RectangleF
  {
    private float x;
    private float y;
    private float width;
    private float height;

    /// <summary>
    /// Creates a rectangle from its top-left corner and its size.
    /// </summary>
    public RectangleF(float x, float y, float width, float height)
    {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    /// <summary>
    /// The X coordinate of the left edge.
    /// </summary>
    public float X
    {
      get { return x; }
      set { x = value; }
    }

    /// <summary>
    /// The Y coordinate of the top edge.
    /// </summary>
    public float Y
    {
      get { return y; }
      set { y = value; }
    }

    /// <summary>
    /// The width.
    /// </summary>
    public float Width
    {
      get { return width; }
      set { width = value; }
    }

    /// <summary>
    /// The height.
    /// </summary>
    public float Height
    {
      get { return height; }
      set { height = value; }
    }

    /// <summary>
    /// The X coordinate of the left edge, the same as X.
    /// </summary>
    public float Left
    {
      get { return x; }
    }

    /// <summary>
    /// The Y coordinate of the top edge, the same as Y.
    /// </summary>
    public float Top
    {
      get { return y; }
    }

    /// <summary>
    /// True if the two rectangles overlap; rectangles that only touch at an edge do not.
    /// </summary>
    public bool Intersects(RectangleF other)
    {
      return other.x < x + width && x < other.x + other.width
        && other.y < y + height && y < other.y + other.height;
    }

    /// <summary>
    /// Two rectangles are equal when their positions and sizes are equal.
    /// </summary>
    public static bool operator ==(RectangleF a, RectangleF b)
    {
      return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
    }

    /// <summary>
    /// Two rectangles differ when their positions or sizes differ.
    /// </summary>
    public static bool operator !=(RectangleF a, RectangleF b)
    {
      return !(a == b);
    }

    /// <summary>
    /// True if the object is a rectangle with the same position and size.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is RectangleF && (RectangleF)obj == this;
    }

    /// <summary>
    /// A hash code made of the position and the size.
    /// </summary>
    public override int GetHashCode()
    {
      return x.GetHashCode() ^ (y.GetHashCode() * 7) ^ (width.GetHashCode() * 13) ^ (height.GetHashCode() * 31);
    }
  }
}
