/*
 * Localized text that is looked up again on every read of Value by asking the guide-text provider
 * for the stored usage id and input action, so it follows whatever the provider returns at that
 * moment rather than a value captured at construction.
 */
using FreedomQuest.Common.Configuration;
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.Localization
{
    internal class UsageGuideText : ILocalizedContent<string>
    {
        #region Fields

        private GuideTextContentProvider contentProvider;
        private string usageTextId;
        private GameInputActions key;
        #endregion

        #region Construction and Initialization

        public UsageGuideText(GuideTextContentProvider contentProvider, string usageTextId, GameInputActions key)
        {
            this.contentProvider = contentProvider;
            this.usageTextId = usageTextId;
            this.key = key;
        }
        #endregion

        #region ILocalizedContent<string> Members

        public string Value
        {
            get { return this.contentProvider.GetUsageTextValue(usageTextId, key); }
        }
        #endregion
    }
}
