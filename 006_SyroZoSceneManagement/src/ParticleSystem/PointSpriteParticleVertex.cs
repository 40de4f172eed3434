/*
 * Per-particle vertex data that PointSpriteParticlePool copies from each live particle: position,
 * colour, size and rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.ParticleSystem
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using SyroZo.UI;

    internal struct PointSpriteParticleVertex
    {
        public Vector3 Position;
        public Color Color;
        public float Size;
        public float Rotation;
    }
}
