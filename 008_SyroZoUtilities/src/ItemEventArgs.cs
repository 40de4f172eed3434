using System;

namespace SyroZo.Utilities
{
  /// <summary>
  /// Carries the item that was added to or removed from an <see cref="ItemCollection{T}"/>.
  /// </summary>
  /// <typeparam name="T">The type of the item.</typeparam>
  public class ItemEventArgs<T> : EventArgs
  {
    private readonly T item;

    /// <summary>
    /// Creates the event data for the given item.
    /// </summary>
    /// <param name="item">The item the event is about.</param>
    public ItemEventArgs(T item)
    {
      this.item = item;
    }

    /// <summary>
    /// The item that was added or removed.
    /// </summary>
    public T Item
    {
      get { return item; }
    }
  }
}
