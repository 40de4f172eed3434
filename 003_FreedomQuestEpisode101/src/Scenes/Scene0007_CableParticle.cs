using System.Collections.Generic;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.ParticleObjectsPipeline;

namespace FreedomQuest.Episode101.Scenes
{
    /// <summary>
    /// The cable that carries power to the portal: its particle effects run only while it is
    /// powered.
    /// </summary>
    internal class Scene0007_CableParticle : SceneGameObject
    {
        private bool isPowerActivated;

        public Scene0007_CableParticle(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            // Starts unpowered, with every particle effect off.
            IsPowerActivated = false;
        }

        /// <summary>
        /// Turns all particle effects of the cable fully on or off.
        /// </summary>
        public bool IsPowerActivated
        {
            get { return isPowerActivated; }
            set
            {
                isPowerActivated = value;
                foreach (KeyValuePair<int, ParticleObject> pair in GraphicalObject.Particles)
                {
                    pair.Value.Power = value ? 1.0f : 0.0f;
                }
            }
        }
    }
}
