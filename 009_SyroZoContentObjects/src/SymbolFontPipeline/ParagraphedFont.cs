using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects.FontPipeline;
using SyroZo.UI;
using SyroZo.Utilities.Core;

namespace SyroZo.ContentObjects.SymbolFontPipeline
{
	/// <summary>
	/// A font for texts with inline symbols (&lt;symbol name="..."/&gt;) whose paragraphs wrap at
	/// word ends to fit the drawing area.
	/// </summary>
	public class ParagraphedFont : IGraphicalFont
	{
		const string symbolNodeName = "symbol";
		const string nameAttribute = "name";

		Font font;
		SymbolFontData symbols;

		/// <summary>
		/// Draws the text with a font and the symbols with a symbol font.
		/// </summary>
		public ParagraphedFont(Font font, SymbolFontData symbols)
		{
			this.font = font;
			this.symbols = symbols;
		}

		/// <summary>
		/// The size of the unwrapped text: its widest line, and one line spacing per line.
		/// </summary>
		public Size MeasureText(string text)
		{
			return Measure(Layout(text, float.MaxValue));
		}

		/// <summary>
		/// Draws the text wrapped to the area's width, placed by the layout's alignments (scaled
		/// down to fit unless NoClip). Symbols keep only the alpha of the color if the layout says so.
		/// </summary>
		public void Draw(string text, RectangleF drawingArea, Vector2 scale, Color color, TextLayoutInfo layoutInfo, ISpriteBatch spriteBatch)
		{
			List<List<Piece>> lines = Layout(text, drawingArea.Width / scale.X);
			scale = Font.FitScale(Measure(lines), drawingArea, scale, layoutInfo);
			Color symbolColor = layoutInfo.SymbolsGetOnlyAlphaFromColor ? new Color(255, 255, 255, color.A) : color;
			float y = drawingArea.Y + Font.Align(layoutInfo.VerticalAlignment, drawingArea.Height, lines.Count * font.LineSpacing * scale.Y, false);
			foreach (List<Piece> line in lines)
			{
				Vector2 position = new Vector2(drawingArea.X + Font.Align(layoutInfo.LineAlignment, drawingArea.Width, Width(line) * scale.X, layoutInfo.IsRightToLeft), y);
				if (layoutInfo.IsRightToLeft)
				{
					line.Reverse();
				}
				foreach (Piece piece in line)
				{
					if (piece.Symbol != null)
					{
						spriteBatch.Draw(symbols.Texture, position, piece.Symbol.Bounds, symbolColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
					}
					else
					{
						font.DrawLine(piece.Text, position, scale, color, layoutInfo, spriteBatch);
					}
					position.X += piece.Width * scale.X;
				}
				y += font.LineSpacing * scale.Y;
			}
		}

		/// <summary>
		/// Splits the text into lines of words, spaces and symbols; a line break in the text starts
		/// a new line, and so does a word or symbol that would make the line wider than the width.
		/// </summary>
		List<List<Piece>> Layout(string text, float width)
		{
			List<List<Piece>> lines = new List<List<Piece>>();
			List<Piece> line = new List<Piece>();
			lines.Add(line);
			ComplexTextParser parser = new ComplexTextParser(text);
			while (parser.Read())
			{
				List<Piece> pieces = new List<Piece>();
				if (parser.NodeType == XmlNodeType.Element && parser.NodeName == symbolNodeName)
				{
					Glyph symbol = symbols[parser.GetAttribute(nameAttribute)];
					pieces.Add(new Piece(null, symbol, symbol.Bounds.Width));
				}
				else if (parser.NodeType == XmlNodeType.Text)
				{
					foreach (string part in Regex.Split(parser.Value, "([ \n])"))
					{
						if (part.Length > 0)
						{
							pieces.Add(new Piece(part, null, font.MeasureLine(part)));
						}
					}
				}
				foreach (Piece piece in pieces)
				{
					bool overflows = piece.Text != " " && line.Count > 0 && Width(line) + piece.Width > width;
					if (piece.Text == "\n" || overflows)
					{
						while (overflows && line.Count > 0 && line[line.Count - 1].Text == " ")
						{
							line.RemoveAt(line.Count - 1);
						}
						line = new List<Piece>();
						lines.Add(line);
					}
					if (piece.Text != "\n")
					{
						line.Add(piece);
					}
				}
			}
			return lines;
		}

		Size Measure(List<List<Piece>> lines)
		{
			float width = 0;
			foreach (List<Piece> line in lines)
			{
				width = Math.Max(width, Width(line));
			}
			return new Size((int)width, lines.Count * font.LineSpacing);
		}

		static float Width(List<Piece> line)
		{
			float width = 0;
			foreach (Piece piece in line)
			{
				width += piece.Width;
			}
			return width;
		}

		/// <summary>
		/// A word, a space or a symbol, with its width.
		/// </summary>
		class Piece
		{
			public Piece(string text, Glyph symbol, float width)
			{
				Text = text;
				Symbol = symbol;
				Width = width;
			}

			public string Text;
			public Glyph Symbol;
			public float Width;
		}
	}
}
