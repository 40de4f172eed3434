/*
 * Wraps one effect parameter that holds an array of Vector4, pushing each assigned array straight
 * to the underlying parameter and flagging the change.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.EffectManagement.Parameters
{
    internal class Vector4ArrayEffectParameter : BaseEffectParameter
    {
        private Vector4[] currentValue;
        private readonly int arrayLength;

        public Vector4ArrayEffectParameter(BaseEffect effect, string parameterName, int arrayLength) 
            : base(effect, parameterName)
        {
            this.arrayLength = arrayLength;
        }             

        public Vector4[] CurrentValue
        {
            get { return this.currentValue; }
            set
            {
                // When the base check fails, the value is dropped and CurrentValue keeps its old
                // array.
                if (!CheckForParameterExistance())
                {
                    return;
                }

                this.currentValue = value;

                this.RawEffectParameter.SetValue(this.currentValue);
                this.HasChanged = true;
            }
        }
        
        /// <summary>
        /// Nothing is read back, so CurrentValue is only the last array assigned, and null before
        /// that.
        /// </summary>
        protected override void GetCurrentValue()
        {
            // No need for getting this.
        }
    }
}
