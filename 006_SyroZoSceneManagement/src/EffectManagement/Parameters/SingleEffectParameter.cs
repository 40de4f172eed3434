using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    /// <summary>
    /// Encapsulates a single effect parameter
    /// </summary>
    public class SingleEffectParameter : BaseEffectParameter
    {
        float currentValue;

        /// <summary>
        /// Initializes a new instance of SingleEffectParameter
        /// </summary>
        /// <param name="effect">Reference to the BaseEffect object</param>
        /// <param name="parameterName">The name of the parameter</param>
        /// <param name="checkForExistance">Check if the parameter exists or not</param>
        public SingleEffectParameter(BaseEffect effect, string parameterName, bool checkForExistance)
            : base(effect, parameterName, checkForExistance)
        {
        }

        /// <summary>
        /// Initializes a new instance of SingleEffectParameter
        /// </summary>
        /// <param name="effect">Reference to the BaseEffect object</param>
        /// <param name="parameterName">The name of the parameter</param>
        public SingleEffectParameter(BaseEffect effect, string parameterName)
            : base(effect, parameterName)
        {
        }

        /// <summary>
        /// Gets or sets the current value of this parameter
        /// </summary>
        public float CurrentValue
        {
            get { return currentValue; }
            set
            {
                // A missing optional parameter ignores writes, so the cached value stays at its
                // default.
                if (!CheckForParameterExistance())
                    return;

                // Skips redundant shader writes and leaves the change flag untouched when the
                // value is the same.
                if (currentValue == value)
                    return;

                currentValue = value;
                RawEffectParameter.SetValue(currentValue);

                HasChanged = true;
            }
        }

        protected override void GetCurrentValue()
        {
            currentValue = RawEffectParameter.GetValueSingle();
        }
    }
}
