using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.Utilities.Core;

namespace SyroZo.ContentObjects.FontPipeline
{
	/// <summary>
	/// A bitmap font read from plain data: one glyph per character, all on the same line height.
	/// Characters without a glyph are skipped.
	/// </summary>
	public class Font : IGraphicalFont
	{
		Dictionary<char, Glyph> glyphsByCharacter;
		Texture2D texture;

		/// <summary>
		/// Creates an empty font, to be filled from data.
		/// </summary>
		public Font()
		{
			Glyphs = new List<Glyph>();
		}

		/// <summary>
		/// The distance from one line to the next, in pixels.
		/// </summary>
		public int LineSpacing { get; set; }

		/// <summary>
		/// The space between two characters, in pixels.
		/// </summary>
		public int Spacing { get; set; }

		/// <summary>
		/// The glyphs, each named by its character.
		/// </summary>
		public List<Glyph> Glyphs { get; set; }

		/// <summary>
		/// The art of the glyphs: plain data carries none, so blank art covering them.
		/// </summary>
		[XmlIgnore]
		public Texture2D Texture
		{
			get { return texture ?? (texture = BlankTexture.Covering(Glyphs.ConvertAll(glyph => glyph.Bounds))); }
		}

		/// <summary>
		/// The size of the text: its widest line, and one line spacing per line.
		/// </summary>
		public Size MeasureText(string text)
		{
			string[] lines = text.Split('\n');
			int width = 0;
			foreach (string line in lines)
			{
				width = Math.Max(width, MeasureLine(line));
			}
			return new Size(width, lines.Length * LineSpacing);
		}

		/// <summary>
		/// Draws the text in the area, line by line, placed by the layout's alignments (scaled down
		/// to fit unless NoClip), with its shadow if it has one.
		/// </summary>
		public void Draw(string text, RectangleF drawingArea, Vector2 scale, Color color, TextLayoutInfo layoutInfo, ISpriteBatch spriteBatch)
		{
			scale = FitScale(MeasureText(text), drawingArea, scale, layoutInfo);
			string[] lines = text.Split('\n');
			float y = drawingArea.Y + Align(layoutInfo.VerticalAlignment, drawingArea.Height, lines.Length * LineSpacing * scale.Y, false);
			foreach (string line in lines)
			{
				float x = drawingArea.X + Align(layoutInfo.LineAlignment, drawingArea.Width, MeasureLine(line) * scale.X, layoutInfo.IsRightToLeft);
				DrawLine(line, new Vector2(x, y), scale, color, layoutInfo, spriteBatch);
				y += LineSpacing * scale.Y;
			}
		}

		/// <summary>
		/// The width of a text without line breaks.
		/// </summary>
		internal int MeasureLine(string line)
		{
			int width = 0;
			int count = 0;
			foreach (char character in line)
			{
				Glyph glyph;
				if (GlyphsByCharacter.TryGetValue(character, out glyph))
				{
					width += glyph.Bounds.Width;
					count++;
				}
			}
			return count == 0 ? 0 : width + (count - 1) * Spacing;
		}

		/// <summary>
		/// Draws a text without line breaks from a position (its last character first when right
		/// to left), with the layout's shadow one pixel below and to the right.
		/// </summary>
		internal void DrawLine(string line, Vector2 position, Vector2 scale, Color color, TextLayoutInfo layoutInfo, ISpriteBatch spriteBatch)
		{
			if (layoutInfo.IsRightToLeft)
			{
				char[] characters = line.ToCharArray();
				Array.Reverse(characters);
				line = new string(characters);
			}
			if (layoutInfo.ShadowColor.HasValue)
			{
				DrawGlyphs(line, position + scale, scale, layoutInfo.ShadowColor.Value, spriteBatch);
			}
			DrawGlyphs(line, position, scale, color, spriteBatch);
		}

		void DrawGlyphs(string line, Vector2 position, Vector2 scale, Color color, ISpriteBatch spriteBatch)
		{
			foreach (char character in line)
			{
				Glyph glyph;
				if (GlyphsByCharacter.TryGetValue(character, out glyph))
				{
					spriteBatch.Draw(Texture, position, glyph.Bounds, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
					position.X += (glyph.Bounds.Width + Spacing) * scale.X;
				}
			}
		}

		Dictionary<char, Glyph> GlyphsByCharacter
		{
			get
			{
				if (glyphsByCharacter == null)
				{
					glyphsByCharacter = new Dictionary<char, Glyph>();
					foreach (Glyph glyph in Glyphs)
					{
						glyphsByCharacter[glyph.Name[0]] = glyph;
					}
				}
				return glyphsByCharacter;
			}
		}

		/// <summary>
		/// The offset that places a length in the available length: Near at the start (the end
		/// when right to left), Far at the end, Center between.
		/// </summary>
		internal static float Align(TextAlignment alignment, float available, float used, bool rightToLeft)
		{
			if (alignment == TextAlignment.Center)
			{
				return (available - used) / 2;
			}
			return (alignment == TextAlignment.Far) != rightToLeft ? available - used : 0;
		}

		/// <summary>
		/// The scale, shrunk evenly so the size fits the area unless the layout says NoClip.
		/// </summary>
		internal static Vector2 FitScale(Size size, RectangleF area, Vector2 scale, TextLayoutInfo layoutInfo)
		{
			float factor = 1;
			if (!layoutInfo.NoClip)
			{
				if (size.Width * scale.X > area.Width)
				{
					factor = area.Width / (size.Width * scale.X);
				}
				if (size.Height * scale.Y * factor > area.Height)
				{
					factor = area.Height / (size.Height * scale.Y);
				}
			}
			return scale * factor;
		}
	}
}
