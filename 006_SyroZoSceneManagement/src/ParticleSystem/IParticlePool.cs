/*
 * A particle store that can be enumerated and accepts new particles, reporting whether each was
 * added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.ParticleSystem
{
    public interface IParticlePool : IEnumerable<BaseParticle>
    {
        bool AddParticle(Vector3 startingPosition, Vector3 startingVelocity, float life);
    }
}
