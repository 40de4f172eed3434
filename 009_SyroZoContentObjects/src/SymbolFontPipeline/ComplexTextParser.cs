using System.IO;
using System.Xml;

namespace SyroZo.ContentObjects.SymbolFontPipeline
{
	/// <summary>
	/// Reads a text with inline elements, e.g. "Press &lt;symbol name="A"/&gt; to jump", node by
	/// node. All text between elements, spaces included, comes as Text nodes.
	/// </summary>
	public class ComplexTextParser
	{
		XmlReader reader;

		/// <summary>
		/// Starts reading a text.
		/// </summary>
		public ComplexTextParser(string text)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			reader = XmlReader.Create(new StringReader(text), settings);
		}

		/// <summary>
		/// Moves to the next node; false at the end of the text.
		/// </summary>
		public bool Read()
		{
			return reader.Read();
		}

		/// <summary>
		/// The kind of the current node.
		/// </summary>
		public XmlNodeType NodeType
		{
			get
			{
				XmlNodeType nodeType = reader.NodeType;
				return nodeType == XmlNodeType.Whitespace || nodeType == XmlNodeType.SignificantWhitespace ? XmlNodeType.Text : nodeType;
			}
		}

		/// <summary>
		/// The name of the current element.
		/// </summary>
		public string NodeName
		{
			get { return reader.Name; }
		}

		/// <summary>
		/// The text of the current text node.
		/// </summary>
		public string Value
		{
			get { return reader.Value; }
		}

		/// <summary>
		/// An attribute of the current element, null if it has none of that name.
		/// </summary>
		public string GetAttribute(string name)
		{
			return reader.GetAttribute(name);
		}
	}
}
