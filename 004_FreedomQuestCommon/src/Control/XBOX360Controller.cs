using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using FreedomQuest.Common.Configuration;

namespace FreedomQuest.Common.Control
{
    /// <summary>
    /// A XBOX360 controller that can be used for moving around and interacting with the game world.
    /// </summary>
    public class XBOX360Controller : IInputDevice
    {
        #region XBOX360 controller key name constants
        /// <summary>
        /// The name of the "A" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerAName = "A";

        /// <summary>
        /// The name of the "B" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerBName = "B";

        /// <summary>
        /// The name of the "X" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerXName = "X";

        /// <summary>
        /// The name of the "Y" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerYName = "Y";

        /// <summary>
        /// The name of the "Back" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerBackName = "Back";

        /// <summary>
        /// The name of the "Start" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerStartName = "Start";

        /// <summary>
        /// The name of the "Guide" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerGuideName = "Guide";

        /// <summary>
        /// The name of the "D-Pad" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerDPadName = "DPad";

        /// <summary>
        /// The name of the "Left Shoulder" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerLeftShoulderName = "LeftShoulder";

        /// <summary>
        /// The name of the "Right Shoulder" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerRightShoulderName = "RightShoulder";

        /// <summary>
        /// The name of the "Left Thumbstick" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerLeftThumbstickName = "LeftThumbstick";

        /// <summary>
        /// The name of the "Right Thumbstick" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerRightThumbstickName = "RightThumbstick";

        /// <summary>
        /// The name of the "Left Trigger" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerLeftTriggerName = "LeftTrigger";

        /// <summary>
        /// The name of the "Right Trigger" key of XBOX360 controllers.
        /// </summary>
        public const string XBox360ControllerRightTriggerName = "RightTrigger";
        #endregion

        /// <summary>
        /// The XBOX360 controller mappings to use.
        /// </summary>
        private XBXO360ControllerMappings mappings;

        /// <summary>
        /// The player index (the index of the XBOX360 controller that is connected).
        /// </summary>
        private PlayerIndex playerIndex;

        /// <summary>
        /// The previous gamepad state.
        /// </summary>
        private GamePadState? previousGamePadState;

        /// <summary>
        /// The current gamepad state.
        /// </summary>
        private GamePadState? currentGamePadState;

        #region Constructor
        /// <summary>
        /// This will be called when the controller is used for the first time.
        /// </summary>
        /// <param name="mappings">The controller mappings.</param>
        /// <param name="playerIndex">
        /// The player index (the XBOX360 controller that is connected).
        /// </param>
        public XBOX360Controller(XBXO360ControllerMappings mappings, PlayerIndex playerIndex)
        {
            // The mappings are kept by reference and looked up on every key query, so later edits
            // to this mappings object affect input straight away.
            this.mappings = mappings;
            this.playerIndex = playerIndex;
        }
        #endregion

        #region IInputDevice Members
        /// <summary>
        /// Gets the gamepad input states.
        /// </summary>
        public void GetState()
        {
            // The old snapshot must be copied before the new one is read. Swapping these two lines
            // would make previous and current the same, and no press would ever be reported.
            this.previousGamePadState = this.currentGamePadState;
            this.currentGamePadState = GamePad.GetState(this.playerIndex);

            // On the first call there is no earlier snapshot, so previous is set equal to current.
            // This way a button already held at start-up is not taken as a transition on the first
            // frame.
            if (!this.previousGamePadState.HasValue)
            {
                this.previousGamePadState = this.currentGamePadState;
            }
        }

        /// <summary>
        /// Whether the specified action key is been pressed.
        /// </summary>
        /// <param name="actionKey">The action key.</param>
        /// <returns>Whether the key is pressed.</returns>
        public bool IsKeyPressed(GameActionKey actionKey)
        {
            // A "press" is reported on the frame the key goes from down to up, that is, on
            // release. GetState must have run at least once before this, or reading Value on the
            // empty nullable throws InvalidOperationException.
            bool isKeyPressedPrimary = this.IsKeyDownPrimary(actionKey, this.previousGamePadState.Value) &&
                                       !this.IsKeyDownPrimary(actionKey, this.currentGamePadState.Value);

            bool isKeyPressedSecondary = this.IsKeyDownSecondary(actionKey, this.previousGamePadState.Value) &&
                                         !this.IsKeyDownSecondary(actionKey, this.currentGamePadState.Value);

            // A release on either the primary or the secondary source counts. If both are released
            // in the same frame, this still gives one true.
            return isKeyPressedPrimary || isKeyPressedSecondary;
        }

        /// <summary>
        /// Whether the specified action key is been pressed..
        /// </summary>
        /// <param name="actionKey">The action key.</param>
        /// <returns>Whether the key is pressed.</returns>
        public bool IsKeyDown(GameActionKey actionKey)
        {
            // A key is down if either source is down in the current snapshot. Nothing here depends
            // on the previous state.
            return this.IsKeyDownPrimary(actionKey, this.currentGamePadState.Value) ||
                   this.IsKeyDownSecondary(actionKey, this.currentGamePadState.Value);
        }

        /// <summary>
        /// Gets the movement stick value.
        /// </summary>
        public Vector2 MovementStick
        {
            get
            {
                // This is the raw left stick vector as returned by XNA, with each axis in -1..1
                // and Y positive upward.
                return this.currentGamePadState.Value.ThumbSticks.Left;
            }
        }

        /// <summary>
        /// Gets the camera stick value.
        /// </summary>
        public Vector2 CameraStick
        {
            get
            {
                return this.currentGamePadState.Value.ThumbSticks.Right;
            }
        }
        #endregion

        /// <summary>
        /// Whether the specified action key is down (is being pressed).
        /// </summary>
        /// <param name="actionKey">The action key.</param>
        /// <param name="gamePadState">The gamepad state (snapshot).</param>
        /// <returns>Whether the key is pressed right now.</returns>
        private bool IsKeyDownPrimary(GameActionKey actionKey, GamePadState gamePadState)
        {
            // Gets the mappings for the key.
            MappedAction action = this.mappings.GetMappingsForAction(ControllerMappings.ConveToInputAction(actionKey));

            // Checks the various action key.
            switch (actionKey)
            {
                // The four unit directions always read the D-pad directly and ignore the mapped
                // PrimaryKeyName.
                case GameActionKey.UnitUp:
                    return gamePadState.DPad.Up == ButtonState.Pressed;

                case GameActionKey.UnitDown:
                    return gamePadState.DPad.Down == ButtonState.Pressed;

                case GameActionKey.UnitLeft:
                    return gamePadState.DPad.Left == ButtonState.Pressed;

                case GameActionKey.UnitRight:
                    return gamePadState.DPad.Right == ButtonState.Pressed;

                // These actions go through the mapping. The mapped name must be one of the
                // constants handled in IsKeyDownByKeyName, or that method throws.
                case GameActionKey.Interaction:
                case GameActionKey.PrimaryItemAction:
                case GameActionKey.SecondaryItemAction:
                case GameActionKey.BuddySwitch:
                case GameActionKey.Jump:
                case GameActionKey.Crouch:
                case GameActionKey.Inventory:
                case GameActionKey.Menu:
                case GameActionKey.Back:
                    // Checks whether the primary XBOX 360 controller key corresponding to the
                    // action key is down.
                    return this.IsKeyDownByKeyName(action.PrimaryKeyName, gamePadState);

                // Any GameActionKey added later must also be added here and in IsKeyDownSecondary,
                // or querying it throws.
                default:
                    throw new ApplicationException("Unexpected action key: " + actionKey);
            }
        }

        /// <summary>
        /// Whether the specified action key is down (is being pressed).
        /// </summary>
        /// <param name="actionKey">The action key.</param>
        /// <param name="gamePadState">The gamepad state (snapshot).</param>
        /// <returns>Whether the key is pressed right now.</returns>
        private bool IsKeyDownSecondary(GameActionKey actionKey, GamePadState gamePadState)
        {
            // Gets the mappings for the key.
            MappedAction action = this.mappings.GetMappingsForAction(ControllerMappings.ConveToInputAction(actionKey));

            // Checks the various action key.
            switch (actionKey)
            {
                // The stick counts as a direction past half deflection. A diagonal such as (0.6,
                // 0.6) reports both UnitUp and UnitRight, while (0.5, 0) reports neither, because
                // the comparison is strict.
                case GameActionKey.UnitUp:
                    // Checks whether the left stick have go enough up.
                    return gamePadState.ThumbSticks.Left.Y > 0.5f;

                case GameActionKey.UnitDown:
                    // Checks whether the left stick have go enough down.
                    return gamePadState.ThumbSticks.Left.Y < -0.5f;

                case GameActionKey.UnitLeft:
                    // Checks whether the left stick have go enough left.
                    return gamePadState.ThumbSticks.Left.X < -0.5f;

                case GameActionKey.UnitRight:
                    // Checks whether the left stick have go enough right.
                    return gamePadState.ThumbSticks.Left.X > 0.5f;

                case GameActionKey.Interaction:
                case GameActionKey.PrimaryItemAction:
                case GameActionKey.SecondaryItemAction:
                case GameActionKey.BuddySwitch:
                case GameActionKey.Jump:
                case GameActionKey.Crouch:
                case GameActionKey.Inventory:
                case GameActionKey.Menu:
                case GameActionKey.Back:
                    // Checks whether the controller supports the action.
                    if (string.IsNullOrEmpty(action.SecondaryKeyName))
                    {
                        // An empty or null secondary name means the action has no second binding.
                        // This returns false rather than throwing.
                        return false;
                    }

                    // Checks whether the secondary xbox 360 controller key corresponding to the
                    // action key is down.
                    return this.IsKeyDownByKeyName(action.SecondaryKeyName, gamePadState);

                default:
                    throw new ApplicationException("Unexpected action key: " + actionKey);
            }
        }

        /// <summary>
        /// Checks whether a given key on the XBOX 360 controller is pressed.
        /// </summary>
        /// <param name="keyName">The name of the key to check for.</param>
        /// <param name="gamePadState">The gamepad state (snapshot).</param>
        /// <returns>Whether or not the key is pressed.</returns>
        private bool IsKeyDownByKeyName(string keyName, GamePadState gamePadState)
        {
            // Returns the key corresponding to the key name.
            switch (keyName)
            {
                // Names are matched exactly and case-sensitively, so "a" is not "A". The Guide and
                // DPad names have no case here, so a mapping that uses them ends in the default
                // branch.
                case XBox360ControllerAName:
                    return gamePadState.Buttons.A == ButtonState.Pressed;

                case XBox360ControllerBName:
                    return gamePadState.Buttons.B == ButtonState.Pressed;

                case XBox360ControllerXName:
                    return gamePadState.Buttons.X == ButtonState.Pressed;

                case XBox360ControllerYName:
                    return gamePadState.Buttons.Y == ButtonState.Pressed;

                case XBox360ControllerBackName:
                    return gamePadState.Buttons.Back == ButtonState.Pressed;

                case XBox360ControllerStartName:
                    return gamePadState.Buttons.Start == ButtonState.Pressed;
                
                case XBox360ControllerLeftShoulderName:
                    return gamePadState.Buttons.LeftShoulder == ButtonState.Pressed;

                case XBox360ControllerRightShoulderName:
                    return gamePadState.Buttons.RightShoulder == ButtonState.Pressed;

                case XBox360ControllerLeftThumbstickName:
                    return gamePadState.Buttons.LeftStick == ButtonState.Pressed;

                case XBox360ControllerRightThumbstickName:
                    return gamePadState.Buttons.RightStick == ButtonState.Pressed;

                case XBox360ControllerLeftTriggerName:
                    // Triggers are analog values in 0..1 and count as down only above half pull.
                    return gamePadState.Triggers.Left > 0.5f;

                case XBox360ControllerRightTriggerName:
                    return gamePadState.Triggers.Right > 0.5f;
                
                default:
                    throw new ApplicationException("Unexpected XBOX360 controller key name: " + keyName);
            }
        }
    }
}
