/*
 * Describes a light to the renderer: its kind, whether it is enabled and casts shadows, its
 * colour, intensity and bounding volume.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement
{
    public enum LightType
    {
        Point,
        Directional,
        Spot
    }

    public interface ILight
    {
        bool LightEnabled { get; }
        bool ShadowCastingEnabled { get; }
        Color Color { get; }
        float Intensity { get; }
        IBoundingVolume BoundingVolume { get; }
        LightType Type { get; }
    }
}
