/*
 * Keeps each child's Parent in step with its membership in this observable list. Insert, replace,
 * remove and clear are sealed overrides that first call a virtual hook, which sets or clears
 * Parent, and only then change the list. Subclasses can change what a hook does but not that it
 * runs before the list changes. Inserting an item that already has a Parent throws, so an item
 * owned elsewhere is rejected.
 */
using System;
using System.Collections.ObjectModel;

namespace ElleLix.Visualization.Layout.Model
{
   public class ChildCollection<TChild, TParent> : ObservableCollection<TChild> 
   where TChild : class, IHasParent<TParent> 
   where TParent : class
   {
      #region fields

      private readonly TParent parent;
      
      #endregion

      #region public methods
      /// <summary>
      /// The owner given here is the Parent assigned to every item inserted or set into this
      /// collection.
      /// </summary>
      public ChildCollection(TParent parent)
      {
         this.parent = parent;
      }

      /// <summary>
      /// The hook runs before base.InsertItem, so an item rejected with ArgumentException never
      /// enters the list and raises no CollectionChanged.
      /// </summary>
      protected sealed override void InsertItem(int index, TChild item)
      {
         OnInsertItem(index, item);
         base.InsertItem(index, item);
      }

      protected virtual void OnInsertItem(int index, TChild item)
      {
         if (item.Parent != null)
         {
            throw new ArgumentException("Object already belongs to a collection", "item");
         }

         item.Parent = this.parent;
      }

      protected sealed override void RemoveItem(int index)
      {
         OnRemoveItem(index);
         base.RemoveItem(index);
      }

      /// <summary>
      /// Items[index] still refers to the outgoing item here because base.RemoveItem has not run
      /// yet.
      /// </summary>
      protected virtual void OnRemoveItem(int index)
      {
         Items[index].Parent = null;
      }

      protected sealed override void SetItem(int index, TChild item)
      {
         OnSetItem(index, item);
         base.SetItem(index, item);
      }

      protected virtual void OnSetItem(int index, TChild item)
      {
         // The old item is released before the new one is given the parent, so replacing an item
         // with itself keeps its Parent.
         Items[index].Parent = null;
         item.Parent = this.parent;
      }

      protected sealed override void ClearItems()
      {
         OnClearItems();
         base.ClearItems();
      }

      /// <summary>
      /// Runs before base.ClearItems, while Items still holds every child whose Parent must be
      /// released.
      /// </summary>
      protected virtual void OnClearItems()
      {
         foreach (var item in Items)
         {
            item.Parent = null;
         }
      }

      #endregion
   }
}
