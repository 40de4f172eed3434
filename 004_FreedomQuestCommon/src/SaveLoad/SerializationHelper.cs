/*
 * Converts XNA math types to and from comma-separated text in invariant culture. This keeps the
 * decimal separator a period on every machine, so it never collides with the comma delimiter. Each
 * ConvertToString joins components with ", " in a fixed order, and the matching Parse method
 * splits on commas and reads the fields by index in that same order. Any parse failure is rethrown
 * as ApplicationException with the cause kept as the inner exception. Colors reuse the Vector4
 * form.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Globalization;

namespace FreedomQuest.Common.SaveLoad
{
    public static class SerializationHelper
    {
        #region Vector2

        public static string ConvertToString(Vector2 value)
        {
            // Example: (1.5, -2) becomes "1.5, -2". Under a culture using a decimal comma, 1.5
            // would print as "1,5" and add a delimiter that shifts every field on parsing.
            return value.X.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.Y.ToString(CultureInfo.InvariantCulture);
        }

        public static Vector2 ParseVector2(string text)
        {
            try
            {
                // Splitting leaves a leading space on each later field, which float.Parse with the
                // default number styles accepts. Fields beyond the second are ignored. With fewer
                // than two fields, the array index throws, and the catch below wraps that
                // exception.
                string[] parsedValues = text.Split(',');
                return new Vector2(
                    float.Parse(parsedValues[0], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[1], CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                throw new ApplicationException("The string representation is not valid.", ex);
            }
        }

        #endregion

        #region Vector3

        public static string ConvertToString(Vector3 value)
        {
            // Written in X, Y, Z order, matching the constructor order used by ParseVector3.
            return value.X.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.Y.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.Z.ToString(CultureInfo.InvariantCulture);
        }

        public static Vector3 ParseVector3(string text)
        {
            try
            {
                // Text needs at least three fields; for example "0, 1.25, -3" yields (0, 1.25,
                // -3).
                string[] parsedValues = text.Split(',');
                return new Vector3(
                    float.Parse(parsedValues[0], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[1], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[2], CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                throw new ApplicationException("The string representation is not valid.", ex);
            }
        }

        #endregion

        #region Vector4

        public static string ConvertToString(Vector4 value)
        {
            // W comes last, matching the fourth constructor argument in ParseVector4.
            return value.X.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.Y.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.Z.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.W.ToString(CultureInfo.InvariantCulture);
        }

        public static Vector4 ParseVector4(string text)
        {
            try
            {
                // Needs at least four fields. The same split, index and wrap pattern as the other
                // parsers applies.
                string[] parsedValues = text.Split(',');
                return new Vector4(
                    float.Parse(parsedValues[0], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[1], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[2], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[3], CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                throw new ApplicationException("The string representation is not valid.", ex);
            }
        }

        #endregion

        #region Color

        public static string ConvertToString(Color value)
        {
            // ToVector4 gives the R, G, B, A channels scaled to 0..1, so opaque white is written
            // as "1, 1, 1, 1" rather than as byte values.
            return ConvertToString(value.ToVector4());
        }

        public static Color ParseColor(string text)
        {
            // Reads the text back as four 0..1 channel values, in the form ConvertToString(Color)
            // writes.
            return new Color(ParseVector4(text));
        }

        #endregion

        #region Quaternion

        public static string ConvertToString(Quaternion value)
        {
            // X, Y, Z come first and W last, the same order as the Quaternion constructor call in
            // ParseQuaternion.
            return value.X.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.Y.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.Z.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.W.ToString(CultureInfo.InvariantCulture);
        }

        public static Quaternion ParseQuaternion(string text)
        {
            try
            {
                // Needs at least four fields, read as X, Y, Z, W.
                string[] parsedValues = text.Split(',');
                return new Quaternion(
                    float.Parse(parsedValues[0], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[1], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[2], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[3], CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                throw new ApplicationException("The string representation is not valid.", ex);
            }
        }

        #endregion

        #region Matrix

        public static string ConvertToString(Matrix value)
        {
            // Row by row: M11 to M14 first, then rows two to four, sixteen fields in all. For
            // example, the identity matrix begins "1, 0, 0, 0, 0, 1".
            return value.M11.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M12.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M13.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M14.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M21.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M22.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M23.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M24.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M31.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M32.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M33.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M34.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M41.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M42.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M43.ToString(CultureInfo.InvariantCulture) + ", " +
                   value.M44.ToString(CultureInfo.InvariantCulture);
        }

        public static Matrix ParseMatrix(string text)
        {
            try
            {
                // Text needs at least sixteen fields. A missing one throws on its index and is
                // wrapped below.
                string[] parsedValues = text.Split(',');
                // The Matrix constructor takes its sixteen arguments in the same row-by-row order,
                // so field i returns to the element it was written from.
                return new Matrix(
                    float.Parse(parsedValues[0], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[1], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[2], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[3], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[4], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[5], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[6], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[7], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[8], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[9], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[10], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[11], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[12], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[13], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[14], CultureInfo.InvariantCulture),
                    float.Parse(parsedValues[15], CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                // Keeps the underlying parse or index exception as the inner exception, so the
                // exact failing field can still be diagnosed.
                throw new ApplicationException("The string representation is not valid.", ex);
            }
        }

        #endregion
    }
}
