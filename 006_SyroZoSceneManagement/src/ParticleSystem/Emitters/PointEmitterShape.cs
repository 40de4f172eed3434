using System;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement.RenderableNodes;

namespace SyroZo.SceneManagement.ParticleSystem.Emitters
{
    [Serializable]
    public class PointEmitterShape : IParticleEmitterShape
    {
        /// <summary>
        /// This will just return <see cref="Vector3.Zero"/>
        /// </summary>
        /// <returns><see cref="Vector3.Zero"/></returns>
        public Vector3 GetAnEmitPoint()
        {
            // Every particle is emitted from the local origin.
            return Vector3.Zero;
        }

        /// <summary>
        /// Outputs "Point Shape"
        /// </summary>
        /// <returns>A string representation of this class.</returns>
        public override string ToString()
        {
            return "Point Shape";
        }
    }
}
