using SyroZo.UI;
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.Localization
{
    /// <summary>
    /// A font looked up from the provider on every read, so a change of culture takes effect
    /// without rebuilding the control that shows it.
    /// </summary>
    internal class LocalizedFontContent : ILocalizedContent<IGraphicalFont>
    {
        private FontContentProvider fontProvider;
        private string fontName;

        public LocalizedFontContent(FontContentProvider fontProvider, string fontName)
        {
            this.fontProvider = fontProvider;
            this.fontName = fontName;
        }

        public IGraphicalFont Value
        {
            get { return this.fontProvider.GetFont(this.fontName); }
        }
    }
}
