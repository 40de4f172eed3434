/*
 * Declares the render passes and the per-view rendering context that effects, meshes and lights
 * read from.
 */
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement.RenderManagement;

namespace SyroZo.SceneManagement
{
    public enum RenderPass
    {
        Shadow,
        BackgroundUI,
        Sky,
        Solid,
        Transparent,
        Particle,
        Debug,
        UI
    }

    public interface IRenderWorkingSet
    {
        bool IsPrimary { get; }     
           
        RenderServices RenderServices { get; }
        ICamera Camera { get; }
        LightCollection Lights { get; }

        /// <summary>
        /// Nullable; EffectManager.BeginEffect changes no device states when it is null, Particle
        /// or BackgroundUI.
        /// </summary>
        RenderPass? CurrentRenderPass { get; }
        IEffect CurrentEffect { get; }

        IShadowRenderer ShadowRenderer { get; }

        void PreProcess();
        void RegisterForRendering(RenderInstance renderParameters);
        void Render();
    }
}
