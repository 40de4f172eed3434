/*
 * Wraps one Vector2 effect parameter and caches its value so repeated writes of the same value do
 * not reach the effect.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    class Vector2EffectParameter : BaseEffectParameter
    {
        #region Fields

        Vector2 currentValue;

        #endregion

        #region Constructor

        public Vector2EffectParameter(BaseEffect effect, string parameterName)
            : base(effect, parameterName)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Writes are ignored when the parameter does not exist in the effect or the value is
        /// unchanged; otherwise the value goes to the raw parameter and HasChanged is set.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 CurrentValue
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
            currentValue = RawEffectParameter.GetValueVector2();
        }

        private Vector2 GetVector(float[] array)
        {
            return new Vector2(array[0], array[1]);
        }

        /// <summary>
        /// Allocates three slots for a two-component vector; the third stays 0.
        /// </summary>
        private float[] GetFloatArray(Vector2 vector)
        {
            float[] floats = new float[3];
            floats[0] = vector.X;
            floats[1] = vector.Y;
            return floats;
        }

        #endregion
    }
}
