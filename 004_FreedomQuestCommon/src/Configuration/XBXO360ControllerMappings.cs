/*
 * Supplies the Xbox 360 pad's default controls through the protected FillDefaultMappings override
 * and names the setting group these mappings belong to. Each AddMapping call pairs one game action
 * with a control name taken from XBOX360Controller and an optional second name. Only Back fills
 * that second name.
 */
using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Holds the XBOX 360 controller's mappings: the pad button of each game action.
    /// </summary>
    public class XBXO360ControllerMappings : ControllerMappings
    {
        #region Protected methods

        /// <summary>
        /// Maps every game action key to its default pad button; the directions read the D-pad.
        /// </summary>
        protected override void FillDefaultMappings()
        {
            // All four directions pass the same D-pad name, so these calls alone do not say which
            // way each one reads.
            AddMapping(GameInputActions.Up, XBOX360Controller.XBox360ControllerDPadName, null);
            AddMapping(GameInputActions.Down, XBOX360Controller.XBox360ControllerDPadName, null);
            AddMapping(GameInputActions.Left, XBOX360Controller.XBox360ControllerDPadName, null);
            AddMapping(GameInputActions.Right, XBOX360Controller.XBox360ControllerDPadName, null);
            AddMapping(GameInputActions.Interaction, XBOX360Controller.XBox360ControllerAName, null);
            AddMapping(GameInputActions.PrimaryItemAction, XBOX360Controller.XBox360ControllerXName, null);
            AddMapping(GameInputActions.SecondaryItemAction, XBOX360Controller.XBox360ControllerRightTriggerName, null);
            AddMapping(GameInputActions.BuddySwitch, XBOX360Controller.XBox360ControllerLeftShoulderName, null);
            AddMapping(GameInputActions.Jump, XBOX360Controller.XBox360ControllerRightShoulderName, null);
            AddMapping(GameInputActions.Crouch, XBOX360Controller.XBox360ControllerLeftTriggerName, null);
            AddMapping(GameInputActions.Inventory, XBOX360Controller.XBox360ControllerYName, null);
            AddMapping(GameInputActions.Menu, XBOX360Controller.XBox360ControllerStartName, null);
            // Back is the one action with two pad controls, B and the Back button; every other
            // call passes null as the second control.
            AddMapping(GameInputActions.Back, XBOX360Controller.XBox360ControllerBName, XBOX360Controller.XBox360ControllerBackName);
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// The setting group name.
        /// </summary>
        protected override string SettingGroupName
        {
            // The group name is a fixed string, so every instance reports the same group.
            get { return "XBOX360ControllerMappings"; }
        }

        #endregion
    }
}
