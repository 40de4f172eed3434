using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;

namespace SyroZo.GraphicalUI
{
    /// <summary>
    /// Represents a graphical text box. Renders text at its location.
    /// </summary>
    public class GraphicalTextBox : CollectionControlChild, IAnimatedControl
    {
        private AdvancedUITextSceneNode uiTextSceneNode;
        private ILocalizedContent<IGraphicalFont> font;
        private ILocalizedContent<string> text;
        private Color color = Color.Yellow;
        private Size textAreaSize;
        private bool isBackgroundUI;

        private TextLayoutInfo format = new TextLayoutInfo();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sceneManager"></param>
        public GraphicalTextBox(SceneManager sceneManager)
        {
            // The node starts detached, and only OnContainerChanged puts it under the UI parent,
            // so a control outside a container never draws.
            uiTextSceneNode = new AdvancedUITextSceneNode(sceneManager);
            uiTextSceneNode.RemoveFromParent();
            ContainerChanged += OnContainerChanged;
        }

        /// <summary>
        /// Gets/sets the font.
        /// </summary>
        public ILocalizedContent<IGraphicalFont> Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        /// <summary>
        /// Gets/sets the text.
        /// </summary>
        public ILocalizedContent<string> Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Gets/sets the color of the text.
        /// </summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Gets/sets the text area size.
        /// </summary>
        public Size TextAreaSize
        {
            get
            {
                return textAreaSize;
            }
            set
            {
                textAreaSize = value;
            }
        }

        /// <summary>
        /// Gets/sets the text format.
        /// </summary>
        public TextLayoutInfo Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        /// <summary>
        /// Gets the size of the child control.
        /// </summary>
        public override Size Size
        {
            get
            {
                // Without an explicit text area, the base size is reported rather than the
                // measured text size.
                if (textAreaSize==null)
                {
                    return base.Size;
                }
                return textAreaSize;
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
        /// Updates the rendering info for the control.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since the last update.</param>
        public void Update(float elapsedTime)
        {
            // Visibility goes to the node before the early return. While the control is hidden,
            // its font, text and layout are not pushed.
            uiTextSceneNode.RenderEnabled = IsVisible;
            if (!IsVisible)
            {
                return;
            }

            // Font and text are read from their localized sources on every update, so a language
            // switch appears on the next frame.
            if (font != null)
            {
                uiTextSceneNode.Font = font.Value;
            }
            else
            {
                uiTextSceneNode.Font = null;
            }

            if (text != null)
            {
                uiTextSceneNode.Text = text.Value;
            }
            else
            {
                uiTextSceneNode.Text = null;
            }
            uiTextSceneNode.Format = format;
            // Opacity scales the colour's own alpha here, unlike the picture box. For example,
            // Opacity 0.5 with alpha 200 gives 100. The clamp bounds the result to a byte.
            uiTextSceneNode.Color = new Color(color.R, color.G, color.B, (byte)MathHelper.Clamp(Opacity * color.A, 0, 255));
            uiTextSceneNode.ZOrder = ZOrder.AbsoluteValue;
            // The node's scale must be set before the drawing area is computed, because the area
            // reads it back.
            uiTextSceneNode.Scale = Scale * GlobalScale;
            Size size;
            // With no text area, the box is sized to the measured text, or to the base size while
            // font or text is unset. Measuring uses both font.Value and text.Value.
            if (textAreaSize==null)
            {
                size = (font != null && text != null) ? font.Value.MeasureText(text.Value) : base.Size;
            }
            else
            {
                size = textAreaSize;
            }
            // The unscaled size is multiplied by the node's scale. For example, a 100×20 area at
            // scale (2, 2) becomes a 200×40 rectangle placed at the current location.
            uiTextSceneNode.DrawingArea = new RectangleF(CurrentLocation.X, CurrentLocation.Y, size.Width * uiTextSceneNode.Scale.X, size.Height * uiTextSceneNode.Scale.Y);
            uiTextSceneNode.IsBackgroundUI = isBackgroundUI;
        }

        /// <summary>
        /// Leaving a container detaches the node, and joining one attaches it under the shared UI
        /// parent.
        /// </summary>
        void OnContainerChanged(object sender, EventArgs e)
        {
            if (Container == null)
            {
                uiTextSceneNode.RemoveFromParent();
                return;
            }
            uiTextSceneNode.AddToAllUINodesParent();
        }
    }
}
