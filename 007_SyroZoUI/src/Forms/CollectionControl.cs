/*
 * Groups child controls under one control: adding a child gives it this control's form and sets
 * this control as its parent, removing a child clears both, and a change of this control's form is
 * pushed to every child. Each update runs OnUpdate first, then updates the children that implement
 * IAnimatedControl.
 */
using System;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.UI.Forms
{
	public class CollectionControl : Control, IAnimatedControl
	{
		private ItemCollection<CollectionControlChild> children = new ItemCollection<CollectionControlChild>();

		public CollectionControl()
		{
			children.ItemAdded += OnAChildAdded;
			children.ItemRemoved += OnAChildRemoved;

			ContainerChanged += OnContainerChanged;
		}

		public ItemCollection<CollectionControlChild> Children
		{
			get
			{
				return children;
			}
		}

		void IAnimatedControl.Update(float elapsedTime)
		{
			OnUpdate(elapsedTime);

			for (int i = 0; i < children.Count; i++)
			{
				CollectionControlChild control = children[i];
				if (control is IAnimatedControl)
					(control as IAnimatedControl).Update(elapsedTime);
			}
		}

		protected virtual void OnUpdate(float elapsedTime)
		{
		}

		private void OnAChildAdded(object sender, ItemEventArgs<CollectionControlChild> e)
		{
			// A child added before this control joins a form gets a null container here;
			// OnContainerChanged fills it in later.
			e.Item.Container = Container;
			e.Item.ParentControl = this;
		}

		private void OnAChildRemoved(object sender, ItemEventArgs<CollectionControlChild> e)
		{
			e.Item.Container = null;
			e.Item.ParentControl = null;
		}

		private void OnContainerChanged(object sender, EventArgs e)
		{
			for (int i = 0; i < children.Count; i++)
			{
				children[i].Container = this.Container;
			}
		}
	}
}
