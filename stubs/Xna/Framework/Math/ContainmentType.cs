// Stand-in for XNA 3.1: ContainmentType, how much one volume holds of another.
namespace Microsoft.Xna.Framework
{
    /// <summary>Result of a containment test.</summary>
    public enum ContainmentType { Disjoint, Contains, Intersects }
}
