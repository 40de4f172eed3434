using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FreedomQuest.Common.UI.Localization
{
    /// <summary>
    /// The texts of one culture by id. In a file, each text is an Entry element whose Key
    /// attribute is the id, e.g. &lt;Entry Key="StartGame"&gt;Start game&lt;/Entry&gt;.
    /// </summary>
    public class StringTable : IXmlSerializable
    {
        private Dictionary<string, string> entries = new Dictionary<string, string>();

        /// <summary>
        /// Gets the texts by id.
        /// </summary>
        public IDictionary<string, string> Entries
        {
            get { return this.entries; }
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
            {
                return;
            }
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                string key = reader.GetAttribute("Key");
                this.entries[key] = reader.ReadElementContentAsString();
            }
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<string, string> entry in this.entries)
            {
                writer.WriteStartElement("Entry");
                writer.WriteAttributeString("Key", entry.Key);
                writer.WriteString(entry.Value);
                writer.WriteEndElement();
            }
        }
    }
}
