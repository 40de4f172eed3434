using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;
using SyroZo.UI;
using System;

namespace SyroZo.SceneManagement.RenderManagement
{
    public class SimpleImage : IImage
    {
        private RenderServices renderManager;
        private Texture2D texture;
        private Size size;
        private Rectangle effectiveArea;

        public SimpleImage(RenderServices renderManager, Texture2D texture)
        {
            // A null texture is rejected up front because Initialize reads its width and height.
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }

            this.renderManager = renderManager;
            this.texture = texture;

            Initialize();
        }

        #region Properties

        /// <summary>
        /// Gets the image size.
        /// </summary>
        public Size Size
        {
            get
            {
                return this.size;
            }
        }

        /// <summary>
        /// Gets the effective area.
        /// </summary>
        public Rectangle EffectiveArea
        {
            get
            {
                return this.effectiveArea;
            }
        }

        #endregion

        #region Methods

        #region IImage Members

        /// <summary>
        /// Draw to the screen using the given parameters, 
        /// </summary>
        /// <param name="position">Could be center or corner based on the origin.</param>
        /// <param name="origin">The position the image will rotate around, scale based on.</param>
        /// <param name="rotation">The rotation in the range of 0-2PI.</param>
        /// <param name="scale">The scale on both axes, relative to 100% scale.</param>
        /// <param name="sourceRectangle">The part of the texture to draw.</param>
        /// <param name="filterColor">The color filter to pass through before drawing.</param>
        public void Draw(Vector2 position, Vector2 origin, float rotation, Vector2 scale, Rectangle? sourceRectangle, Color filterColor)
        {
            // Drawing a disposed texture is refused with an explicit exception.
            if (this.texture.IsDisposed)
            {
                throw new InvalidOperationException("This UI image node cannot be rendered because the texture assigned to it is disposed.");
            }
            this.renderManager.UIRenderer.DrawImage(this.texture, position, sourceRectangle, filterColor, rotation, origin, scale);
        }

        /// <summary>
        /// Determines if this Image instance is opaque at a given point
        /// </summary>
        public bool IsOpaque(Point point)
        {
            // Every point counts as opaque, so hit tests cover the whole rectangle.
            return true;
        }

        #endregion

        #endregion

        #region Private Methods

        private void Initialize()
        {
            this.size = new Size(this.texture.Width, this.texture.Height);
            CalculateEffectiveArea();
        }
        private void CalculateEffectiveArea()
        {
            // The effective area is always the full texture, anchored at the origin.
            this.effectiveArea = new Rectangle(0, 0, this.size.Width, this.size.Height);
        }

        #endregion
    }
}
