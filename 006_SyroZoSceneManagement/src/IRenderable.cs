/*
 * Something that can register itself with a working set and render through it.
 */
namespace SyroZo.SceneManagement
{
    public interface IRenderable
    {
        bool RenderEnabled { get; }
        void RegisterForRendering(IRenderWorkingSet renderingSet);
        int Render(IRenderWorkingSet renderingSet);
    }
}
