/*
 * Contract for a skinned mesh drawn with a world matrix and a bone matrix palette.
 * overrideMaterial is nullable, so a caller may pass no override.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    public interface ISkinnedMesh
    {
        void Render(IRenderWorkingSet renderSet, Matrix worldTransformation, Matrix[] matrixPalette, MaterialProperties? overrideMaterial);
        int NumberOfFaces { get; }
        IBoundingVolume BoundingVolume { get; }
        bool HasVertexColor { get; }
        MaterialProperties Material { get; }
    }
}
