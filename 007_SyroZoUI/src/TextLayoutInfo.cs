using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.UI
{
	/// <summary>
	/// Contains information about how the text layout should be.
	/// </summary>
	public class TextLayoutInfo
	{
		private bool isRightToLeft;

		private TextAlignment verticalAlignment;
		private TextAlignment lineAlignment;

		/// <summary>
		/// If noClip is true, the text will always be full size. Otherwise it may get smaller and on the manner for it to better fit.
		/// </summary>
		private bool noClip = true;

		/// <summary>
		/// Shadow color of draw. This is the color of drawed shadow. If it's null, the text is drawed without shadow.
		/// </summary>
		private Color? shadowColor = null;

		private bool symbolsGetOnlyAlphaFromColor = true;

		/// <summary>
		/// Set by any property setter that changes a value. SetData does not set it.
		/// </summary>
		private bool changed;

		#region Public Properties

		/// <summary>
		/// If it's true, the text is drawed from right to left.
		/// </summary>
		public bool IsRightToLeft
		{
			get
			{
				return isRightToLeft;
			}
			set
			{
				if (isRightToLeft == value)
					return;
				isRightToLeft = value;
				changed = true;
			}
		}

		/// <summary>
		/// Alignment type for the whole text block.
		/// </summary>
		public TextAlignment VerticalAlignment
		{
			get
			{
				return verticalAlignment;
			}
			set
			{
				if (verticalAlignment == value)
					return;
				verticalAlignment = value;
				changed = true;
			}
		}

		/// <summary>
		/// Alignment type for every line of text.
		/// </summary>
		public TextAlignment LineAlignment
		{
			get
			{
				return lineAlignment;
			}
			set
			{
				if (lineAlignment == value)
					return;
				lineAlignment = value;
				changed = true;
			}
		}

		/// <summary>
		/// If true, the text will always be full size. Otherwise it may get smaller and on the manner for it to better fit.
		/// </summary>
		public bool NoClip
		{
			get
			{
				return noClip;
			}
			set
			{
				if (noClip == value)
					return;
				noClip = value;
				changed = true;
			}
		}

		/// <summary>
		/// Shadow color of draw. This is the color of drawn shadow. If it's null, the text is drawn without shadow.
		/// </summary>
		public Color? ShadowColor
		{
			get
			{
				return shadowColor;
			}
			set
			{
				if (shadowColor == value)
					return;

				shadowColor = value;
				changed = true;
			}
		}

		/// <summary>
		/// Should symbols (SpriteFonts) get only Alpha from input color?
		/// </summary>
		public bool SymbolsGetOnlyAlphaFromColor
		{
			get
			{
				return symbolsGetOnlyAlphaFromColor;
			}
			set
			{
				if (symbolsGetOnlyAlphaFromColor == value)
					return;

				symbolsGetOnlyAlphaFromColor = value;
				changed = true;
			}
		}

		/// <summary>
		/// Stays true until ResetChanged is called, so consumers can cache layout between draws.
		/// </summary>
		public bool Changed
		{
			get
			{
				return changed;
			}
		}
		#endregion

		#region Private & Internal Methods
		public void ResetChanged()
		{
			changed = false;
		}

		/// <summary>
		/// Compares field values, while Equals and GetHashCode keep reference identity. Null
		/// operands throw.
		/// </summary>
		public static bool operator ==(TextLayoutInfo layout1, TextLayoutInfo layout2)
		{
			return layout1.isRightToLeft == layout2.isRightToLeft &&
				layout1.lineAlignment == layout2.lineAlignment &&
				layout1.noClip == layout2.noClip &&
				layout1.shadowColor == layout2.shadowColor &&
				layout1.symbolsGetOnlyAlphaFromColor == layout2.symbolsGetOnlyAlphaFromColor &&
				layout1.verticalAlignment == layout2.verticalAlignment;
		}
		public static bool operator !=(TextLayoutInfo layout1, TextLayoutInfo layout2)
		{
			return layout1.isRightToLeft != layout2.isRightToLeft ||
				layout1.lineAlignment != layout2.lineAlignment ||
				layout1.noClip != layout2.noClip ||
				layout1.shadowColor != layout2.shadowColor ||
				layout1.symbolsGetOnlyAlphaFromColor != layout2.symbolsGetOnlyAlphaFromColor ||
				layout1.verticalAlignment != layout2.verticalAlignment;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		/// <summary>
		/// Copies all values without raising Changed.
		/// </summary>
		public void SetData(TextLayoutInfo layoutInfo)
		{
			isRightToLeft = layoutInfo.isRightToLeft;
			lineAlignment = layoutInfo.lineAlignment;
			noClip = layoutInfo.noClip;
			shadowColor = layoutInfo.shadowColor;
			symbolsGetOnlyAlphaFromColor = layoutInfo.symbolsGetOnlyAlphaFromColor;
			verticalAlignment = layoutInfo.verticalAlignment;
		}
		#endregion
	}
}
