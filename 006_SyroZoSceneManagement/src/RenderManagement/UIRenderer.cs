/*
 * Wraps an XNA SpriteBatch for 2D UI drawing, enforcing that Begin() and End() alternate and that
 * DrawImage() runs only between them; Begin() always uses alpha blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects;
using SyroZo.UI;

namespace SyroZo.SceneManagement.RenderManagement
{
    public class UIRenderer
    {
        #region Fields
        XnaSpriteBatch spriteBatch;
        /// <summary>
        /// Static, so the begun state is shared by every UIRenderer: while one instance is between
        /// Begin() and End(), Begin() on another throws.
        /// </summary>
        static bool isBeginCalled;
        #endregion

        #region Properties
        public ISpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// True once the underlying SpriteBatch is missing or disposed; Begin() and End() then
        /// return without touching the batch or the begun flag.
        /// </summary>
        private bool Disposed
        {
            get
            {
                return spriteBatch.SpriteBatch == null
                    || spriteBatch.SpriteBatch.IsDisposed;
            }
        }
        #endregion

        #region Initalize
        public UIRenderer(GraphicsDevice graphisDevice)
        {
            this.spriteBatch = new XnaSpriteBatch(new SpriteBatch(graphisDevice));
        }
        #endregion

        #region Implementation
        public void Begin()
        {
            if (Disposed) return;
            if (isBeginCalled)
                throw new InvalidOperationException("You tried to begin sprite while already began it.");

            if (spriteBatch != null)
            {
                spriteBatch.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            }
            isBeginCalled = true;
        }

        public void End()
        {
            if (Disposed) return;
            if (!isBeginCalled)
                throw new InvalidOperationException("You tried to end sprite while you didn't begin it.");

            if (spriteBatch != null)
            {
                spriteBatch.SpriteBatch.End();
            }
            isBeginCalled = false;
        }
        #endregion

        public void DrawImage(Texture2D image, Vector2 position, Rectangle? sourceRectangle, Color filterColor,
                float rotation, Vector2 origin, Vector2 scale)
        {
            if (image == null) throw new ArgumentNullException("image");
            // Unlike Begin() and End(), this does not consult Disposed; it draws with no sprite
            // effects at layer depth 0.
            if (isBeginCalled == false)
                throw new InvalidOperationException("UIRenderer.DrawImage() must be called between "
                    + "UIRenderer.Begin() and UIRenderer.End() calls.");
            spriteBatch.Draw(image, position, sourceRectangle, filterColor, rotation, origin, scale, SpriteEffects.None, 0.0f);
        }
    }
}
