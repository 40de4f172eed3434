/*
 * Supplies 3x3 helpers on the XNA 4x4 Matrix, which multiplies row vectors: the upper-left block
 * holds the linear part and row 4 the translation. Invert33, Transpose33 and ConvertBasis33 work
 * on that block and return a matrix with zero translation, zero fourth column and M44 = 1.
 * CreateTransformation builds a rotation and translation from a quaternion and a position.
 * SetComponents and SetSkewSymmetric write into a matrix passed by ref. Cross, CrossNegate and
 * Transform33 apply cross products or the 3x3 block to rows and vectors. The methods share no
 * state and can be called in any order.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.Physics
{
    /// <summary>
    /// Provides methods for inverting and transposing 3x3 matrices, as well as cross-multiplication.
    /// </summary>
    public static class MatrixExtension
    {
        /// <summary>
        /// Inverting a 3x3 matrix.
        /// </summary>
        public static Matrix Invert33(this Matrix matrix)
        {
            // These six products serve twice: in the determinant below and in the cofactors of the
            // second and third result rows.
            float a = matrix.M11 * matrix.M22;
            float q = matrix.M11 * matrix.M32;
            float e = matrix.M21 * matrix.M12;
            float k = matrix.M31 * matrix.M12;
            float r = matrix.M21 * matrix.M13;
            float l = matrix.M31 * matrix.M13;

            // Cofactor expansion of the upper 3x3 determinant. A singular block gives det 0, so
            // idet becomes infinity and the entries turn into infinities or NaN.
            float det = a * matrix.M33 - q * matrix.M23 - e * matrix.M33 + k * matrix.M23 +
                r * matrix.M32 - l * matrix.M22;

            float idet = 1.0f / det;

            // Each entry is a cofactor, transposed and divided by det. Example: diag(2, 4, 5)
            // gives det 40 and diagonal entries 20/40 = 0.5, 10/40 = 0.25 and 8/40 = 0.2, the
            // reciprocals.
            Matrix result = new Matrix()
            {
                M11 = (matrix.M22 * matrix.M33 - matrix.M32 * matrix.M23) * idet,
                M12 = -(matrix.M12 * matrix.M33 - matrix.M32 * matrix.M13) * idet,
                M13 = (matrix.M12 * matrix.M23 - matrix.M22 * matrix.M13) * idet,
                M14 = 0,
                M21 = -(matrix.M21 * matrix.M33 - matrix.M31 * matrix.M23) * idet,
                M22 = (matrix.M11 * matrix.M33 - l) * idet,
                M23 = -(matrix.M11 * matrix.M23 - r) * idet,
                M24 = 0,
                M31 = (matrix.M21 * matrix.M32 - matrix.M31 * matrix.M22) * idet,
                M32 = -(q - k) * idet,
                M33 = (a - e) * idet,
                M34 = 0,
                M41 = 0,
                M42 = 0,
                M43 = 0,
                M44 = 1
            };

            return result;
        }

        /// <summary>
        /// Changes the basis of a matrix.
        /// </summary>
        public static void ConvertBasis33(ref Matrix input, ref Matrix transform, out Matrix result)
        {
            // a to i are the entries of input times transform over the 3x3 blocks: a is row 1
            // column 1, d is row 2 column 1, b is row 1 column 2, and so on.
            float a = transform.M11 * input.M11 + transform.M21 * input.M12 + transform.M31 * input.M13;
            float d = transform.M11 * input.M21 + transform.M21 * input.M22 + transform.M31 * input.M23;
            float g = transform.M11 * input.M31 + transform.M21 * input.M32 + transform.M31 * input.M33;

            float b = transform.M12 * input.M11 + transform.M22 * input.M12 + transform.M32 * input.M13;
            float e = transform.M12 * input.M21 + transform.M22 * input.M22 + transform.M32 * input.M23;
            float h = transform.M12 * input.M31 + transform.M22 * input.M32 + transform.M32 * input.M33;

            float c = transform.M13 * input.M11 + transform.M23 * input.M12 + transform.M33 * input.M13;
            float f = transform.M13 * input.M21 + transform.M23 * input.M22 + transform.M33 * input.M23;
            float i = transform.M13 * input.M31 + transform.M23 * input.M32 + transform.M33 * input.M33;

            // The result is transpose(transform) · input · transform on the 3x3 block. With
            // transform the identity it equals input's block; with a rotation R it is the same
            // linear map written in R's frame. After this line only a to i and transform are read.
            // result may therefore be the same variable as input, but not as transform, whose
            // entries would read as zero.
            result = new Matrix();
            result.M11 = a * transform.M11 + d * transform.M21 + g * transform.M31;
            result.M21 = a * transform.M12 + d * transform.M22 + g * transform.M32;
            result.M31 = a * transform.M13 + d * transform.M23 + g * transform.M33;
            result.M41 = 0.0f;
            result.M12 = b * transform.M11 + e * transform.M21 + h * transform.M31;
            result.M22 = b * transform.M12 + e * transform.M22 + h * transform.M32;
            result.M32 = b * transform.M13 + e * transform.M23 + h * transform.M33;
            result.M42 = 0.0f;
            result.M13 = c * transform.M11 + f * transform.M21 + i * transform.M31;
            result.M23 = c * transform.M12 + f * transform.M22 + i * transform.M32;
            result.M33 = c * transform.M13 + f * transform.M23 + i * transform.M33;
            result.M43 = 0.0f;
            result.M14 = 0;
            result.M24 = 0;
            result.M34 = 0;
            result.M44 = 1;
        }

        /// <summary>
        /// Create a transformation matrix.
        /// </summary>
        public static Matrix CreateTransformation(Quaternion orientation, Vector3 position)
        {
            // Unit-quaternion rotation laid out for row vectors, with the position in row 4.
            // Example: q = (0, 0, 0.7071, 0.7071), a quarter turn about Z, gives M11 = 0, M12 = 1,
            // M21 = -1 and M22 = 0, so (1, 0, 0) maps to (0, 1, 0). A quaternion that is not of
            // unit length yields a block that is not a pure rotation.
            Matrix result = new Matrix()
            {
                M11 = 1 - 2 * orientation.Y * orientation.Y - 2 * orientation.Z * orientation.Z,
                M21 = 2 * orientation.X * orientation.Y - 2 * orientation.W * orientation.Z,
                M31 = 2 * orientation.X * orientation.Z + 2 * orientation.W * orientation.Y,
                M41 = position.X,
                M12 = 2 * orientation.X * orientation.Y + 2 * orientation.W * orientation.Z,
                M22 = 1 - 2 * orientation.X * orientation.X - 2 * orientation.Z * orientation.Z,
                M32 = 2 * orientation.Y * orientation.Z - 2 * orientation.W * orientation.X,
                M42 = position.Y,
                M13 = 2 * orientation.X * orientation.Z - 2 * orientation.W * orientation.Y,
                M23 = 2 * orientation.Y * orientation.Z + 2 * orientation.W * orientation.X,
                M33 = 1 - 2 * orientation.X * orientation.X - 2 * orientation.Y * orientation.Y,
                M43 = position.Z,
                M14 = 0f,
                M24 = 0f,
                M34 = 0f,
                M44 = 1f
            };

            return result;
        }

        /// <summary>
        /// Sets the given components of a matrix while setting the remaining components to identity.
        /// </summary>
        public static void SetComponents(ref Matrix matrix, Vector3 comp1, Vector3 comp2, Vector3 comp3)
        {
            // Starting from the identity clears the translation and sets M44 = 1. Right, Up and
            // Backward then overwrite rows 1, 2 and 3, so comp1 becomes (M11, M12, M13).
            matrix = Matrix.Identity;
            matrix.Right = comp1;
            matrix.Up = comp2;
            matrix.Backward = comp3;
        }

        /// <summary>
        /// Sets a matrix to its skew symmetric form.
        /// </summary>
        public static void SetSkewSymmetric(ref Matrix matrix, Vector3 vector)
        {
            // Only the nine 3x3 entries are written; row 4 and column 4 keep whatever the caller's
            // matrix held. Applied to a row vector u with Transform33, the result is u × vector: u
            // = (1, 0, 0) with vector = (0, 0, 1) gives (0, -1, 0).
            matrix.M11 = matrix.M22 = matrix.M33 = 0;
            matrix.M12 = -vector.Z;
            matrix.M13 = vector.Y;
            matrix.M21 = vector.Z;
            matrix.M23 = -vector.X;
            matrix.M31 = -vector.Y;
            matrix.M32 = vector.X;
        }

        /// <summary>
        /// Transposes a 3x3 matrix;
        /// </summary>
        public static Matrix Transpose33(this Matrix matrix)
        {
            // Swaps rows and columns of the 3x3 block only and drops the translation. For a pure
            // rotation block this equals the inverse, without the determinant and division of
            // Invert33.
            return new Matrix()
            {
                M11 = matrix.M11,
                M12 = matrix.M21,
                M13 = matrix.M31,
                M14 = 0,
                M21 = matrix.M12,
                M22 = matrix.M22,
                M23 = matrix.M32,
                M24 = 0,
                M31 = matrix.M13,
                M32 = matrix.M23,
                M33 = matrix.M33,
                M34 = 0,
                M41 = 0,
                M42 = 0,
                M43 = 0,
                M44 = 1
            };
        }

        /// <summary>
        /// Each of the four rows (a, b, c) is replaced by position × (a, b, c), while column 4 is
        /// copied unchanged. Example: row (1, 0, 0) with position (0, 0, 1) becomes (0, 1, 0).
        /// </summary>
        public static Matrix Cross(this Matrix matrix, Vector3 position)
        {
            return new Matrix()
            {
                M11 = matrix.M12 * -position.Z + matrix.M13 * +position.Y,
                M12 = matrix.M11 * +position.Z + matrix.M13 * -position.X,
                M13 = matrix.M11 * -position.Y + matrix.M12 * +position.X,
                M14 = matrix.M14,
                M21 = matrix.M22 * -position.Z + matrix.M23 * +position.Y,
                M22 = matrix.M21 * +position.Z + matrix.M23 * -position.X,
                M23 = matrix.M21 * -position.Y + matrix.M22 * +position.X,
                M24 = matrix.M24,
                M31 = matrix.M32 * -position.Z + matrix.M33 * +position.Y,
                M32 = matrix.M31 * +position.Z + matrix.M33 * -position.X,
                M33 = matrix.M31 * -position.Y + matrix.M32 * +position.X,
                M34 = matrix.M34,
                M41 = matrix.M42 * -position.Z + matrix.M43 * +position.Y,
                M42 = matrix.M41 * +position.Z + matrix.M43 * -position.X,
                M43 = matrix.M41 * -position.Y + matrix.M42 * +position.X,
                M44 = matrix.M44
            };
        }

        public static Matrix CrossNegate(Vector3 position, Matrix matrix)
        {
            // Rows 1 to 3 of the result equal the skew matrix built by SetSkewSymmetric(position)
            // times matrix, taken over all four columns, and row 4 is matrix's row 4 negated. The
            // mat values hold the negated products, and the assignments below flip their sign
            // back. Example: position (0, 0, 1) with the identity gives M12 = -1, M21 = 1, a zero
            // row 3 and row 4 (0, 0, 0, -1).
            Matrix result = new Matrix();
            float mat12 = position.Z * matrix.M21 + -position.Y * matrix.M31;
            float mat22 = position.Z * matrix.M22 + -position.Y * matrix.M32;
            float mat32 = position.Z * matrix.M23 + -position.Y * matrix.M33;
            float mat42 = position.Z * matrix.M24 + -position.Y * matrix.M34;
            float mat13 = -position.Z * matrix.M11 + position.X * matrix.M31;
            float mat23 = -position.Z * matrix.M12 + position.X * matrix.M32;
            float mat33 = -position.Z * matrix.M13 + position.X * matrix.M33;
            float mat43 = -position.Z * matrix.M14 + position.X * matrix.M34;
            float mat14 = position.Y * matrix.M11 + -position.X * matrix.M21;
            float mat24 = position.Y * matrix.M12 + -position.X * matrix.M22;
            float mat34 = position.Y * matrix.M13 + -position.X * matrix.M23;
            float mat44 = position.Y * matrix.M14 + -position.X * matrix.M24;
            float mat41 = matrix.M41;
            float mat42_ = matrix.M42;
            float mat43_ = matrix.M43;
            float mat44_ = matrix.M44;
            result.M11 = -mat12;
            result.M12 = -mat22;
            result.M13 = -mat32;
            result.M14 = -mat42;
            result.M21 = -mat13;
            result.M22 = -mat23;
            result.M23 = -mat33;
            result.M24 = -mat43;
            result.M31 = -mat14;
            result.M32 = -mat24;
            result.M33 = -mat34;
            result.M34 = -mat44;
            result.M41 = -mat41;
            result.M42 = -mat42_;
            result.M43 = -mat43_;
            result.M44 = -mat44_;
            return result;
        }

        /// <summary>
        /// Multiplies the given vector with the given matrix. This method does not care about translation.
        /// </summary>
        public static Vector3 Transform33(Vector3 position, Matrix matrix)
        {
            // Row vector times the 3x3 block. M41 to M43 are never read, so directions and normals
            // pass through without translation. Example: (1, 0, 0) returns the first row (M11,
            // M12, M13).
            float xTemp = position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31;
            float yTemp = position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32;
            float zTemp = position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33;

            return new Vector3()
            {
                X = xTemp,
                Y = yTemp,
                Z = zTemp
            };
        }

        /// <summary>
        /// Determines wheter the given transformation has a negative scale.
        /// </summary>
        public static bool HasNegativeScale(this Matrix transformation)
        {
            // The sign of the upper 3x3 determinant is tested. Example: diag(-1,1,1) gives -1, so
            // true. A pure rotation always has determinant +1.
            return Vector3.Dot(Vector3.Cross(transformation.Right, transformation.Up), transformation.Backward) < 0;
        }
    }
}
