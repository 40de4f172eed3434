// Stand-in for XNA 3.1: IPackedVector, placeholder of the Graphics.PackedVector namespace (only imported by the code).
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    /// <summary>A value packed from a Vector4.</summary>
    public interface IPackedVector
    {
        Vector4 ToVector4();
    }
}
