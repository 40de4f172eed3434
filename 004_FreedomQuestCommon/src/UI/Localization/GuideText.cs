/*
 * Wraps a guide text id as localized content. Value asks the provider for the text on every read,
 * so it always follows what the provider currently returns.
 */
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.Localization
{
    class GuideText : ILocalizedContent<string>
    {
        public GuideText(GuideTextContentProvider guideTextProvider, string guideTextId)
        {
            this.guideTextProvider = guideTextProvider;
            this.guideTextId = guideTextId;
        }

        public string Value
        {
            get
            {
                return this.guideTextProvider.GetGuideText(this.guideTextId);
            }
        }

        GuideTextContentProvider guideTextProvider;
        string guideTextId;
    }
}
