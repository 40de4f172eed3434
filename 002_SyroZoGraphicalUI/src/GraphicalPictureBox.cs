using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities.Core;

namespace SyroZo.GraphicalUI
{
    /// <summary>
    /// Represents a graphical picture box. Renders the image from its location.
    /// </summary>
    public class GraphicalPictureBox : CollectionControlChild, IAnimatedControl
    {
        private UIImageSceneNode uiImageSceneNode;
        private ILocalizedContent<IImage> image;
        private bool isBackgroundUI;
        private Color tintColor = Color.White;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sceneManager"></param>
        public GraphicalPictureBox(SceneManager sceneManager)
        {
            // The node is created and then detached at once, so nothing is drawn until the control
            // joins a container. OnContainerChanged attaches it again.
            uiImageSceneNode = new UIImageSceneNode(sceneManager);
            uiImageSceneNode.RemoveFromParent();
            ContainerChanged += OnContainerChanged;
        }

        /// <summary>
        /// The image to render.
        /// </summary>
        public ILocalizedContent<IImage> Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
            }
        }

        /// <summary>
        /// Sets the center of the image, i.e. its pivot.
        /// </summary>
        public Vector2 Center
        {
            get
            {
                return uiImageSceneNode.ImageCenter;
            }
            set
            {
                uiImageSceneNode.ImageCenter = value;
            }
        }

        /// <summary>
        /// Gets/sets the rotation angle of the image, in radians.
        /// </summary>
        public float RotationAngle
        {
            get
            {
                return uiImageSceneNode.RotationAngle;
            }
            set
            {
                uiImageSceneNode.RotationAngle = value;
            }
        }

        /// <summary>
        /// If true, this control overrides the size to zero (otherwise it uses
        /// the image's size).
        /// </summary>
        public bool OverrideSizeToZero { get; set; }

        /// <summary>
        /// Gets the size of the chil control.
        /// </summary>
        public override Size Size
        {
            get
            {
                // The checks run in order: the zero override wins first, then the image's own
                // size, and the base size applies only when there is no image.
                if (OverrideSizeToZero)
                {
                    return Size.Empty;
                }

                if (image == null)
                {
                    return base.Size;
                }
                // This reads the current localized value, so the reported size follows the active
                // image.
                return image.Value.Size;
            }
        }

        /// <summary>
        /// True to make this control a background in-game UI (and be renderered
        /// on the background).
        /// </summary>
        public bool IsBackgroundUI
        {
            get
            {
                return isBackgroundUI;
            }
            set
            {
                isBackgroundUI = value;
            }
        }

        /// <summary>
        /// Sets the tint color of the image.
        /// </summary>
        public Color TintColor
        {
            get
            {
                return tintColor;
            }
            set
            {
                tintColor = value;
            }
        }

        /// <summary>
        /// Updates the rendering info for the control.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since the last update.</param>
        public void Update(float elapsedTime)
        {
            // RenderEnabled is set before the early return so a hidden control stops drawing. The
            // other node properties keep their last values until the control is visible again.
            uiImageSceneNode.RenderEnabled = IsVisible;
            if (!IsVisible)
            {
                return;
            }

            // The localized image is read on every update, so a change of the localized value
            // reaches the node without setting Image again.
            if (image != null)
            {
                uiImageSceneNode.Image = image.Value;
            }
            else
            {
                uiImageSceneNode.Image = null;
            }
            // Opacity becomes the alpha byte and the tint's own alpha is not used. For example,
            // Opacity 0.5 gives 127.5, stored as 127. The clamp keeps opacity values outside 0..1
            // inside the byte range.
            uiImageSceneNode.FilterColor = new Color(tintColor.R, tintColor.G, tintColor.B, (byte)MathHelper.Clamp(Opacity * 255.0f, 0, 255));
            uiImageSceneNode.ZOrder = ZOrder.AbsoluteValue;
            // The local scale is multiplied by the global scale. For example, 2 × 0.5 gives a
            // drawn scale of 1.
            uiImageSceneNode.Scale = Scale * GlobalScale;
            uiImageSceneNode.Location = CurrentLocation;
            uiImageSceneNode.IsBackgroundUI = isBackgroundUI;
        }

        /// <summary>
        /// Leaving a container detaches the node so it stops drawing. Joining any container
        /// attaches it under the shared UI parent.
        /// </summary>
        void OnContainerChanged(object sender, EventArgs e)
        {
            if (Container == null)
            {
                uiImageSceneNode.RemoveFromParent();
                return;
            }
            uiImageSceneNode.AddToAllUINodesParent();
        }
    }
}
