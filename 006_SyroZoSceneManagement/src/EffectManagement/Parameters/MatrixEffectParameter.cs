/*
 * Holds a matrix value for one named effect parameter. It writes the value to the underlying
 * effect parameter as soon as it is assigned and then marks the parameter as changed.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    public class MatrixEffectParameter: BaseEffectParameter
    {
        private Matrix currentValue;

        public MatrixEffectParameter(BaseEffect effect, string parameterName)
            : base(effect, parameterName)
        {
        }

        public Matrix CurrentValue
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                // If the effect has no such parameter, the assignment is ignored and the cached
                // value stays as it was.
                if (!this.CheckForParameterExistance())
                {
                    return;
                }

                this.currentValue = value;
                this.RawEffectParameter.SetValue(this.currentValue);
                this.HasChanged = true;
            }
        }

        protected override void GetCurrentValue()
        {
        }
    }
}
