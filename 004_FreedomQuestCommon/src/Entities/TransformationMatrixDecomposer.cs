using System;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Entities
{
    /// <summary>
    /// Splits a transformation matrix into scale, rotation angles and translation, which can be
    /// changed and put back together.
    /// </summary>
    public class TransformationMatrixDecomposer
    {
        private Vector3 translation;
        private float angleUnit;

        /// <summary>
        /// Decomposes a matrix made of scale, rotation and translation.
        /// </summary>
        /// <param name="transformation">The matrix to decompose.</param>
        /// <param name="useRadians">Whether <see cref="Rotation"/> is in radians rather than degrees.</param>
        public TransformationMatrixDecomposer(Matrix transformation, bool useRadians)
        {
            this.angleUnit = useRadians ? 1f : (float)(180.0 / Math.PI);
            Vector3 scale;
            Quaternion rotation;
            transformation.Decompose(out scale, out rotation, out this.translation);
            this.Scale = scale;

            // The rotation is roll about Z, then pitch about X, then yaw about Y, as in
            // Matrix.CreateFromYawPitchRoll.
            Matrix m = Matrix.CreateFromQuaternion(rotation);
            float pitch = (float)Math.Asin(MathHelper.Clamp(-m.M32, -1f, 1f));
            float yaw = (float)Math.Atan2(m.M31, m.M33);
            float roll = (float)Math.Atan2(m.M12, m.M22);
            this.Rotation = new Vector3(pitch, yaw, roll) * this.angleUnit;
        }

        /// <summary>
        /// Gets or sets the scale along each axis.
        /// </summary>
        public Vector3 Scale { get; set; }

        /// <summary>
        /// Gets or sets the rotation: pitch about X, yaw about Y and roll about Z.
        /// </summary>
        public Vector3 Rotation { get; set; }

        /// <summary>
        /// Gets the matrix made of the current scale, rotation and the original translation.
        /// </summary>
        public Matrix Transformation
        {
            get
            {
                Vector3 rotation = this.Rotation / this.angleUnit;
                return Matrix.CreateScale(this.Scale.X, this.Scale.Y, this.Scale.Z) *
                    Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) *
                    Matrix.CreateTranslation(this.translation);
            }
        }
    }
}
