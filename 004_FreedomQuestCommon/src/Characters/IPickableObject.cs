/*
 * Contract for a pickable object: it chooses a grip from the hand matrix, exposes its physics
 * state and says whether it can be thrown.
 */
using FreedomQuest.Common.Logic;
using Microsoft.Xna.Framework;
using SyroZo.Physics;

namespace FreedomQuest.Common.Characters
{
    public interface IPickableObject
    {
        void SelectBestPickupHandle(Matrix handLocation);
        Matrix PickupOffset { get; }

        PhysicsModes PhysicsMode { get; set; }

        Vector3 Velocity { get; set; }

        RigidBody RigidBody { get; }

        bool CanBeThrown { get; }
    }
}
