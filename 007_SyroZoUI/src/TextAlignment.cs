namespace SyroZo.UI
{
	/// <summary>
	/// Describes the alignment of something.
	/// </summary>
	public enum TextAlignment
	{
		/// <summary>
		/// Means the text is drawed centered.
		/// </summary>
		Center = 0,

		/// <summary>
		/// Means the text is drawed far from near point it should.
		/// </summary>
		Far = 1,

		/// <summary>
		/// Means the text is drawed near the point it should.
		/// </summary>
		Near = 2
	}
}
