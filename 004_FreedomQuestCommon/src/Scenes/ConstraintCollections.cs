using FreedomQuest.Common.Entities;

namespace FreedomQuest.Common.Scenes
{
    /// <summary>
    /// A collection of constraints.
    /// </summary>
    public class ConstraintCollections : SceneEntityCollection<PhysicalConstraint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConstraintCollections"/> class.
        /// </summary>
        /// <param name="owner">The owner scene.</param>
        internal ConstraintCollections(Scene owner)
            : base(owner)
        {

        }
    }
}
