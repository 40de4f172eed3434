/*
 * Typed wrapper for a boolean shader constant that caches the last value and writes to the effect
 * only when it changes.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    public class BooleanEffectParameter : BaseEffectParameter
    {
        #region Fields
        private Boolean currentValue;
        #endregion

        #region Initalize
        public BooleanEffectParameter(BaseEffect effect, string parameterName)
            : base(effect, parameterName)
        {
        }
        #endregion

        #region Properties
        public Boolean CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                // Returns early when the effect lacks the parameter; equal values are skipped too,
                // so HasChanged is raised only for real changes. GetCurrentValue() reloads the
                // cache from the effect.
                if (!CheckForParameterExistance()) return;

                if (currentValue == value) return;

                currentValue = value;
                RawEffectParameter.SetValue(currentValue);
                HasChanged = true;
            }
        }
        #endregion

        #region Overrides
        protected override void GetCurrentValue()
        {
            currentValue = RawEffectParameter.GetValueBoolean();
        }
        #endregion
    }
}
