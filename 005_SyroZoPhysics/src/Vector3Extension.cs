/*
 * Adds Vector3 helpers for transforming by parts of a Matrix and for taking component-wise
 * absolute values. XNA's Matrix is laid out for row vectors. Transform33 therefore combines the
 * matrix's columns, while the Transpose variants use its rows, which amounts to multiplying by the
 * transposed matrix.
 */
#region Using directives

using System;
using Microsoft.Xna.Framework;

#endregion

namespace SyroZo.Physics
{
    /// <summary>
    /// Extends the <see cref="Vector3"/> struct with useful methods
    /// </summary>
    static class Vector3Extension
    {
        #region Public methods

        /// <summary>
        /// Transform and transpose a vector
        /// </summary>
        /// <param name="position"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static Vector3 TransformTranspose(this Vector3 position, Matrix matrix)
        {
            // For a pure rotation the transpose is the inverse, so this maps a direction back
            // through the rotation. Example: a 90° rotation about Z takes (1,0,0) to (0,1,0), and
            // this maps (0,1,0) back to (1,0,0). The added M14, M24 and M34 form the fourth
            // column, not the translation row M41–M43.
            float x = position.X * matrix.M11 + position.Y * matrix.M12 + position.Z * matrix.M13 + matrix.M14;
            float y = position.X * matrix.M21 + position.Y * matrix.M22 + position.Z * matrix.M23 + matrix.M24;
            float z = position.X * matrix.M31 + position.Y * matrix.M32 + position.Z * matrix.M33 + matrix.M34;
            return new Vector3() { X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Transform only by the top left 3*3 matrix
        /// </summary>
        /// <param name="position"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static Vector3 Transform33(this Vector3 position, Matrix matrix)
        {
            // Applies the matrix as to a direction, leaving out translation M41–M43. Example: a
            // translation of (5,0,0) with no rotation leaves (1,2,3) unchanged.
            float x = position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31;
            float y = position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32;
            float z = position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33;
            return new Vector3() { X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Computes only the Y and Z of TransformTranspose; X of the result is always 0.
        /// </summary>
        public static Vector3 TransformTransposeYZ(this Vector3 vector, Matrix matrix)
        {
            float y = vector.X * matrix.M21 + vector.Y * matrix.M22 + vector.Z * matrix.M23 + matrix.M24;
            float z = vector.X * matrix.M31 + vector.Y * matrix.M32 + vector.Z * matrix.M33 + matrix.M34;
            return new Vector3() { Y = y, Z = z };
        }

        /// <summary>
        /// Returns a copy with each component made non-negative; Vector3 is a struct, so the
        /// caller's vector is unchanged.
        /// </summary>
        public static Vector3 Abs(this Vector3 vector)
        {
            Vector3 ret = vector;
            ret.X = (float)Math.Abs(ret.X);
            ret.Y = (float)Math.Abs(ret.Y);
            ret.Z = (float)Math.Abs(ret.Z);
            return ret;
        }

        #endregion
    }
}
