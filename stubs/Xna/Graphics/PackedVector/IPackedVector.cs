// Stand-in for XNA 3.1: IPackedVector, placeholder of the Graphics.PackedVector namespace (only imported by the code).
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    /// <summary>A packed value (no members: the code only imports the namespace).</summary>
    public interface IPackedVector
    {
    }
}
