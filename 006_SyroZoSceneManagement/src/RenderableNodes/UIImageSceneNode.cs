namespace SyroZo.SceneManagement.RenderableNodes
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.UI;
    using SyroZo.Utilities.Core;



    /// <summary>
    /// This scene nodes defines the 2D world space position and 
    /// oriengation of UI images.
    /// </summary>
    public class UIImageSceneNode : UISceneNode
    {
        private IImage image;
        private Vector2 location = new Vector2(0, 0);
        private Vector2 imageCenter = new Vector2(0, 0);
        private float rotationAngle = 0;
        private Vector2 scale = new Vector2(1.0f, 1.0f);
        private Rectangle? sourceRectangle = null;
        private Color filterColor = Color.White;



        /// <summary>
        /// Draws an image in 2D screen space through its IImage.
        /// </summary>
        public UIImageSceneNode(SceneManager sceneManager) : base(sceneManager) { }

        public void SetImageCenter()
        {
            // The centre is derived from the image, so one must be assigned first.
            if (this.image == null) {
                throw new System.InvalidOperationException("The Image propety is null.");
            }

            // Centre of the effective area in image pixels, e.g. area (10, 20, 64, 32) gives (42,
            // 36).
            this.imageCenter = new Vector2(image.EffectiveArea.X, image.EffectiveArea.Y);
            // Width and height are halved with integer division, so odd sizes round down.
            this.imageCenter += new Vector2(image.EffectiveArea.Width / 2, image.EffectiveArea.Height / 2);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the image to draw.
        /// </summary>
        public IImage Image
        {
            get { return image; }
            set { image = value; }
        }


        /// <summary>
        /// Gets or sets the location to draw at. A Vector2 indicating the
        /// X and Y location where the center of the image needs to be drawn.
        /// </summary>
        public Vector2 Location
        {
            get { return location; }
            set { location = value; }
        }


        /// <summary>
        /// Gets or sets the center of the image in pixels.
        /// </summary>
        public Vector2 ImageCenter
        {
            get { return imageCenter; }
            set { imageCenter = value; }
        }


        /// <summary>
        /// Gets or sets the amount (in radians) by which to rotate the image, when drawing.
        /// </summary>
        public float RotationAngle
        {
            get { return rotationAngle; }
            set { rotationAngle = value; }
        }


        /// <summary>
        /// Gets or sets the scale factors to apply to the image during drawing. 
        /// </summary>
        public Vector2 Scale
        {
            get { return scale; }
            set { scale = value; }
        }


        /// <summary>
        /// Gets or sets the optional source Rectangle within the texture of to cut out. 
        /// </summary>
        public Rectangle? SourceRectangle
        {
            get { return sourceRectangle; }
            set { sourceRectangle = value; }
        }


        /// <summary>
        /// Gets or sets our desirable color to change the overall color of the image
        /// </summary>
        public Color FilterColor
        {
            get { return filterColor; }
            set { filterColor = value; }
        }
        #endregion



        #region Public Methods

        /// <summary>
        /// Renders the image using the current screen space information. 
        /// This should only be called when not positioning in world space.
        /// </summary>
        /// <param name="renderingSet">The working set being rendered.</param>
        public override int Render(IRenderWorkingSet renderingSet)
        {
            // A node with no image draws nothing and reports zero.
            if (image == null) {
                return 0;
            }

            image.Draw(
                    location,
                    imageCenter,
                    rotationAngle,
                    scale,
                    sourceRectangle,
                    filterColor);

            // Always reports zero regardless of what was drawn.
            return 0;
        }
        #endregion
    }
}
