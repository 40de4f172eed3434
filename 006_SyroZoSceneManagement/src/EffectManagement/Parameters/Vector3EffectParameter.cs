/*
 * Wraps one Vector3 effect parameter and caches its value so repeated writes of the same value do
 * not reach the effect.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    class Vector3EffectParameter : BaseEffectParameter
    {
        #region Fields

        Vector3 currentValue;

        #endregion

        #region Constructor

        public Vector3EffectParameter(BaseEffect effect, string parameterName)
            : base(effect, parameterName)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Writes are ignored when the parameter does not exist in the effect or the value is
        /// unchanged; otherwise the value goes to the raw parameter and HasChanged is set.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 CurrentValue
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


        #endregion

        #region Private Methods
        
        /// <summary>
        /// Refreshes the cache from the effect, replacing whatever the setter stored.
        /// </summary>
        protected override void GetCurrentValue()
        {
            currentValue = RawEffectParameter.GetValueVector3();
        }

        private Vector3 GetVector(float[] array)
        {
            return new Vector3(array[0], array[1], array[2]);
        }

        /// <summary>
        /// Lays out X, Y and Z in that order, the same order GetVector reads them back.
        /// </summary>
        private float[] GetFloatArray(Vector3 vector)
        {
            float[] floats = new float[3];
            floats[0] = vector.X;
            floats[1] = vector.Y;
            floats[2] = vector.Z;
            return floats;
        }

        #endregion
    }
}
