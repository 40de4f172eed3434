/*
 * Integrates an orientation quaternion by a rotation vector using q + ½·(ω, 0)·q, the first-order
 * quaternion update. These methods don't normalize the result.
 */
#region Using directives

using Microsoft.Xna.Framework;

#endregion

namespace SyroZo.Physics
{
    public static class QuaternionExtension
    {
        #region Public methods

        /// <summary>
        /// Scales the angular velocity by duration before the update; it is not declared with this,
        /// so it is called as a plain static method.
        /// </summary>
        public static Quaternion GetNewOrientation(Quaternion orientation, Vector3 rotation, float duration)
        {
            Quaternion temp = new Quaternion(rotation * duration, 0);
            Quaternion.Multiply(ref temp, ref orientation, out temp);
            orientation += temp * 0.5f;
            return orientation;
        }

        /// <summary>
        /// Takes a rotation change that is already scaled, such as angular velocity times the time
        /// step, and is callable as an extension on Quaternion.
        /// </summary>
        public static Quaternion GetNewOrientation(this Quaternion orientation, Vector3 rotationChange)
        {
            Quaternion temp = new Quaternion(rotationChange, 0);
            Quaternion.Multiply(ref temp, ref orientation, out temp);
            orientation += temp * 0.5f;
            return orientation;
        }

        #endregion
    }
}
