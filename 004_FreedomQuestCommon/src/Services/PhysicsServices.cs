using SyroZo.Physics;
using FreedomQuest.Common.Physics;

namespace FreedomQuest.Common.Services
{
    /// <summary>
    /// Provides services for the physics of the game.
    /// </summary>
    public class PhysicsServices
    {
        #region Fields

        private World world;
        private CollisionManager collisionManager;

        #endregion //FIelds

        #region Constructors

        /// <summary>
        /// Owns the physics world and its collision manager, which are updated together.
        /// </summary>
        public PhysicsServices()
        {
            world = new World(0, null);
            // Caps each simulation step so fast objects do not pass through thin bodies.
            world.MaxTimeStep = 0.01f; // this is because we may have objects with really small meaningful dimensions. (like doors)
            world.MaxAcceptableTimeStep = 0.1f;
            collisionManager = new CollisionManager(world);
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Gets the World.
        /// </summary>
        public World World
        {
            get { return world; }
        }

        /// <summary>
        /// Gets the CollisionManager.
        /// </summary>
        public CollisionManager CollisionManager
        {
            get { return collisionManager; }
        }

        #endregion //Properties

        #region Methods

        internal void Update(float elapsedTime)
        {
            // The world steps first, so collisions are handled on the updated positions.
            world.Update(elapsedTime);
            collisionManager.Update(elapsedTime);
        }

        #endregion
    }
}
