/*
 * An unlockable award carrying a localized title, description and image.
 */
using SyroZo.UI;
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.Unlockables
{
    public class Award : Unlockable
    {
        public ILocalizedContent<string> Title { get; set; }
        public ILocalizedContent<string> Description { get; set; }
        public ILocalizedContent<IImage> Image { get; set; }
    }
}
