using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects.FontPipeline;

namespace SyroZo.ContentObjects.SymbolFontPipeline
{
	/// <summary>
	/// Pictures (controller buttons and the like) that texts show inline by name.
	/// </summary>
	public class SymbolFontData
	{
		Texture2D texture;

		/// <summary>
		/// Creates an empty symbol font, to be filled from data.
		/// </summary>
		public SymbolFontData()
		{
			Symbols = new List<Glyph>();
		}

		/// <summary>
		/// The symbols, each with its name.
		/// </summary>
		public List<Glyph> Symbols { get; set; }

		/// <summary>
		/// The art of the symbols: plain data carries none, so blank art covering them.
		/// </summary>
		[XmlIgnore]
		public Texture2D Texture
		{
			get { return texture ?? (texture = BlankTexture.Covering(Symbols.ConvertAll(symbol => symbol.Bounds))); }
		}

		/// <summary>
		/// The symbol of a name; throws KeyNotFoundException if there is none.
		/// </summary>
		internal Glyph this[string name]
		{
			get
			{
				Glyph symbol = Symbols.Find(item => item.Name == name);
				if (symbol == null)
				{
					throw new KeyNotFoundException("There is no symbol named '" + name + "'.");
				}
				return symbol;
			}
		}
	}
}
