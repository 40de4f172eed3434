/*
 * Supplies particle emit points along a straight segment, by default from (-1,0,0) to (1,0,0).
 */
using System;
using SyroZo.Utilities;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.ParticleSystem.Emitters
{
    [Serializable]
    public class LineEmitterShape : IParticleEmitterShape
    {
        #region Fields

        Vector3 startPoint = new Vector3(-1,0,0);
        Vector3 endPoint = new Vector3(1,0,0);

        #endregion

        #region IParticleEmitterShape Members

        public Vector3 GetAnEmitPoint()
        {
            // A random t from Randomizer between 0 and 1 picks the position between the two end
            // points.
            float t = Randomizer.NextFloat(0, 1);
            return Misc.Lerp( startPoint, endPoint, t );
        }

        public Vector3 StartPoint
        {
            get { return startPoint; }
            set { startPoint = value; }
        }

        public Vector3 EndPoint
        {
            get { return endPoint; }
            set { endPoint = value; }
        }

        /// <summary>
        /// Fixed display name, independent of the end points.
        /// </summary>
        public override string ToString()
        {
            return "Line Shape";
        }
        #endregion
    }
}
