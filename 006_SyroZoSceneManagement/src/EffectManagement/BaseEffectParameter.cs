using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.EffectManagement
{
    /// <summary>
    /// Provides a base class for all effect parameters
    /// </summary>
    public abstract class BaseEffectParameter
    {
        BaseEffect effect;
        string parameterName;
        /// <summary>
        /// When false, a missing shader parameter is tolerated and writes are silently skipped.
        /// </summary>
        bool checkForExistance;
        bool hasChanged;
        EffectParameter rawEffectParameter;

        /// <summary>
        /// Initializes a new instance of EffectParameter class
        /// </summary>
        /// <param name="effect">Reference to the BaseEffect object</param>
        /// <param name="parameterName">The name of the parameter</param>
        public BaseEffectParameter(BaseEffect effect, string parameterName)
            : this(effect, parameterName, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of EffectParameter class
        /// </summary>
        /// <param name="effect">Reference to the BaseEffect object</param>
        /// <param name="parameterName">The name of the parameter</param>
        /// <param name="checkForExistance">Check if the parameter exists or not</param>
        public BaseEffectParameter(BaseEffect effect, string parameterName, bool checkForExistance)
        {
            this.effect = effect;
            this.parameterName = parameterName;
            this.checkForExistance = checkForExistance;

            // The lookup happens once here; a missing parameter leaves the raw parameter null for
            // the object's whole lifetime.
            GetRawParameter();

            this.effect.RegisterParameter(this);
            // Each time the effect begins, the cached value is reloaded from the shader and the
            // change flag is cleared.
            this.effect.EffectBegun += OnEffectBegun;
        }

        /// <summary>
        /// Gets a value indicating whether the current parameter value has been changed or not
        /// </summary>
        public bool HasChanged
        {
            get { return hasChanged; }
            protected set { hasChanged = value; }
        }

        /// <summary>
        /// Gets a reference to the raw effect parameter
        /// </summary>
        protected EffectParameter RawEffectParameter
        {
            get { return rawEffectParameter; }
        }


        /// <summary>
        /// Check the existance of the raw parameter
        /// </summary>
        /// <returns>Whether the raw parameter exists; throws if it is missing and existance has to be checked</returns>
        protected bool CheckForParameterExistance()
        {
            if (rawEffectParameter == null)
            {
                if (!checkForExistance)
                    return false;
                // Thrown only for a missing parameter whose existence was requested.
                throw new ApplicationException("The effect '" + effect.Name + "' does not have a parameter with name '" + parameterName + "'.");
            }
            return true;
        }

        /// <summary>
        /// Encapsulates the raw effect parameter based on the its name
        /// </summary>
        private void GetRawParameter()
        {
            rawEffectParameter = effect.RawEffect.Parameters[parameterName];
        }

        /// <summary>
        /// Called when the effect begins
        /// </summary>
        /// <param name="sender">reference to the involved objects</param>
        /// <param name="e">Contains event data</param>
        void OnEffectBegun(object sender, EventArgs e)
        {
            // Skips parameters the shader does not have.
            if (rawEffectParameter == null)
                return;

            GetCurrentValue();
            hasChanged = false;
        }

        /// <summary>
        /// Derived classes should implement this method 
        /// </summary>
        protected abstract void GetCurrentValue();
    }
}
