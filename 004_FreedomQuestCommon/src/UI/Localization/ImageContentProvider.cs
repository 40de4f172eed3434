/*
 * Supplies localized UI images and caches one dictionary of loaded images per culture. The
 * CurrentCultureName setter switches the active cache, creating an empty one the first time a
 * culture is seen, and it must be set before GetImage runs. On a cache miss, GetImage loads the
 * culture-specific asset or falls back to the neutral one, wraps it in a SimpleImage and stores
 * it. The indexer returns LocalizedImageContent wrappers that hold this provider and the content
 * name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.Utilities.ContentManagement;
using SyroZo.SceneManagement;
using SyroZo.UI.Localization;
using SyroZo.SceneManagement.RenderManagement;
using System.IO;

namespace FreedomQuest.Common.UI.Localization
{
    class ImageContentProvider : ILocalizedContentProvider<IImage>
    {
		SceneManager sceneManager;
        IContentManager content;

        string currentCultureName;

        /// <summary>
        /// Maps culture name to image name to loaded image. Switching back to a culture reuses the
        /// images already loaded for it.
        /// </summary>
        Dictionary<String, Dictionary<String, IImage>> images = new Dictionary<string, Dictionary<string, IImage>>();
        /// <summary>
        /// Stays null until CurrentCultureName is first set, so an earlier GetImage call throws.
        /// </summary>
        Dictionary<String, IImage> currentCultureImages;

        public ImageContentProvider(SceneManager sceneManager, IContentManager content)
        {
			this.sceneManager = sceneManager;
            this.content = content;
        }
        public IImage GetImage(string imageName)
        {
            IImage image = null;
            this.currentCultureImages.TryGetValue(imageName, out image);

            if (image == null)
            {
                string imageFileName = ImageContentProvider.GetImageFileName(imageName, this.currentCultureName);
                // A missing culture-specific asset falls back to the unsuffixed neutral asset.
                if (this.content.AssetFileExists(imageFileName) == false)
                {
                    imageFileName = ImageContentProvider.GetImageFileName(imageName, "neutral");
                }

                Texture2D texture = null;
                try
                {
                    texture = this.content.Load<Texture2D>(imageFileName);
                }
                catch (FileNotFoundException)
                {
                    // Only a missing file is rewrapped with both names in the message. Other load
                    // errors pass through unchanged.
                    throw new FileNotFoundException("There is no image file with the name '" + imageName + "' for culture '" + this.currentCultureName + "' or neutral culture.");
                }
                image = new SimpleImage(this.sceneManager.RenderServices, texture);
                // The image is cached under its image name in the current culture's cache, so a
                // neutral fallback is also reused for that culture.
                this.currentCultureImages[imageName] = image;
            }

            return image;
        }

        public String CurrentCultureName
        {
            get { return this.currentCultureName; }
            set
            {
                this.currentCultureName = value;
                this.GetCurrentCultureImages();
            }
        }
        public ILocalizedContent<IImage> this[String contentName]
        {
            get
            {
                return new LocalizedImageContent(this,contentName);
            }
        }

        private void GetCurrentCultureImages()
        {
            this.currentCultureImages = null;
            // TryGetValue sets the field to null on a miss, which the next check turns into a new,
            // registered cache.
            this.images.TryGetValue(this.currentCultureName, out this.currentCultureImages);
            if (this.currentCultureImages == null)
            {
                this.currentCultureImages = new Dictionary<String, IImage>();
                this.images[this.currentCultureName] = this.currentCultureImages;
            }
        }

        private static String GetImageFileName(String imageName, String cultureName)
        {
            // The comparison ignores case, so "Neutral" also maps to no suffix. For example,
            // "Extras/AwardUnlocked" with culture "fr-FR" becomes "UI/Extras/AwardUnlocked-fr-FR".
            if (String.Compare(cultureName, "neutral", true)==0)
                return "UI/" + imageName;
            return "UI/" + imageName + "-" + cultureName;
        }
    }
}
