/*
 * Wraps one Vector4 effect parameter and caches its value so repeated writes of the same value do
 * not reach the effect.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    public class Vector4EffectParameter : BaseEffectParameter
    {
        Vector4 currentValue;

        public Vector4EffectParameter(BaseEffect effect, string parameterName)
            : base(effect, parameterName)
        {
        }

        /// <summary>
        /// Ignored when the parameter does not exist in the effect or the value is unchanged;
        /// otherwise the raw parameter is updated and HasChanged set.
        /// </summary>
        public Vector4 CurrentValue
        {
            get { return currentValue; }
            set
            {
                if (!CheckForParameterExistance()) return;
                if (currentValue == value) return;
                currentValue = value;
                RawEffectParameter.SetValue(currentValue);

                HasChanged = true;
            }
        }

        protected override void GetCurrentValue()
        {
            currentValue = RawEffectParameter.GetValueVector4();
        }

        /// <summary>
        /// These helpers take and return Vector3, so they carry only X, Y and Z.
        /// </summary>
        private Vector3 GetVector(float[] array)
        {
            return new Vector3(array[0], array[1], array[2]);
        }

        private float[] GetFloatArray(Vector3 vector)
        {
            float[] floats = new float[3];
            floats[0] = vector.X;
            floats[1] = vector.Y;
            floats[2] = vector.Z;
            return floats;
        }
    }
}
