// Stand-in for XNA 3.1: SpriteFont, a bitmap font.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A font whose every character is half a line wide.</summary>
    public sealed class SpriteFont
    {
        /// <summary>Stand-in only: made by BlankArt.</summary>
        internal SpriteFont(int lineSpacing) { LineSpacing = lineSpacing; }

        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        /// <summary>Width of the longest line (LineSpacing/2 per character plus Spacing between characters) by LineSpacing per line.</summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = System.Math.Max(longest, line.TrimEnd('\r').Length);
            float width = longest * LineSpacing / 2f + System.Math.Max(0, longest - 1) * Spacing;
            return new Vector2(width, lines.Length * LineSpacing);
        }
    }
}
