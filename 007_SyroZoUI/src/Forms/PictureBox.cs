/*
 * Control with no members of its own beyond the base Control.
 */
using SyroZo.Utilities.Core;

namespace SyroZo.UI.Forms
{
	public class PictureBox : Control
	{
	}
}
