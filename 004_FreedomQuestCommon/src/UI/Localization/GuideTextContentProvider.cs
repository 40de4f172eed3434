/*
 * Builds controller-specific guide and usage texts from the string table. A guide id is looked up
 * first under the active controller and then under a shared key. The entry's markup is rewritten
 * so that each control element becomes a symbol element naming the button mapped to that action,
 * and the result is cached. Usage texts put the mapped button symbol before or after an optional
 * string depending on the action. The indexer and GetUsageText return wrapper objects that take
 * this provider and the id.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Configuration;

using SyroZo.UI;
using SyroZo.UI.Localization;
using SyroZo.Utilities;
using SyroZo.ContentObjects.SymbolFontPipeline;

#endregion

namespace FreedomQuest.Common.UI.Localization
{
    /// <summary>
    /// Provides access to localized guide texts.
    /// </summary>
    class GuideTextContentProvider
    {
        #region Constants

        /// <summary>
        /// The name of the control node.
        /// </summary>
        const string controlNodeName = "control";

        /// <summary>
        /// The name of the symbol node.
        /// </summary>
        const string symbolNodeName = "symbol";

        /// <summary>
        /// The name of the name attribute.
        /// </summary>
        const string attributeName = "name";

        #endregion

        private TextContentProvider textContentProvider;
        private GameServices gameServices;

        /// <summary>
        /// Keyed only by guide id, not by controller, so texts built for one controller stay cached
        /// until ClearCache is called.
        /// </summary>
        private Dictionary<string, string> guidTextCache = new Dictionary<string, string>();

        public GuideTextContentProvider(TextContentProvider textContentProvider, GameServices gameServices)
        {
            this.textContentProvider = textContentProvider;
            this.gameServices = gameServices;
        }

        public void ClearCache()
        {
            guidTextCache.Clear();
        }

        public string GetGuideText(string guideTextId)
        {
            if (guidTextCache.ContainsKey(guideTextId) == true)
                return guidTextCache[guideTextId];

            // For controller XBOX360Controller and id "Intro", this looks for
            // "Guides_XBOX360Controller_Intro" and otherwise falls back to
            // "Guides_AllControllers_Intro".
            string guideTextIdToLookFor = "Guides_" + gameServices.InputServices.ControllerToUse + "_" + guideTextId;
            string guideTextIdToLookForIfAbove = "Guides_AllControllers_" + guideTextId;

            string stringTableEntry;

            if (textContentProvider.StringTable.Entries.ContainsKey(guideTextIdToLookFor) == true)
                stringTableEntry = textContentProvider.StringTable.Entries[guideTextIdToLookFor];
            else
                stringTableEntry = textContentProvider.StringTable.Entries[guideTextIdToLookForIfAbove];

            ComplexTextParser parser = new ComplexTextParser(stringTableEntry);
            ComplexTextWriter writer = new ComplexTextWriter();

            while (parser.Read() == true)
            {
                switch (parser.NodeType)
                {
                    case XmlNodeType.Element:
                        // A control element becomes a symbol element whose name is the mapped
                        // button, while symbol elements are copied unchanged. Any other element or
                        // node type is dropped.
                        if (parser.NodeName == controlNodeName)
                        {
                            writer.AddElement(symbolNodeName, GetSymbolForControl(parser.GetAttribute(attributeName)));
                        }
                        else if (parser.NodeName == symbolNodeName)
                        {
                            writer.AddElement(symbolNodeName, parser.GetAttribute(attributeName));
                        }
                        break;

                    case XmlNodeType.Text:
                        writer.AddText(parser.Value);
                        break;
                }
            }

            // Both the found and the fallback text are cached under the plain id.
            string retValue = writer.Text;
            guidTextCache[guideTextId] = retValue;

            return retValue;
        }

        internal string GetUsageTextValue(string usageTextId, GameInputActions key)
        {
            // With a null or empty usage id the result is just the symbol and a space.
            string retValue = "";

            if (string.IsNullOrEmpty(usageTextId) == false)
                retValue = textContentProvider.StringTable.Entries[usageTextId];

            // The two item actions place the symbol after the text and every other action places
            // it before, for example `<symbol name="..."/> Text`.
            if ((key == GameInputActions.PrimaryItemAction) || (key == GameInputActions.SecondaryItemAction))
            {
                retValue += " ";

                retValue += "<symbol name=\"" + GetSymbolForControl(key.ToString()) + "\"/>";
            }
            else
            {
                retValue = "<symbol name=\"" + GetSymbolForControl(key.ToString()) + "\"/>" +
                    " " +
                    retValue;
            }

            return retValue;
        }

        private string GetSymbolForControl(string controlName)
        {
            // Parses the action name without regard to case; an unknown name makes Enum.Parse
            // throw.
            GameInputActions actionToGetKeyFor = (GameInputActions)Enum.Parse(typeof(GameInputActions), controlName, true);

            ControllerTypes controllerType = gameServices.InputServices.ControllerToUse;

            // Only the Xbox 360 controller has a mapping here; any other controller type reaches
            // the exception below.
            if (controllerType == ControllerTypes.XBOX360Controller)
            {
                // The symbol name is the controller type followed by a space and the primary key
                // mapped to the action.
                return "XBOX360Controller " +
                    gameServices.ConfigurationServices.GameOptions.InputOptions.XBox360ControllerMappings.GetMappingsForAction(actionToGetKeyFor).PrimaryKeyName;
            }

            // The message reports the controller type stored in the game options, which is read
            // separately from ControllerToUse in InputServices used above.
            throw new ApplicationException("Unexpected control type: " + gameServices.ConfigurationServices.GameOptions.InputOptions.ControllerToUse);
        }

        public ILocalizedContent<string> this[string guideTextId]
        {
            get
            {
                // Returns a new wrapper on each access instead of the finished string.
                return new GuideText(this, guideTextId);
            }
        }

        internal ILocalizedContent<string> GetUsageText(string usageTextId, GameInputActions key)
        {
            return new UsageGuideText(this, usageTextId, key);
        }
    }
}
