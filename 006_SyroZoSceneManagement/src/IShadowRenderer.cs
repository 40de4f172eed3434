/*
 * Lets a shadow renderer put its parameters onto an effect used for scene rendering.
 */
namespace SyroZo.SceneManagement
{
    public interface IShadowRenderer
    {
        void SetParametersForSceneRendering(IEffect effect);
    }
}
