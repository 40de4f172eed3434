using FreedomQuest.Common.Services;

namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Holds the keyboard's mappings (which keys are assigned to automatic player properties).
    /// </summary>
    public class KeyboardAndMouseMappings: ControllerMappings 
    {
        #region Protected methods

        /// <summary>
        /// Fills the default mappings.
        /// </summary>
        protected override void FillDefaultMappings()
        {
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// The setting group name.
        /// </summary>
        protected override string SettingGroupName
        {
            // This string is the settings group key; changing it loses mappings stored under the
            // old name.
            get { return "KeyboardAndMouseMappings"; }
        }
        #endregion
    }
}
