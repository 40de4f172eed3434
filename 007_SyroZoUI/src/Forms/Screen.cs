/*
 * Tracks the device back-buffer size and computes a bounds rectangle, letterboxed or pillarboxed
 * to an optional design aspect ratio, that it passes to every form. Bounds are recomputed on
 * construction and on each device reset; each Update refreshes every form and then reassigns its
 * bounds, giving forms with FillScreen the whole rectangle and others a centred rectangle at their
 * own aspect ratio.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.UI.Forms
{
	public class Screen
	{
		private GraphicsDevice graphicsDevice;

		private Size resolution;
		private RectangleF bounds;
		private float? originalAspectRatio;
		private float screenAspectRatio;

		private List<Form> tempList = new List<Form>();

		private ItemCollection<Form> forms = new ItemCollection<Form>();

		public Screen(GraphicsDevice graphicsDevice, float? originalAspectRatio)
		{
			this.graphicsDevice = graphicsDevice;
			this.originalAspectRatio = originalAspectRatio;

			graphicsDevice.DeviceReset += OnDeviceReset;
			OnDeviceReset(this, null);

			forms.ItemAdded += OnAFormAdded;
		}

		public void Update(float elapsedTime)
		{
			// Iterates a copy so that a form's update can add or remove forms without breaking the
			// loop.
			tempList.Clear();
			tempList.AddRange(forms);
			foreach (Form form in tempList)
			{
				form.Update(elapsedTime);
				if (form.FillScreen)
					form.Bounds = bounds;
				else
					form.Bounds = GetBounds(form);
			}
		}

		public Size Resolution
		{
			get
			{
				return resolution;
			}
		}
		public RectangleF Bounds
		{
			get
			{
				return bounds;
			}
		}

		public ItemCollection<Form> Forms
		{
			get
			{
				return forms;
			}
		}

		private void OnDeviceReset(object sender, EventArgs e)
		{
			resolution = new Size(graphicsDevice.PresentationParameters.BackBufferWidth, graphicsDevice.PresentationParameters.BackBufferHeight);
			graphicsDevice.RenderState.ScissorTestEnable = true;

			UpdateBounds();
		}
		private void UpdateBounds()
		{
			screenAspectRatio = (float)resolution.Width / (float)resolution.Height;
			if (originalAspectRatio != null)
			{
				screenAspectRatio = (float)resolution.Width / (float)resolution.Height;
				float width, height, left, top;
				// Screen narrower than the design ratio: full width, bars at top and bottom; e.g.
				// 800x600 at ratio 16/9 gives height 450 and top 75.
				if (screenAspectRatio <= originalAspectRatio.Value)
				{
					width = resolution.Width;
					height = (float)width / originalAspectRatio.Value;
					left = 0;
					top = (resolution.Height - height) / 2;
				}
				else
				{
					// Wider screen: full height, bars at left and right.
					height = (float)resolution.Height;
					width = (float)height * originalAspectRatio.Value;
					left = (resolution.Width - width) / 2;
					top = 0;
				}

				bounds = new RectangleF((int)Math.Round(left), (int)Math.Round(top), (int)Math.Round(width), (int)Math.Round(height));
			}
			else
				bounds = new RectangleF(0, 0, resolution.Width, resolution.Height);

			UpdateFormBounds();
		}

		private void UpdateFormBounds()
		{
			foreach (Form form in forms)
			{
				if (form.FillScreen)
					form.Bounds = bounds;
				else
					form.Bounds = GetBounds(form);
			}
		}

		private RectangleF GetBounds(Form form)
		{
			// Fits the form's design aspect ratio inside the screen bounds and centres it; e.g. a
			// 4:3 form in 1600x900 bounds gets 1200x900 at X + 200.
			float formAspectRatio = (float)form.OriginalResolution.Width / (float)form.OriginalResolution.Height;
			float currentScreenArea = (float)bounds.Width / (float)bounds.Height;
			float width, height;
			if (formAspectRatio >= currentScreenArea)
			{
				width = bounds.Width;
				height = width / formAspectRatio;
			}
			else
			{
				height = bounds.Height;
				width = height * formAspectRatio;
			}

			return new RectangleF()
			{
				Width = width,
				Height = height,
				X = bounds.X + (bounds.Width - width) / 2,
				Y = bounds.Y + (bounds.Height - height) / 2
			};
		}

		private void OnAFormAdded(object sender, ItemEventArgs<Form> e)
		{
			// New forms take the full screen bounds until the next Update applies FillScreen.
			e.Item.Bounds = bounds;
		}
	}
}
