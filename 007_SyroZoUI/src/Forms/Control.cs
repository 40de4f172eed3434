/*
 * Base UI element positioned in a design resolution and mapped onto the screen rectangle of the
 * Form that contains it. CurrentLocation converts Location into screen coordinates, scaling X by
 * the ratio of the form's bounds width to its design width and handling Y according to Anchor.
 * Visibility and opacity combine the control's own values with the form's. The Location, Anchor
 * and Container setters raise their change events only when the value differs; the Container
 * setter is internal and is called by Form when the control is added or removed.
 */
using System;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace SyroZo.UI.Forms
{
	public class Control
	{
		private Vector2 scale = new Vector2(1, 1);

		private ZOrder zOrder = new ZOrder();

		private bool isVisible = true;
		private float opacity = 1;

		private AnchorStyles anchor;

		private Form container;

		private Vector2 location;
		public virtual Vector2 Location
		{
			get
			{
				return location;
			}
			set
			{
				if (value == location)
					return;

				location = value;
				RaiseLocationChanged();
			}
		}

		public virtual Vector2 Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
			}
		}

		public ZOrder ZOrder
		{
			get
			{
				return zOrder;
			}
		}

		public virtual bool IsVisible
		{
			get
			{
				// Requires a container to be set.
				return container.IsVisible && isVisible;
			}
			set
			{
				isVisible = value;
			}
		}

		public virtual float Opacity
		{
			get
			{
				if (container != null)
					return container.Opacity * opacity;
				else
					return opacity;
			}
			set
			{
				// Clamped to [0, 1] so that products with the form's opacity stay in that range.
				if (value < 0)
					value = 0;
				if (value > 1)
					value = 1;

				opacity = value;
			}
		}

		public virtual AnchorStyles Anchor
		{
			get
			{
				return anchor;
			}
			set
			{
				if (value == anchor)
					return;

				anchor = value;
				RaiseAnchorChanged();
			}
		}
		public Form Container
		{
			get
			{
				return container;
			}
			internal set
			{
				if (container == value)
					return;
				container = value;
				RaiseContainerChanged();
			}
		}

		public virtual Vector2 CurrentLocation
		{
			get
			{
				if (container == null)
					throw new InvalidOperationException("This control has no container and cannot be located on screen.");

				// X always scales uniformly with the form width; e.g. bounds width 1600 over
				// design width 800 gives GlobalScale 2, so Location.X 100 maps to 200 before the
				// Left offset.
				Vector2 result = Location;
				result.X = GlobalScale * Location.X;
				switch (anchor)
				{
					case AnchorStyles.None:
						// None stretches Y by the height ratio instead of GlobalScale, so when the
						// aspect ratio differs the vertical spacing differs from the horizontal.
						result.Y = (float)container.Bounds.Height / (float)container.OriginalResolution.Height * Location.Y;
						break;
					case AnchorStyles.Top:
						result.Y = GlobalScale * Location.Y;
						break;
					case AnchorStyles.Bottom:
						// Bottom keeps the control's distance from the bottom edge constant in
						// scaled units: design height 600, Location.Y 550 and GlobalScale 2 with
						// bounds height 1200 give 1200 - 50 * 2 = 1100.
						result.Y = container.Bounds.Height - (container.OriginalResolution.Height - Location.Y) * GlobalScale;
						break;
					case AnchorStyles.Center:
						// Center ignores Location and centres the scaled Size in the form bounds.
						result.X = container.Bounds.Left + (container.Bounds.Width - GlobalScale * Size.Width) / 2;
						result.Y = (container.Bounds.Height - GlobalScale * Size.Height) / 2;
						break;
					default:
						throw new ApplicationException("Invalid anchor style: " + anchor);
				}

				// Center X already includes the Left offset, while Y still gets the Top offset.
				if (anchor != AnchorStyles.Center)
					result.X += container.Bounds.Left;
				result.Y += container.Bounds.Top;
				return result;
			}
		}

		public float GlobalScale
		{
			get
			{
				if (container == null)
					throw new InvalidOperationException("This control has no container and cannot be located on screen.");
				// Ratio of the form's screen width to its design width, used for X and for Y under
				// every anchor but None.
				return (float)container.Bounds.Width / container.OriginalResolution.Width;
			}
		}

		public virtual Size Size
		{
			get
			{
				return new Size();
			}
		}

		#region Events

		//Event handler for LocationChanged
		private EventHandler locationChanged;
		///<summary>
		///Occurs when change to Location.
		///</summary>
		public event EventHandler LocationChanged
		{
			// Synchronized accessors lock on the instance while subscribing or unsubscribing.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				locationChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				locationChanged -= value;
			}
		}

		//Raises the LocationChanged event.
		private void RaiseLocationChanged()
		{
			if (locationChanged != null)
				locationChanged(this, EventArgs.Empty);
		}

		//Event handler for AnchorChanged
		private EventHandler anchorChanged;
		///<summary>
		///Occurs when change to Anchor.
		///</summary>
		public event EventHandler AnchorChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				anchorChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				anchorChanged -= value;
			}
		}

		//Raises the AnchorChanged event.
		private void RaiseAnchorChanged()
		{
			if (anchorChanged != null)
				anchorChanged(this, EventArgs.Empty);
		}

		//Event handler for ContainerChanged
		private EventHandler containerChanged;
		///<summary>
		///Occurs when change to Container.
		///</summary>
		public event EventHandler ContainerChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				containerChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				containerChanged -= value;
			}
		}

		//Raises the ContainerChanged event.
		private void RaiseContainerChanged()
		{
			if (containerChanged != null)
				containerChanged(this, EventArgs.Empty);
		}

		#endregion
	}
}
