/*
 * Builds inertia tensors for common shapes from a mass and a size. Each method starts from an XNA
 * identity matrix and overwrites only M11, M22 and M33. The off-diagonal terms stay zero and M44
 * stays 1. The methods share no state and can be called in any order.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.CollisionShapes
{
    static class InertiaTensors
    {
        /// <summary>
        /// Creates inertia tensor for hollow sphere.
        /// </summary>
        public static Matrix CreateHollowSphereInertiaTensor(float mass, float radius)
        {            
            // Every axis gets the same value; for example mass 3 and radius 2 give (2/3)*3*4 = 8.
            float tensor = (2.0f / 3.0f) * mass * radius * radius;
            
            Matrix inertiaTensor = Matrix.Identity;
            inertiaTensor.M11 = tensor;
            inertiaTensor.M22 = tensor;
            inertiaTensor.M33 = tensor;

            return inertiaTensor;
        }

        /// <summary>
        /// Creates inertia tensor for solid sphere.
        /// </summary>
        public static Matrix CreateSolidSphereInertiaTensor(float mass, float radius)
        {
            // 0.4 is 2/5; for example mass 5 and radius 1 give 2 on every axis.
            float tensor = 0.4f * mass * radius * radius;

            Matrix inertiaTensor = Matrix.Identity;
            inertiaTensor.M11 = tensor;
            inertiaTensor.M22 = tensor;
            inertiaTensor.M33 = tensor;

            return inertiaTensor;   
        }

        /// <summary>
        /// Creates an inertia tensor for solid ellipsoid.
        /// </summary>
        public static Matrix CreateSolidEllipsoidInertiaTensor(float mass, 
            Vector3 radius)
        {
            // Each axis sums the squares of the other two radii, so equal radii r reduce to
            // 0.4*m*r², the solid sphere value.
            float coefficient = mass / 5;
            float xSquared = radius.X * radius.X;
            float ySquared = radius.Y * radius.Y;
            float zSquared = radius.Z * radius.Z;

            Matrix inertiaTensor = Matrix.Identity;
            inertiaTensor.M11 = coefficient * (ySquared + zSquared);
            inertiaTensor.M22 = coefficient * (xSquared + zSquared);
            inertiaTensor.M33 = coefficient * (xSquared + ySquared);

            return inertiaTensor;
        }

        /// <summary>
        /// Creates an inertia tensor for solid cuboid.
        /// </summary>
        public static Matrix CreateSolidCuboidInertiaTensor(float mass, 
            Vector3 extents)
        {
            // Each axis sums the squares of the other two extents; for example mass 12 and extents
            // (1,2,3) give M11 = 13, M22 = 10, M33 = 5.
            float coefficient = (1.0f / 12.0f) * mass;
            float x2 = extents.X * extents.X;
            float y2 = extents.Y * extents.Y;
            float z2 = extents.Z * extents.Z;

            Matrix inertiaTensor = Matrix.Identity;
            inertiaTensor.M11 = coefficient * (y2 + z2);
            inertiaTensor.M22 = coefficient * (x2 + z2);
            inertiaTensor.M33 = coefficient * (x2 + y2);

            return inertiaTensor;
        }

        /// <summary>
        /// Creates an inertia tensor for solid cylinder.
        /// </summary>
        public static Matrix CreateSolidCylinderInertiaTensor(float mass,
            float height, float radius)
        {
            // Spesialized formula for cylinders.

            float coefficient = (1.0f / 12.0f) * mass * height * height
                +  0.25f * mass * radius * radius;

            // Z is the symmetry axis here; X and Y share one value. For example mass 4, height 3
            // and radius 1 give 3 + 1 = 4 on X and Y, and 2 on Z.
            Matrix inertiaTensor = Matrix.Identity;
            inertiaTensor.M11 = coefficient;
            inertiaTensor.M22 = coefficient;
            inertiaTensor.M33 = 0.5f * mass * radius * radius;

            return inertiaTensor;
        }

        /// <summary>
        /// Creates an inertia tensor for solid cone.
        /// </summary>
        public static Matrix CreateSolidConeInertiaTensor(float mass,
            float height, float radius)
        {
            // Z is the symmetry axis and X equals Y; for example mass 80, height 1 and radius 1
            // give 3 + 12 = 15 on X and Y, and 24 on Z.
            Matrix inertiaTensor = Matrix.Identity;
            inertiaTensor.M11 = (3.0f/80.0f) * mass * height * height
                + 0.15f * mass * radius * radius;
            inertiaTensor.M22 = inertiaTensor.M11;
            inertiaTensor.M33 = 0.3f * mass * radius * radius;

            return inertiaTensor;
        }
    }
}
