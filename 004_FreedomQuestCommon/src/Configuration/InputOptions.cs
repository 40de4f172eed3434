using System.Xml.Serialization;

using SyroZo.Utilities.Configuration;

namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Information about input options.
    /// </summary>
    public class InputOptions
    {
        /// <summary>
        /// The controller to use.
        /// </summary>
        private ControllerTypes controllerToUse;

        /// <summary>
        /// Whether to use vibration if available.
        /// </summary>
        private bool useVibrationIfAvailable = true;

        /// <summary>
        /// Whether to invert the X axis of the camera movement.
        /// </summary>
        private bool invertCameraXAxis;

        /// <summary>
        /// Whether to invert the Y axis of the camera movement.
        /// </summary>
        private bool invertCameraYAxis;

        /// <summary>
        /// The XBOX 360 controller mappings.
        /// </summary>
        private XBXO360ControllerMappings xbox360ControllerMappings = 
            new XBXO360ControllerMappings();

        /// <summary>
        /// Gets or sets the controller to use. This will always be XBOX 360 at them moment.
        /// </summary>
        public ControllerTypes ControllerToUse
        {
            // The value is never assigned in this class, so reads return the enum's default value.
            get
            {
                return this.controllerToUse;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets whether to use vibration (force feedback) if it is supported by the
        /// controller.
        /// </summary>
        public bool UseVibrationIfAvailable
        {
            get
            {
                // Defaults to true, so vibration is on unless turned off.
                return this.useVibrationIfAvailable;
            }
            set
            {
                this.useVibrationIfAvailable = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to invert the X axis of the camera movement.
        /// </summary>
        public bool InvertCameraXAxis
        {
            get
            {
                // Both invert flags default to false, which means the camera is not inverted.
                return this.invertCameraXAxis;
            }
            set
            {
                this.invertCameraXAxis = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to invert the Y axis of the camera movement.
        /// </summary>
        public bool InvertCameraYAxis
        {
            get
            {
                return this.invertCameraYAxis;
            }
            set
            {
                this.invertCameraYAxis = value;
            }
        }

        /// <summary>
        /// Gets the XBOX 360 controller mappings.
        /// </summary>
        public XBXO360ControllerMappings XBox360ControllerMappings
        {
            get
            {
                // This is created with the object and has no setter, so it is never null and
                // always the same instance. Edits made through it reach every XBOX360Controller
                // built from it.
                return this.xbox360ControllerMappings;
            }
        }
    }
}
