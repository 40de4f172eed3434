/*
 * Wrapper for a float array shader constant that forwards every assignment to the effect.
 */
using System;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    class SingleArrayEffectParameter : BaseEffectParameter
    {
        private Single[] currentValue;
        private readonly int arrayLength;
        #region Initalize
        public SingleArrayEffectParameter(BaseEffect effect, string parameterName, int arrayLength)
            : base(effect, parameterName)
        {
            this.arrayLength = arrayLength;
        }
        #endregion

        #region Properties
        public Single[] CurrentValue
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                // Apart from a missing parameter, no assignment is skipped: even the same array
                // instance is sent again and flagged as changed, so in-place edits reach the
                // effect.
                if (this.CheckForParameterExistance() == false) return;

                this.currentValue = value;
                this.RawEffectParameter.SetValue(this.currentValue);
                this.HasChanged = true;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Nothing is read back, so CurrentValue stays null until first assigned.
        /// </summary>
        protected override void GetCurrentValue()
        {
        }
        #endregion
    }
}
