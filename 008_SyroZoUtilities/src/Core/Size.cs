namespace SyroZo.Utilities.Core
{
  /// <summary>
  /// A width and a height in whole pixels.
  /// </summary>
  public struct Size
  {
    private int width;
    private int height;

    /// <summary>
    /// A size of zero width and zero height.
    /// </summary>
    public static readonly Size Empty = new Size();

    /// <summary>
    /// Creates a size of the given width and height.
    /// </summary>
    public Size(int width, int height)
    {
      this.width = width;
      this.height = height;
    }

    /// <summary>
    /// The width.
    /// </summary>
    public int Width
    {
      get { return width; }
    }

    /// <summary>
    /// The height.
    /// </summary>
    public int Height
    {
      get { return height; }
      set { height = value; }
    }

    /// <summary>
    /// Two sizes are equal when both their widths and their heights are equal.
    /// </summary>
    public static bool operator ==(Size a, Size b)
    {
      return a.width == b.width && a.height == b.height;
    }

    /// <summary>
    /// Two sizes differ when their widths or their heights differ.
    /// </summary>
    public static bool operator !=(Size a, Size b)
    {
      return !(a == b);
    }

    /// <summary>
    /// True if the object is a size with the same width and height.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is Size && (Size)obj == this;
    }

    /// <summary>
    /// A hash code made of the width and the height.
    /// </summary>
    public override int GetHashCode()
    {
      return width * 31 + height;
    }
  }
}
