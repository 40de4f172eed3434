/*
 * Contract for an animated mesh that renders through a PrimaryRenderWorkingSet and reports its
 * face count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;

namespace SyroZo.SceneManagement.RenderableNodes
{
    public interface IAnimatedMesh
    {
        void Render(PrimaryRenderWorkingSet renderSet);
        int NumberOfFaces { get; }
    }
}
