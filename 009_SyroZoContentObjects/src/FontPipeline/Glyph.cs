using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.FontPipeline
{
	/// <summary>
	/// A named rectangle of a font's art: a character of a Font, or a symbol of a symbol font.
	/// </summary>
	public class Glyph
	{
		/// <summary>
		/// The character (for a Font) or the symbol name.
		/// </summary>
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary>
		/// Where the glyph lies in the art; its width is how far it moves the pen.
		/// </summary>
		public Rectangle Bounds { get; set; }
	}
}
