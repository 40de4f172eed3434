using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Services;
using SyroZo.UI;
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.Localization
{
    /// <summary>
    /// Gives the game its localized texts, guide texts, images and fonts, all for one current
    /// culture. The UI content of the disk services is read.
    /// </summary>
    public class LocalizedContentProvider : ILocalizationProvider
    {
        private TextContentProvider textProvider;
        private GuideTextContentProvider guideTextProvider;
        private ImageContentProvider imageProvider;
        private FontContentProvider fontProvider;
        private string currentCultureName;

        /// <summary>
        /// Creates the providers; a culture must be set before any content is read.
        /// </summary>
        public LocalizedContentProvider(GameServices gameServices)
        {
            var sceneManager = gameServices.GraphicsServices.SceneManager;
            var content = gameServices.DiskServices.UIContent;
            this.textProvider = new TextContentProvider(content);
            this.guideTextProvider = new GuideTextContentProvider(this.textProvider, gameServices);
            this.imageProvider = new ImageContentProvider(sceneManager, content);
            this.fontProvider = new FontContentProvider(sceneManager, content);
        }

        /// <summary>
        /// Gets or sets the culture of the content, e.g. "neutral"; setting it loads its string
        /// table.
        /// </summary>
        public string CurrentCultureName
        {
            get { return this.currentCultureName; }
            set
            {
                this.currentCultureName = value;
                this.textProvider.CurrentCultureName = value;
                this.imageProvider.CurrentCultureName = value;
                this.fontProvider.CurrentCultureName = value;
                // Guide texts are cached in the language they were made in.
                this.guideTextProvider.ClearCache();
            }
        }

        /// <summary>
        /// Gets the image of the given name under the UI folder.
        /// </summary>
        public ILocalizedContent<IImage> GetImage(string imageName)
        {
            return this.imageProvider[imageName];
        }

        /// <summary>
        /// Gets the font of the given name under the UI/Fonts folder.
        /// </summary>
        public ILocalizedContent<IGraphicalFont> GetFont(string fontName)
        {
            return this.fontProvider[fontName];
        }

        /// <summary>
        /// Gets the text of the given string table entry.
        /// </summary>
        public ILocalizedContent<string> GetText(string textId)
        {
            return this.textProvider[textId];
        }

        /// <summary>
        /// Gets the guide text of the given id for the controller in use, with its button symbols.
        /// </summary>
        public ILocalizedContent<string> GetGuideText(string guideTextId)
        {
            return this.guideTextProvider[guideTextId];
        }

        /// <summary>
        /// Gets the guide text of a usage: the usage's text with the symbol of the key that does it.
        /// </summary>
        public ILocalizedContent<string> GetUsageText(string usageTextId, GameInputActions key)
        {
            return this.guideTextProvider.GetUsageText(usageTextId, key);
        }
    }
}
