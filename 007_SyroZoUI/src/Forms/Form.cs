/*
 * Holds a set of controls laid out against a design resolution and mapped to screen Bounds, which
 * Screen assigns. Adding a control sets its Container to this form and removing it clears it. Each
 * Update runs OnUpdate, then NormalizeZOrders sorts the controls and each CollectionControl's
 * children by relative z-order and assigns absolute z-order values, then updates the animated
 * controls. Setting IsVisible also calls Update(0) on each animated control.
 */
using System;
using System.Collections.Generic;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.UI.Forms
{
	public class Form
	{
		//The resolution that the UI was designed for.
		private Size originalResolution;
		//The bounds of the screen area in which this forms positions its controls.
		private RectangleF bounds;

		private bool isVisible;

		private bool fillScreen = true;

		private ZOrder zOrder = new ZOrder();

		private float opacity = 1;

		private ItemCollection<Control> controls = new ItemCollection<Control>();

		public Form()
		{
			controls.ItemAdded += OnAControlAdded;
			controls.ItemRemoved += OnAControlRemoved;
		}

		internal void Update(float elapsedTime)
		{
			OnUpdate(elapsedTime);
			NormalizeZOrders();

			for (int i = 0; i < controls.Count; i++)
			{
				Control control = controls[i];
				if (control is IAnimatedControl)
					(control as IAnimatedControl).Update(elapsedTime);
			}
		}

		protected virtual void OnUpdate(float elapsedTime)
		{
		}

		public Size OriginalResolution
		{
			get
			{
				return originalResolution;
			}
			set
			{
				originalResolution = value;
			}
		}

		public RectangleF Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		public bool FillScreen
		{
			get
			{
				return fillScreen;
			}
			set
			{
				fillScreen = value;
			}
		}

		public ZOrder ZOrder
		{
			get
			{
				return zOrder;
			}
		}

		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;

				foreach (Control control in controls)
				{
					if (control is IAnimatedControl)
						(control as IAnimatedControl).Update(0);
				}
			}
		}

		public float Opacity
		{
			get
			{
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
		public IList<Control> Controls
		{
			get
			{
				return controls;
			}
		}

		private void OnAControlAdded(object sender, ItemEventArgs<Control> e)
		{
			e.Item.Container = this;
		}

		private void OnAControlRemoved(object sender, ItemEventArgs<Control> e)
		{
			e.Item.Container = null;
		}

		private class ControlComparer : IComparer<Control>
		{
			#region IComparer<Control> Members

			public int Compare(Control x, Control y)
			{
				if (object.ReferenceEquals(x, y))
					return 0;

				// Lower RelativeValue sorts first, so it gets the smaller absolute value.
				return x.ZOrder.RelativeValue - y.ZOrder.RelativeValue;
			}
			#endregion
		}
		private class ChildControlComparer : IComparer<CollectionControlChild>
		{
			#region IComparer<CollectionControlChild> Members

			public int Compare(CollectionControlChild x, CollectionControlChild y)
			{
				if (object.ReferenceEquals(x, y))
					return 0;

				return x.ZOrder.RelativeValue - y.ZOrder.RelativeValue;
			}

			#endregion
		}

		private void NormalizeZOrders()
		{
			// Counts top-level controls plus all children, to size the step between consecutive
			// absolute values.
			int controlsCount = 0;
			for (int i = 0; i < controls.Count; i++)
			{
				Control control = controls[i];
				controlsCount++;
				if (control is CollectionControl)
				{
					controlsCount += (control as CollectionControl).Children.Count;
					(control as CollectionControl).Children.Sort(new ChildControlComparer());
				}
			}

			controls.Sort(new ControlComparer());

			// The form's absolute z-order is its relative value; its controls fill the interval
			// just above it.
			zOrder.AbsoluteValue = zOrder.RelativeValue;
			// Dividing by count + 2 keeps every assigned value strictly between the form's value
			// and that value + 1: with 3 controls and 2 children the step is 1/7, so values run
			// from form + 1/7 to form + 5/7.
			float tinyAmount = 1.0f / (float)(controlsCount + 2);

			int currentControlsCount = 0;
			for (int i = 0; i < controls.Count; i++)
			{
				Control control = controls[i];
				currentControlsCount++;
				// Each child's value directly follows its parent collection's, so children get
				// values just greater than their parent's and below the next top-level control's.
				control.ZOrder.AbsoluteValue = zOrder.AbsoluteValue + (currentControlsCount) * tinyAmount;

				if (control is CollectionControl)
				{
					for (int j = 0; j < (control as CollectionControl).Children.Count; j++)
					{
						CollectionControlChild child = (control as CollectionControl).Children[j];
						currentControlsCount++;
						child.ZOrder.AbsoluteValue = zOrder.AbsoluteValue + (currentControlsCount) * tinyAmount;
					}
				}
			}
		}
	}
}
