/*
 * Resolves the text shown for one dialog choice. The constructor prefers the short text id. If
 * that id is absent, or its text resolves to an empty value at construction time, the constructor
 * uses TextId instead and throws ArgumentException when TextId is missing. A choice whose short
 * text is non-empty therefore needs no TextId.
 */
using System;

using FreedomQuest.Common.UI.Localization;
using SyroZo.UI.Localization;
using Tools.GameTypes.Story.StoryActions;

namespace FreedomQuest.Common.Story
{
    public class DialogChoice
    {
        #region Fields

        private ILocalizedContent<string> text;
        #endregion

        #region Construction and Initialization

        public DialogChoice(DialogProperties dialogProperties, LocalizedContentProvider contentProvider)
        {
            if(!string.IsNullOrEmpty(dialogProperties.ShortTextId)) {
                this.text = contentProvider.GetText(dialogProperties.ShortTextId);
                // The value is checked only once, here; if what the short text resolves to changes
                // later, the fallback is not triggered.
                if (string.IsNullOrEmpty(this.text.Value)) {
                    if (string.IsNullOrEmpty(dialogProperties.TextId)) {
                        throw new ArgumentException("The dialog properties should at least have a TextId.", "dilaogProperties");
                    } else {
                        this.text = contentProvider.GetText(dialogProperties.TextId);
                    }
                }
            } else {
                if (string.IsNullOrEmpty(dialogProperties.TextId)) {
                    throw new ArgumentException("The dialog properties should at least have a TextId.", "dilaogProperties");
                } else {
                    this.text = contentProvider.GetText(dialogProperties.TextId);
                }
            }        
            
        }
        #endregion

        #region Public Properties

        public ILocalizedContent<string> Text
        {
            get { return this.text; }
        }
        #endregion


    }
}
