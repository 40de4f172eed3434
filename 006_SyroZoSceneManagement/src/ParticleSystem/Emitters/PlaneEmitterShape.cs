/*
 * Picks random emit points on a flat rectangle centred on the origin in the XZ plane, with Width
 * along X and Height along Z.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using SyroZo.Utilities;

namespace SyroZo.SceneManagement.ParticleSystem.Emitters
{
    [Serializable]
    public class PlaneEmitterShape : IParticleEmitterShape
    {
        private float width = 1.0f;
        private float height = 1.0f;

        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        public float Height
        {
            get { return height; }
            set { height = value; }
        }


        public Vector3 GetAnEmitPoint()
        {
            // Width 4 and Height 2 give X between -2 and 2, Z between -1 and 1, and Y always 0.
            float randomX = Randomizer.NextFloat(-width / 2.0f, width / 2.0f);
            float randomZ = Randomizer.NextFloat(-height / 2.0f, height / 2.0f);

            return new Vector3(randomX, 0, randomZ);
        }

        public override string ToString()
        {
            return "Plane Shape";
        }
    }
}
