/*
 * Contract for a static mesh drawn with a world matrix and an optional override material. It
 * exposes its bounds, face count, material and an untyped InternalData object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    public interface IStaticMesh
    {
        void Render(IRenderWorkingSet renderSet, Matrix worldTransformation, MaterialProperties? overrideMaterial);
        IBoundingVolume BoundingVolume { get; }
        int NumberOfFaces { get; }
        bool HasVertexColor { get; }
        MaterialProperties Material { get; }

        object InternalData { get; }
    }
}
