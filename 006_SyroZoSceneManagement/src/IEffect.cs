/*
 * A named effect that is begun with a render working set, ended, and given global parameters.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement
{
    public interface IEffect
    {
        string Name { get; }
        void SetGlobalParameters(IRenderWorkingSet renderSet);
        void Begin(IRenderWorkingSet renderingSet);
        void End();
    }
}
