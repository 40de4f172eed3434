using System;
using System.Collections;
using System.Collections.Generic;

namespace SyroZo.Utilities
{
  /// <summary>
  /// A collection which is very similar to List of T, with extra functionalities to listen to adding and 
  /// removing items.
  /// </summary>
  /// <typeparam name="T">The type the collection contains.</typeparam>
  public class ItemCollection<T> : IList<T>
  {
    /// <summary>
    /// Contains all the added items.
    /// </summary>
    protected readonly List<T> list = new List<T>();

    #region IList<T>
    /// <summary>
    /// Returns the index of an item.
    /// </summary>
    /// <param name="item">The item to get the index for.</param>
    /// <returns>The index of the specified item.</returns>
    public int IndexOf(T item)
    {
      return list.IndexOf(item);
    }


    /// <summary>
    /// Insers a new items at a given index.
    /// </summary>
    /// <param name="index">The index to insert the new item at.</param>
    /// <param name="item">The item to insert.</param>
    public void Insert(int index, T item)
    {
      // Each change raises ItemAdded or ItemRemoved first and CollectionChanged after, so handlers
      // of the general event see the per-item handlers already run.
      list.Insert(index, item);
      RaiseItemAdded(item);
      RaiseCollectionChanged();
    }


    /// <summary>
    /// Removes the item at the given index.
    /// </summary>
    /// <param name="index">The index of the item which should be removed.</param>
    public void RemoveAt(int index)
    {
      // The item is read before removal so the removed event can carry it; an invalid index throws
      // here before any event is raised.
      T removedItem = list[index];
      list.RemoveAt(index);
      RaiseItemRemoved(removedItem);
      RaiseCollectionChanged();
    }


    /// <summary>
    /// Returns the item at the specified index.
    /// </summary>
    public T this[int index]
    {
      get { return list[index]; }
      set 
      { 
        // Replacing an item raises only CollectionChanged; no ItemRemoved fires for the old value
        // and no ItemAdded for the new one.
        list[index] = value;
        RaiseCollectionChanged();
      }
    }
    #endregion


    #region ICollection<T>
    /// <summary>
    /// Adds an item to the collection.
    /// </summary>
    /// <param name="item">The item to add.</param>
    public void Add(T item)
    {
      list.Add(item);
      RaiseItemAdded(item);
      RaiseCollectionChanged();
    }


    /// <summary>
    /// Removes all items.
    /// </summary>
    public void Clear()
    {
      // The flag keeps an empty collection from raising CollectionChanged at all.
      bool itemWasRemoved = false;
       // List.Clear generates no events, so we'll do it by hand.
       // This is probably slow, but there doesn't seem to be any better way.
       // You should be aware that this library is not designed for high performance application.
       while (list.Count > 0)
       {
         // Removing from the end avoids shifting the remaining items on each step, and each
         // removed item gets its own ItemRemoved event.
         T lastItem = list[list.Count - 1];
         list.RemoveAt(list.Count - 1);
         RaiseItemRemoved(lastItem);
         itemWasRemoved = true;
       }
       // CollectionChanged fires once for the whole clear, not once per item.
       if (itemWasRemoved)
         RaiseCollectionChanged();
    }

    
    /// <summary>
    /// Returns true if the specified item is in the collection.
    /// </summary>
    /// <param name="item">The item to look for.</param>
    /// <returns>True if the specified item is in the collection.</returns>
    public bool Contains(T item)
    {
      return list.Contains(item);
    }


    /// <summary>
    /// Fills an array with the items of the collection.
    /// </summary>
    /// <param name="array">The array to fill. This array must have enough space to fit all items.</param>
    /// <param name="arrayIndex">The index to copy in the first item of the collection.</param>
    public void CopyTo(T[] array, int arrayIndex)
    {
      list.CopyTo(array, arrayIndex);
    }


    /// <summary>
    /// The number of items in the collection.
    /// </summary>
    public int Count
    {
      get { return list.Count; }
    }

    
    /// <summary>
    /// Returns always false.
    /// </summary>
    public bool IsReadOnly
    {
      get { return false; }
    }

    
    /// <summary>
    /// Removes the given item.
    /// </summary>
    /// <param name="item">The item to remove.</param>
    /// <returns>True if the item was found and removed.</returns>
    public bool Remove(T item)
    {
      bool wasRemoved = list.Remove(item);
      // Events fire only when an item was actually found, so removing an absent item raises
      // nothing.
      if (wasRemoved)
      {
        // The event carries the argument item, which may be an equal but different instance from
        // the one stored.
        RaiseItemRemoved(item);
        RaiseCollectionChanged();
      }
      return wasRemoved;
    }
    #endregion


    #region IEnumerable<T>
    /// <summary>
    /// Return the enumerator of the collection.
    /// </summary>
    /// <returns>The enumerator of the collection.</returns>
    public IEnumerator<T> GetEnumerator()
    {
      return list.GetEnumerator();
    }
    #endregion

    #region IEnumerable
    IEnumerator IEnumerable.GetEnumerator()
    {
      return list.GetEnumerator();
    }
    #endregion


    #region Events
    /// <summary>
    /// Raised each time the collection changes.
    /// </summary>
    public event EventHandler CollectionChanged;


    /// <summary>
    /// Raises the changed event.
    /// </summary>
    private void RaiseCollectionChanged()
    {
      // The handler is read twice, so a handler removed on another thread between the check and
      // the call can leave it null.
      if (CollectionChanged != null)
        CollectionChanged(this, EventArgs.Empty);
    }


    /// <summary>
    /// Raised each time an item is added.
    /// </summary>
    public event EventHandler<ItemEventArgs<T>> ItemAdded;


    /// <summary>
    /// Raises the adding event.
    /// </summary>
    /// <param name="addedItem">The item that was added.</param>
    private void RaiseItemAdded(T addedItem)
    {
      if (ItemAdded != null)
        ItemAdded(this, new ItemEventArgs<T>(addedItem));
    }

    /// <summary>
    /// Raised each item an item is removed.
    /// </summary>
    public event EventHandler<ItemEventArgs<T>> ItemRemoved;


    /// <summary>
    /// Raises the removing event.
    /// </summary>
    /// <param name="removedItem">The item that was removed.</param>
    private void RaiseItemRemoved(T removedItem)
    {
      if (ItemRemoved != null)
        ItemRemoved(this, new ItemEventArgs<T>(removedItem));
    }
    #endregion

    #region Sorting
    /// <summary>
    /// Sorts the collection.
    /// </summary>
    public void Sort()
    {
      // Sorting reorders items without raising any event, so CollectionChanged listeners are not
      // told of the new order.
      list.Sort();
    }


    /// <summary>
    /// Sorts the collection.
    /// </summary>
    /// <param name="comparer">An IComparer to compare items with.</param>
    public void Sort(IComparer<T> comparer)
    {
      list.Sort(comparer);
    }
    #endregion
  }
}
