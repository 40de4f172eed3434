/*
 * Pushes particles around an axis through the node's world position. Update caches the world-space
 * axis, scaled by power, and the world-space center. Affect then adds to each particle's velocity
 * the cross product of that axis with the unit direction toward the center, times elapsed time.
 * Update must run before Affect in a frame for both cached values to be current.
 */
namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    using System;
    using Microsoft.Xna.Framework;


    public class SwirlEffectorSceneNode : BaseEffectorSceneNode
    {
        bool isStrongerInCenter = false;

        float power = 1;
        Vector3 swirlAxis;
        Vector3 position = new Vector3();


        public SwirlEffectorSceneNode(SceneManager sceneManager) : base(sceneManager) { }


        public override void Update(float elapsedTime)
        {
            // The local Y axis scaled by power. TransformNormal applies rotation and scale but
            // ignores translation.
            this.swirlAxis = new Vector3(0f, this.power, 0f);
            this.swirlAxis = Vector3.TransformNormal(this.swirlAxis, this.WorldTransformation);

            this.position = this.WorldTransformation.Translation;

            base.Update(elapsedTime);
        }


        public override void Affect(IParticlePool particlePool)
        {
            float mess = 1;
            Vector3 force;


            foreach (BaseParticle particle in particlePool) {
                force = this.GetForce(particle.Position);

                mess = 1f;

                // A particle exactly at the center has distance 0, and dividing the zero vector by
                // it yields NaN components, so such a particle is skipped here.
                if (this.IsAcceptable(force)) {
                    particle.Velocity += (force / mess) * this.elapsedTime;
                }
            }
        }


        Vector3 GetForce(Vector3 position)
        {
            Vector3 relativePosition = this.position - position;
            float distance = relativePosition.Length();
            relativePosition /= distance;

            Vector3 force = Vector3.Cross(this.swirlAxis, relativePosition);
            // In this mode the force is normalized, then scaled by power / (distance + 1), so at
            // distance 3 with power 2 its magnitude is 0.5. Otherwise its magnitude is power times
            // the sine of the angle between the axis and the direction.
            if (this.isStrongerInCenter) {
                force.Normalize();
                force *= this.power * (1 / (distance + 1));
            }

            return force;
        }


        bool IsAcceptable(Vector3 acceleratoion)
        {
            if (float.IsNaN(acceleratoion.X) ||
                float.IsNaN(acceleratoion.Y) ||
                float.IsNaN(acceleratoion.Z)) {
                return false;
            }

            return true;
        }


        public float Power
        {
            get { return this.power; }
            set { this.power = value; }
        }

        public bool IsStrongerInCenter
        {
            get { return this.isStrongerInCenter; }
            set { this.isStrongerInCenter = value; }
        }
    }
}
