/*
 * Wraps an integer effect parameter and caches its value, so writes that don't change the value
 * never reach the effect.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    class Int32EffectParameter : BaseEffectParameter
    {
        public Int32EffectParameter(BaseEffect effect, String parameterName)
            : base(effect, parameterName)
        {
        }

        int currentValue;
        public int CurrentValue
        {
            get { return currentValue; }
            set
            {
                // Writes are dropped when the parameter is missing or the value is equal;
                // otherwise the effect is updated and HasChanged is set.
                if (!CheckForParameterExistance())
                    return;

                if (currentValue == value)
                    return;

                currentValue = value;
                RawEffectParameter.SetValue(currentValue);
                HasChanged = true;
            }
        }

        protected override void GetCurrentValue()
        {
            currentValue = RawEffectParameter.GetValueInt32();
        }
    }
}
