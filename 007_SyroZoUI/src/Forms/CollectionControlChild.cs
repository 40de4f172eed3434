/*
 * A control nested in a CollectionControl whose scale, visibility, opacity and screen position are
 * combined with its parent's. Without a parent it falls back to the base Control position and to
 * its form's visibility and opacity.
 */
using System;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace SyroZo.UI.Forms
{
	public class CollectionControlChild : Control
	{
		private CollectionControl parentControl;

		private Vector2 scale = new Vector2(1, 1);

		private bool isVisible = true;
		private float opacity = 1;

		public CollectionControl ParentControl
		{
			get
			{
				return parentControl;
			}
			internal set
			{
				parentControl = value;
			}
		}

		public override Vector2 Location
		{
			get
			{
				return base.Location;
			}
			set
			{
				base.Location = value;
			}
		}

		public override Vector2 CurrentLocation
		{
			get
			{
				if (Container == null)
					throw new InvalidOperationException("This control has no container and cannot be located on screen.");

				if (parentControl == null)
					return base.CurrentLocation;

				// Location is scaled by the form's width ratio and the parent's scale, then offset
				// by the parent's screen position; e.g. GlobalScale 2, parent scale 0.5 and
				// Location (10, 20) give (10, 20) plus the parent's position. Anchor plays no part
				// here.
				Vector2 result = Location;
				result.X = GlobalScale * Location.X * parentControl.Scale.X;
				result.Y = GlobalScale * Location.Y * parentControl.Scale.Y;

				result.X += parentControl.CurrentLocation.X;
				result.Y += parentControl.CurrentLocation.Y;
				return result;
			}
		}

		public override Vector2 Scale
		{
			get
			{
				if (parentControl == null)
					return scale;
				else
					return parentControl.Scale * scale;
			}
			set
			{
				scale = value;
			}
		}

		public override bool IsVisible
		{
			get
			{
				if (parentControl == null)
					return Container.IsVisible && isVisible;
				else
					return parentControl.IsVisible && isVisible;
			}
			set
			{
				isVisible = value;
			}
		}

		public override float Opacity
		{
			get
			{
				if (parentControl == null)
					return Container.Opacity * opacity;
				else if (parentControl != null)
					return parentControl.Opacity * opacity;
				else
					return opacity;
			}
			set
			{
				if (value < 0)
					value = 0;
				if (value > 1)
					value = 1;

				opacity = value;
			}
		}
	}
}
