using System.Text;
using System.Xml;

namespace SyroZo.ContentObjects.SymbolFontPipeline
{
	/// <summary>
	/// Builds a text with inline elements, as ComplexTextParser reads it.
	/// </summary>
	public class ComplexTextWriter
	{
		StringBuilder text = new StringBuilder();
		XmlWriter writer;

		/// <summary>
		/// Starts an empty text.
		/// </summary>
		public ComplexTextWriter()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			writer = XmlWriter.Create(text, settings);
		}

		/// <summary>
		/// Adds an element with its name attribute, e.g. &lt;symbol name="A"/&gt;.
		/// </summary>
		public void AddElement(string elementName, string name)
		{
			writer.WriteStartElement(elementName);
			writer.WriteAttributeString("name", name);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Adds plain text.
		/// </summary>
		public void AddText(string text)
		{
			writer.WriteString(text);
		}

		/// <summary>
		/// The text written so far.
		/// </summary>
		public string Text
		{
			get
			{
				writer.Flush();
				return text.ToString();
			}
		}
	}
}
