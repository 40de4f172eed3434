using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FreedomQuest.Common.SaveLoad
{
    /// <summary>
    /// A named node of saved data with string attributes and child nodes. A tree of nodes is
    /// stored as XML: each node is a Node element with a Name, holding one Attribute element
    /// (Name, Value) per attribute and then its child nodes in order.
    /// </summary>
    public class SaveDataNode
    {
        private const string nodeElementName = "Node";
        private const string attributeElementName = "Attribute";
        private const string nameAttributeName = "Name";
        private const string valueAttributeName = "Value";

        private string name;
        private Dictionary<string, string> attributes = new Dictionary<string, string>();
        private SaveDataNodeCollection childNodes;

        /// <summary>
        /// Creates an empty node.
        /// </summary>
        public SaveDataNode(string name)
        {
            this.name = name;
            this.childNodes = new SaveDataNodeCollection(this);
        }

        /// <summary>
        /// Gets or sets the name of the node.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets the attributes of the node by name.
        /// </summary>
        public IDictionary<string, string> Attributes
        {
            get { return this.attributes; }
        }

        /// <summary>
        /// Gets the child nodes, in order.
        /// </summary>
        public SaveDataNodeCollection ChildNodes
        {
            get { return this.childNodes; }
        }

        /// <summary>
        /// Adds a new empty child node and returns it.
        /// </summary>
        public SaveDataNode AddChildNode(string name)
        {
            SaveDataNode node = new SaveDataNode(name);
            this.childNodes.Add(node);
            return node;
        }

        /// <summary>
        /// Writes the node and its whole tree to a stream, which stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = false;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                this.Write(writer);
            }
        }

        /// <summary>
        /// Reads a tree written by <see cref="Save"/> from a stream, which stays open.
        /// </summary>
        public static SaveDataNode Load(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CloseInput = false;
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                reader.MoveToContent();
                return Read(reader);
            }
        }

        private void Write(XmlWriter writer)
        {
            writer.WriteStartElement(nodeElementName);
            // A null name or value is written as a missing XML attribute and reads back as null.
            if (this.name != null)
            {
                writer.WriteAttributeString(nameAttributeName, this.name);
            }
            foreach (KeyValuePair<string, string> attribute in this.attributes)
            {
                writer.WriteStartElement(attributeElementName);
                writer.WriteAttributeString(nameAttributeName, attribute.Key);
                if (attribute.Value != null)
                {
                    writer.WriteAttributeString(valueAttributeName, attribute.Value);
                }
                writer.WriteEndElement();
            }
            foreach (SaveDataNode childNode in this.childNodes)
            {
                childNode.Write(writer);
            }
            writer.WriteEndElement();
        }

        private static SaveDataNode Read(XmlReader reader)
        {
            SaveDataNode node = new SaveDataNode(reader.GetAttribute(nameAttributeName));
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return node;
            }
            reader.Read();
            while (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name == attributeElementName)
                {
                    node.attributes[reader.GetAttribute(nameAttributeName)] = reader.GetAttribute(valueAttributeName);
                    reader.Skip();
                }
                else
                {
                    node.childNodes.Add(Read(reader));
                }
            }
            reader.ReadEndElement();
            return node;
        }
    }
}
