#region Using Statements
using SyroZo.UI;
using SyroZo.Utilities.Core;
using SyroZo.ContentObjects.FontPipeline;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
#endregion

namespace SyroZo.SceneManagement.RenderableNodes
{
    /// <summary>
    /// This UI node will display the given string using the given font.
    /// </summary>
    public class UITextSceneNode:UISceneNode
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sceneManager">The scene manager that this UI object belongs to.</param>
        public UITextSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        } 
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/Sets the font to be used in rendering the text.
        /// </summary>
        public Font Font
        {
            get
            {
                return this.font;
            }
            set
            {
                this.font = value;
            }
        }

        /// <summary>
        /// Gets/Sets the text.
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                // A null value is stored as an empty string, so Render can compare against ""
                // without a null check.
                if (value == null)
                    value = "";

                this.text = value;
            }
        }

        /// <summary>
        /// Gets/Sets the location of this text.
        /// </summary>
        public Vector2 Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }

        /// <summary>
        /// Gets/Sets the size of the text area.
        /// </summary>
        public Size TextAreaSize
        {
            get
            {
                return this.textAreaSize;
            }
            set
            {
                this.textAreaSize = value;
            }
        }

        /// <summary>
        /// Gets/Sets the scale to be applied when rendering this text.
        /// </summary>
        public Vector2 Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
            }
        }

        /// <summary>
        /// Gets/Sets the text format.
        /// </summary>
        public TextLayoutInfo Format
        {
            get
            {
                return this.format;
            }
            set
            {
                this.format = value;
            }
        }

        /// <summary>
        /// Gets/Sets the color this text is rendered with.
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
        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Renders this object into the specified working set.
        /// </summary>
        /// <param name="renderingSet">The working set to render this object into.</param>
        /// <returns>The number of polygons rendered.</returns>
        public override int Render(IRenderWorkingSet renderingSet)
        {
            // Nothing is drawn without a font or with empty text, and text never adds to the
            // polygon count.
            if (this.font == null || this.text == "")
                return 0;

            // Without an area size the layout is effectively unbounded, so lines are never clipped
            // or wrapped.
            RectangleF layout = new RectangleF(location.X, location.Y, float.MaxValue, float.MaxValue);
            // This check is only meaningful if Size is a reference type.
            if (this.textAreaSize != null)
            {
                layout.Width = textAreaSize.Width;
                layout.Height = textAreaSize.Height;
            }

            // Lines are split and advanced by hand. Each line moves down by 1.2 times its measured
            // height, truncated: a height of 15 gives an 18-pixel step.
            foreach (string line in text.Split('\n'))
            {
                font.Draw(line, layout, scale, color, this.format, renderingSet.RenderServices.UIRenderer.SpriteBatch);
                // The vertical scale is applied to this line step.
                layout.Y += (int)(this.font.MeasureText(line).Height * scale.Y * 1.2f);
            }

            return 0;
        }
        #endregion

        #region Private Data Members

        /// <summary>
        /// The font.
        /// </summary>
        private Font font;

        /// <summary>
        /// The text to be rendered.
        /// </summary>
        private string text = "";

        /// <summary>
        /// The location to render text at.
        /// </summary>
        private Vector2 location;

        /// <summary>
        /// The size of the text area to format text in.
        /// </summary>
        private Size textAreaSize;

        /// <summary>
        /// The scale to be applied while rendering this text.
        /// </summary>
        private Vector2 scale = new Vector2(1);

        /// <summary>
        /// Text formatting info.
        /// </summary>
        private TextLayoutInfo format = new TextLayoutInfo();

        /// <summary>
        /// The color of the text.
        /// </summary>
        private Color color = Color.Yellow;
        #endregion
    }
}
