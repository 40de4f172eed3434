// Stand-in for XNA 3.1: Matrix, a 4x4 row-vector transform (v' = v * M, translation in M41..M43, right-handed).
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>A 4x4 matrix. Same layout and convention as System.Numerics.Matrix4x4, which does the heavy work.</summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); } }

        /// <summary>Row 4 (M41..M43).</summary>
        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }
        /// <summary>Row 1 (M11..M13).</summary>
        public Vector3 Right { get { return new Vector3(M11, M12, M13); } set { M11 = value.X; M12 = value.Y; M13 = value.Z; } }
        /// <summary>Row 2 (M21..M23).</summary>
        public Vector3 Up { get { return new Vector3(M21, M22, M23); } set { M21 = value.X; M22 = value.Y; M23 = value.Z; } }
        /// <summary>Row 3 (M31..M33).</summary>
        public Vector3 Backward { get { return new Vector3(M31, M32, M33); } set { M31 = value.X; M32 = value.Y; M33 = value.Z; } }
        /// <summary>Negated row 3.</summary>
        public Vector3 Forward { get { return new Vector3(-M31, -M32, -M33); } set { M31 = -value.X; M32 = -value.Y; M33 = -value.Z; } }

        /// <summary>Splits into scale, rotation and translation; false when the scale is degenerate.</summary>
        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            N.Vector3 s, t;
            N.Quaternion r;
            bool ok = N.Matrix4x4.Decompose(ToNumerics(), out s, out r, out t);
            scale = Vector3.From(s);
            rotation = Quaternion.From(r);
            translation = Vector3.From(t);
            return ok;
        }

        public static Matrix Invert(Matrix matrix)
        {
            N.Matrix4x4 result;
            N.Matrix4x4.Invert(matrix.ToNumerics(), out result);
            return From(result);
        }
        public static Matrix Transpose(Matrix matrix) { return From(N.Matrix4x4.Transpose(matrix.ToNumerics())); }
        public static Matrix Lerp(Matrix matrix1, Matrix matrix2, float amount) { return From(N.Matrix4x4.Lerp(matrix1.ToNumerics(), matrix2.ToNumerics(), amount)); }
        public static void Multiply(ref Matrix matrix1, ref Matrix matrix2, out Matrix result) { result = matrix1 * matrix2; }

        public static Matrix CreateTranslation(Vector3 position) { return CreateTranslation(position.X, position.Y, position.Z); }
        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition)
        {
            return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, xPosition, yPosition, zPosition, 1);
        }
        public static Matrix CreateScale(float scale) { return CreateScale(scale, scale, scale); }
        public static Matrix CreateScale(float xScale, float yScale, float zScale)
        {
            return new Matrix(xScale, 0, 0, 0, 0, yScale, 0, 0, 0, 0, zScale, 0, 0, 0, 0, 1);
        }
        public static Matrix CreateRotationX(float radians) { return From(N.Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return From(N.Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return From(N.Matrix4x4.CreateFromAxisAngle(axis.ToNumerics(), angle)); }
        public static Matrix CreateFromQuaternion(Quaternion quaternion) { return From(N.Matrix4x4.CreateFromQuaternion(quaternion.ToNumerics())); }
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) { return From(N.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll)); }
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return From(N.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));
        }
        /// <summary>Right-handed projection, depth 0..1.</summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return From(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }
        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane)
        {
            return From(N.Matrix4x4.CreateOrthographicOffCenter(left, right, bottom, top, zNearPlane, zFarPlane));
        }
        /// <summary>Faces the object towards the camera; without a forward vector, Forward is the fallback when both coincide.</summary>
        public static Matrix CreateBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUpVector, Vector3? cameraForwardVector)
        {
            // When the object and camera positions coincide and no forward vector is given,
            // System.Numerics negates the Vector3.Forward passed here, so the third row becomes
            // (0, 0, 1). XNA instead uses Vector3.Forward itself there, giving (0, 0, -1). When a
            // forward vector is given, both negate it.
            return From(N.Matrix4x4.CreateBillboard(objectPosition.ToNumerics(), cameraPosition.ToNumerics(), cameraUpVector.ToNumerics(),
                (cameraForwardVector ?? Vector3.Forward).ToNumerics()));
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2) { return From(matrix1.ToNumerics() * matrix2.ToNumerics()); }
        public static Matrix operator +(Matrix matrix1, Matrix matrix2) { return From(matrix1.ToNumerics() + matrix2.ToNumerics()); }
        public static bool operator ==(Matrix matrix1, Matrix matrix2) { return matrix1.ToNumerics() == matrix2.ToNumerics(); }
        public static bool operator !=(Matrix matrix1, Matrix matrix2) { return !(matrix1 == matrix2); }

        public override bool Equals(object obj) { return obj is Matrix && this == (Matrix)obj; }
        public override int GetHashCode() { return ToNumerics().GetHashCode(); }

        internal N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }
        internal static Matrix From(N.Matrix4x4 m)
        {
            return new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
        }
    }
}
