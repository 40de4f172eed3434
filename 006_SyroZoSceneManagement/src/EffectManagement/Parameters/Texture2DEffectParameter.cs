/*
 * Typed wrapper for a texture shader constant that caches the bound texture and writes to the
 * effect only when it changes.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    public class Texture2DEffectParameter : BaseEffectParameter
    {
        #region Fields
        private Texture2D currentValue;
        #endregion

        #region Initalize
        public Texture2DEffectParameter(BaseEffect effect, string parameterName)
            : base(effect, parameterName)
        {
        }
        #endregion

        #region Properties
        public Texture2D CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                // Returns early when the effect lacks the parameter; assigning the texture already
                // held does nothing, so HasChanged marks real changes only. GetCurrentValue()
                // reloads the cache from the effect.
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
            currentValue = RawEffectParameter.GetValueTexture2D();
        }
        #endregion
    }
}
