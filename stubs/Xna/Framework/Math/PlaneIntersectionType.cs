// Stand-in for XNA 3.1: PlaneIntersectionType, the side of a plane a volume lies on.
namespace Microsoft.Xna.Framework
{
    /// <summary>Front: all on the normal's side; Back: all behind; Intersecting: both.</summary>
    public enum PlaneIntersectionType { Front, Back, Intersecting }
}
