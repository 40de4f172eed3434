using Tools.ContentObjects.ParticleObjectsPipeline;

namespace Tools.GameTypes.GameObjects.AttachedObjects
{
    /// <summary>
    /// A particle system that follows a bone.
    /// </summary>
    public class AttachedParticleData : AttachedObject
    {
        /// <summary>
        /// Gets or sets the definition of the particle system.
        /// </summary>
        public ParticleObjectData ParticleObjectData { get; set; }
    }
}
