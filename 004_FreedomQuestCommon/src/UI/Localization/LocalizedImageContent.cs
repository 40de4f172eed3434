using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using SyroZo.Utilities.Core;
using SyroZo.UI;
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.Localization
{
    /// <summary>
    /// An image that is local to a game's language.
    /// </summary>
    internal class LocalizedImageContent : ILocalizedContent<IImage>
    {
        /// <summary>
        /// The image provider.
        /// </summary>
        private ImageContentProvider imageProvider;

        /// <summary>
        /// The name of the image.
        /// </summary>
        private string imageName;

        /// <summary>
        /// This will be called when the localized image is initialized.
        /// </summary>
        /// <param name="imageProvider">The image provide.</param>
        /// <param name="imageName">The name og the image.</param>
        public LocalizedImageContent(ImageContentProvider imageProvider, string imageName)
        {
            this.imageProvider = imageProvider;
            this.imageName = imageName;
        }

        #region ILocalizedContent<Image> Members
        /// <summary>
        /// Gets the image.
        /// </summary>
        public IImage Value
        {
            // The image is fetched from the provider on every read and not cached, so the caller
            // always gets whatever the provider returns at that moment.
            get 
            {
                // Return the image.
                return this.imageProvider.GetImage(this.imageName);
            }
        }
        #endregion
    }
}
