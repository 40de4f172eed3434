/*
 * Draws one connector of the junction board and carries power between its two ends.
 * HallJunctionBoxControl fills ConnectedParts and clears IsOn every frame. During the control's
 * power pass, a lit line turns on any unlit switch it touches. Update then shows the picture only
 * while the line is lit.
 */
namespace FreedomQuest.Episode101.MiniGames
{
    using FreedomQuest.Common.Services;
    using SyroZo.GraphicalUI;
    using SyroZo.UI.Forms;
    using SyroZo.Utilities.Core;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Represents a line which connects the rest of the JunctionParts.
    /// </summary>
    internal class JunctionLine : ICircuitPart
    {
        #region Data Members

        private CollectionControl parent;
        private GameServices gameServices;
        private Vector2 location;
        private float rotationAngle;
        private bool isOn;
        /// <summary>
        /// Always two ends, index 0 and 1, which the control's ConnectLine sets.
        /// </summary>
        private ICircuitPart[] connectedParts = new ICircuitPart[2];
        private GraphicalPictureBox image;

        #endregion

        #region Constructors

        public JunctionLine(GameServices gameServices, CollectionControl parent)
        {
            this.gameServices = gameServices;
            this.parent = parent;
            // The picture must exist first, because the Location and RotationAngle setters write
            // straight into it.
            this.Initialize();
        }

        #endregion

        #region Public Properties

        public Vector2 Location
        {
            get { return this.location; }
            set
            {
                this.location = value;
                this.image.Location = value;
            }
        }

        public float RotationAngle
        {
            get { return this.rotationAngle; }
            set
            {
                this.rotationAngle = value;
                this.image.RotationAngle = value;
            }
        }

        public ICircuitPart[] ConnectedParts
        {
            get { return this.connectedParts; }
        }

        public bool IsOn
        {
            get { return this.isOn; }
            set
            {
                this.isOn = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true only when it turned on at least one switch, which makes the control's loop
        /// run another pass. An unlit line does nothing, and a button at either end is never turned
        /// on from here.
        /// </summary>
        public bool UpdateState()
        {
            if (!this.isOn)
            {
                return false;
            }

            bool result = false;

            for (int i = 0; i < 2; i++)
            {
                if (this.connectedParts[i] != null && this.connectedParts[i] is JunctionSwitch && !this.connectedParts[i].IsOn)
                {
                    this.connectedParts[i].IsOn = true;
                    result = true;
                }
            }

            return result;
        }

        public void Update(float elapsedTime)
        {
            if (this.isOn)
            {
                this.image.Opacity = 1.0f;
            }
            else
            {
                this.image.Opacity = 0.0f;
            }
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            this.image = new GraphicalPictureBox(this.gameServices.GraphicsServices.SceneManager);
            this.image.Image = this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/Line");
            // Sets the pivot to the middle of the left edge, so Location marks one end of the line
            // and rotation turns the line about that end.
            this.image.Center = new Vector2(0, this.image.Image.Value.Size.Height / 2);
            this.image.ZOrder.RelativeValue = 2;
            // The line stays visible until the first Update sets its opacity from IsOn.
            this.image.Opacity = 1;

            this.parent.Children.Add(this.image);
        }

        #endregion
    }
}
