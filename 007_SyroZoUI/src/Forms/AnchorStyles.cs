/*
 * Vertical anchoring modes that Control.CurrentLocation uses to place a control.
 */
namespace SyroZo.UI.Forms
{
	public enum AnchorStyles
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Center = 3
	}
}
