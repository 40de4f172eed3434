/*
 * Supplies localized text per culture. Setting the culture name makes that culture's string table
 * current, loading it through the content manager or reusing a cached copy keyed by culture name.
 * The indexer does no lookup itself: it returns a LocalizedTextContent bound to this provider and
 * the content name.
 */
using System.Collections.Generic;
using System.IO;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Configuration;
using SyroZo.Utilities.ContentManagement;
using SyroZo.UI.Forms;

namespace FreedomQuest.Common.UI.Localization
{
    internal class TextContentProvider : ILocalizedContentProvider<string>
    {
        IContentManager content;

        Dictionary<string, StringTable> stringTables = new Dictionary<string, StringTable>();
        StringTable currnetCultureStringTable;
        public StringTable StringTable { get { return currnetCultureStringTable; } }

        string currentCultureName;
        public string CurrentCultureName
        {
            get { return currentCultureName; }
            set
            {
                currentCultureName = value;
                LoadStringTable();
            }
        }

        public ILocalizedContent<string> this[string contentName]
        {
            get
            {
                return new LocalizedTextContent(this, contentName);
            }
        }

        public TextContentProvider(IContentManager content)
        {
            this.content = content;
        }

        private void LoadStringTable()
        {
            currnetCultureStringTable = null;
            string tablePath = @"String Tables/" + currentCultureName;
            // Each culture's table is loaded at most once. If the load fails, a
            // FileNotFoundException naming the culture is thrown and nothing is cached; the
            // culture name stays set, StringTable stays null, and setting that culture again
            // retries the load.
            if (!stringTables.TryGetValue(currentCultureName, out currnetCultureStringTable))
            {
                try
                {
                    currnetCultureStringTable = content.Load<StringTable>(tablePath);
                }
                catch (FileNotFoundException ex)
                {
                    throw new FileNotFoundException("There is no string table for the '" + currentCultureName + "' culture.");
                }
                stringTables[currentCultureName] = currnetCultureStringTable;
            }
        }
    }
}
