/*
 * Wrapper for a matrix array shader constant; unlike the single-value wrappers it writes on every
 * assignment.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    class MatrixArrayEffectParameter : BaseEffectParameter
    {
        private Matrix[] currentValue;
        private readonly int arrayLength;
        #region Initalize
        public MatrixArrayEffectParameter(BaseEffect effect, string parameterName, int arrayLength)
            : base(effect, parameterName)
        {
            this.arrayLength = arrayLength;
        }
        #endregion

        #region Properties
        public Matrix[] CurrentValue
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                // No equality check: the array is sent and HasChanged set each time, so an array
                // refilled in place and assigned again still reaches the effect.
                if (this.CheckForParameterExistance() == false) return;

                this.currentValue = value;
                this.RawEffectParameter.SetValue(this.currentValue);
                this.HasChanged = true;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Empty, so CurrentValue stays null until it is first assigned.
        /// </summary>
        protected override void GetCurrentValue()
        {
        }
        #endregion
    }
}
