/*
 * Controller for a tabbed multi-content pane. It keeps an observable list of MultiContentItem
 * tabs, and a tab counts as holding content only when it has exactly one child ContentPane, to
 * whose controller content queries are forwarded. ShowContent reuses the tab that already shows
 * content of the same name, or creates a new tab, evicting the least recently active tab once
 * MaxItems is reached. Selecting a tab stamps its LastActiveTime and focuses its content, and
 * removing the selected tab normally selects its left neighbour. ItemsChanged is raised after each
 * public change, once per batch for multi-tab operations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Layout.ViewModel
{
   /// <summary>
   /// Content controller for a multi-content pane.
   /// </summary>
   internal sealed class MultiContentPaneController : NotificationObject, IMultiContentPaneController
   {
      #region fields

      private readonly MultiContentPane pane;
      /// <summary>
      /// Seeded from the pane's children at construction. Tabs created or removed by this
      /// controller are added to and removed from this list.
      /// </summary>
      private readonly ObservableCollection<MultiContentItem> items = new ObservableCollection<MultiContentItem>();

      private MultiContentItem selectedItem;
      /// <summary>
      /// Produces tab names "Item1", "Item2" and so on. It only increases, so this controller does
      /// not reuse a name after a tab is removed.
      /// </summary>
      private int nextItemId = 1;
      private ICommand closeTabCommand;

      #endregion

      #region public methods

      public MultiContentPaneController(MultiContentPane pane)
      {
         this.pane = pane;
         items.AddRange(this.pane.Children);
      }

      #endregion

      #region public events

      public event EventHandler ItemsChanged;

      #endregion

      #region IMultiContentPaneController

      public bool DisableChangeNotifications { get; set; }

      public MultiContentPane Pane
      {
         get { return pane; }
      }

      public IEnumerable<MultiContentItem> Items
      {
         get { return items; }
      }

      IEnumerable<IMultiContentItem> IMultiContentPaneController.Items
      {
         get { return Items; }
      }


      public MultiContentItem SelectedItem
      {
         get
         {
            return selectedItem;
         }

         set
         {
            // Only a different reference updates the selection. The timestamp set here is what
            // CreateItem uses to choose which tab to evict.
            if (!ReferenceEquals(selectedItem, value))
            {
               selectedItem = value;

               if (selectedItem != null)
               {
                  selectedItem.LastActiveTime = DateTime.Now;
               }

               RaisePropertyChanged("SelectedItem");
               FocusContent();
            }
         }
      }

      IMultiContentItem IMultiContentPaneController.SelectedItem
      {
         get
         {
            return SelectedItem;
         }

         set
         {
            SelectedItem = value as MultiContentItem;
         }
      }

      public ICommand CloseTabCommand
      {
         get
         {
            // Closing a tab from the view goes through RemoveItem(MultiContentItem), which
            // reselects a neighbour when the closed tab was selected.
            return RelayCommand<MultiContentItem>.Create(ref closeTabCommand, RemoveItem);                          
         }
      }

      #endregion

      #region IContentPaneController

      public bool HasContent
      {
         get { return items.Count != 0; }
      }

      public int AvailableContentCount
      {
         // MaxItems minus the current tab count, so 5 allowed with 3 open gives 2.
         get { return pane.MaxItems - items.Count; }
      }

      public string ContentDisplayName
      {
         get
         {
            if (SelectedItem == null)
            {
               return string.Empty;
            }

            return SelectedItem.DisplayName;
         }
      }

      /// <summary>
      /// Takes the first pair from each tab pane's Contents and skips null values. A later tab with
      /// the same key overwrites an earlier one.
      /// </summary>
      public IDictionary<string, string> Contents
      {
         get
         {
            IDictionary<string, string> result = new Dictionary<string, string>();

            foreach (MultiContentItem item in Items)
            {
               ContentPane contentPane = GetItemPane(item);

               if (contentPane != null)
               {
                  KeyValuePair<string, string> content = contentPane.Controller.Contents.First();

                  if (content.Value != null)
                  {
                     result[content.Key] = content.Value;
                  }
               }
            }

            return result;
         }
      }

      public PaneDisplayMode DisplayMode
      {
         get { return pane.DisplayMode; }
      }

      public PaneContentAlignment ContentAlignment
      {
         get { return pane.ContentAlignment; }
      }

      /// <summary>
      /// True if any tab's single pane reports the content; tabs without exactly one ContentPane
      /// are skipped.
      /// </summary>
      public bool ContainsContent(string content, bool isTrueForNullorEmpty = false)
      {
         return Items.Any(delegate(MultiContentItem i)
         {
            ContentPane pane = GetItemPane(i);
            return pane != null && pane.Controller.ContainsContent(content, isTrueForNullorEmpty);
         });
      }

      public bool ContainsContentId(string contentId)
      {
         return Items.Any(delegate (MultiContentItem i)
         {
            ContentPane pane = GetItemPane(i);
            return pane != null && pane.Controller.ContainsContentId(contentId);
         });
      }

      /// <summary>
      /// The existing tab is found by content name, ignoring case, and re-shown through its own
      /// pane controller. The selection moves when activateContent is set or when this leaves
      /// exactly one tab, so a lone tab is selected even without activation.
      /// </summary>
      public void ShowContent(IContentPaneContent content, string contentId, bool activateContent)
      {
         ThrowHelper.ThrowIfArgumentNull(content, "content");
         ContentPane pane;
         MultiContentItem item = FindItemWithContent(content.Name, out pane);

         if (item != null)
         {
            pane.Controller.ShowContent(content, contentId, activateContent);            
         }
         else
         {
            item = CreateItem(content, contentId);            
         }

         if (items.Count == 1 || activateContent)
         {
            SelectedItem = item;
         }
      }

      /// <summary>
      /// With a name, removes the first tab whose DisplayName matches exactly and case-sensitively.
      /// Without a name, removes the selected tab. Either way RemoveItem reselects a neighbour.
      /// </summary>
      public void ClearContent(string contentName = "")
      {
         MultiContentItem item = null;

         if (!string.IsNullOrEmpty(contentName))
         {
            item = items?.Where(c => c.DisplayName == contentName).FirstOrDefault();
         }
         else
         {
            item = SelectedItem;
         }

         if (item != null)
         {
            RemoveItem(item);
         }
      }

      public void ClearAllContent()
      {
         while (items.Count != 0)
         {
            // Removes from the end without activating neighbours, so the selection is not moved
            // through every tab while clearing; it is cleared once all tabs are gone.
            RemoveItemInternal(items[items.Count - 1], false);
         }

         // Cleared once at the end, because the removal loop above never changes the selection.
         SelectedItem = null;

         RaiseItemsChanged();
      }

      public void FocusContent()
      {
         if (SelectedItem != null)
         {
            ContentPane itemPane = GetItemPane(SelectedItem);

            if (itemPane != null)
            {
               itemPane.Controller.FocusContent();
            }
         }
      }
      #endregion

      #region ISortableContentPaneController

      /// <summary>
      /// Removes each named tab without reselecting a neighbour. ItemsChanged is raised once at the
      /// end, even when no names matched.
      /// </summary>
      public void RemoveItem(IEnumerable<string> contentNames)
      {
         ThrowHelper.ThrowIfArgumentNull(contentNames, "contentNames");

         foreach (string contentName in contentNames)
         {
            ContentPane existingPane;
            MultiContentItem item = FindItemWithContent(contentName, out existingPane);

            if (item != null)
            {
               RemoveItemInternal(item, false);
            }
         }

         RaiseItemsChanged();
      }

      /// <summary>
      /// Moves the named tabs to the front in the given order and leaves unnamed tabs after them in
      /// their old order. For tabs A, B, C sorted by [C, A], C moves from index 2 to 0, giving C,
      /// A, B, and A is already at position 1. The first tab is then selected.
      /// </summary>
      public void SortContents(IEnumerable<string> contentNames)
      {
         ThrowHelper.ThrowIfArgumentNull(contentNames, "contentNames");

         int position = 0;
         foreach (string contentName in contentNames)
         {
            ContentPane existingPane;
            MultiContentItem item = FindItemWithContent(contentName, out existingPane);

            if (item != null)
            {
               int index = items.IndexOf(item);
               if (index != position)
               {
                  items.Move(index, position);
               }

               position++;
            }
         }

         // A pane with no items keeps its selection.
         if (items.Count != 0 && !ReferenceEquals(SelectedItem, items[0]))
         {
            SelectedItem = items[0];
         }

         RaiseItemsChanged();
      }

      #endregion

      #region internal methods

      internal void RemoveItem(MultiContentItem item)
      {
         // ItemsChanged is raised only when the tab was actually in the list.
         if (RemoveItemInternal(item))
         {
            RaiseItemsChanged();
         }
      }

      #endregion

      #region private methods

      /// <summary>
      /// Returns null unless the tab has exactly one child and that child is a ContentPane.
      /// </summary>
      private static ContentPane GetItemPane(MultiContentItem item)
      {
         if (item == null || item.Children.Count != 1)
         {
            return null;
         }

         return item.Children[0] as ContentPane;
      }

      /// <summary>
      /// The new child pane copies display settings from the multi-content pane and gets a
      /// generated default name. The tab's Parent is set to the pane, which TargetName relies on to
      /// walk outward. Content is shown without activation, and ShowContent decides about selection
      /// afterwards.
      /// </summary>
      private MultiContentItem CreateItem(IContentPaneContent content, string contentId)
      {
         var childPane = new ContentPane
         {
            Size = pane.Size,
            Name = pane.Layout.NamingService.GenerateDefaultName(Layout.Resources.Strings.Layout_DefaultNewName),
            DisplayMode = pane.DisplayMode,
            InteractionMode = pane.InteractionMode,
            ContentAlignment = pane.ContentAlignment,
            HorizontalScrollBarVisibility = pane.HorizontalScrollBarVisibility,
            VerticalScrollBarVisibility = pane.VerticalScrollBarVisibility,
            ShowZoomControl = pane.ShowZoomControl,
         };

         var item = new MultiContentItem
         {
            Name = "Item" + nextItemId++,
            DisplayName = content.DisplayName,
            Size = pane.Size,
            Orientation = LayoutOrientation.Rows,
            Children = { childPane }
         };

         ((IHasParent<MultiContentPane>)item).Parent = pane;

         childPane.Controller.ShowContent(content, contentId, false);

         // When full, the tab with the oldest LastActiveTime is removed, with neighbour
         // reselection, before the new tab is added. With MaxItems 3 and three tabs open, the
         // count stays at 3.
         if (pane.MaxItems == items.Count)
         {
            RemoveItemInternal(items.OrderBy(m => m.LastActiveTime).First());
         }

         items.Add(item);

         RaiseItemsChanged();
         return item;
      }

      /// <summary>
      /// Returns false and changes nothing when the tab is not in the list. When the removed tab
      /// was selected and activate is true, the tab to its left is selected, or the new first tab
      /// if index 0 was removed. Removing C from A, B, C, D selects B.
      /// </summary>
      private bool RemoveItemInternal(MultiContentItem item, bool activate = true)
      {
         bool removedSelectedItem = ReferenceEquals(item, SelectedItem);
         int removedIndex = items.IndexOf(item);

         if (removedIndex == -1)
         {
            return false;
         }

         items.RemoveAt(removedIndex);

         // The removed tab's content is cleared after it leaves the list.
         item.ClearAllContent();

         if (removedSelectedItem && activate)
         {
            if (items.Count == 0)
            {
               SelectedItem = null;
            }
            else
            {
               SelectedItem = items[Math.Max(0, removedIndex - 1)];
            }
         }
         
         return true;
      }

      /// <summary>
      /// Matches the content name ignoring case and returns the first matching tab. On a match,
      /// pane is that tab's ContentPane; otherwise pane is null.
      /// </summary>
      private MultiContentItem FindItemWithContent(string contentName, out ContentPane pane)
      {
         foreach (MultiContentItem item in items)
         {
            pane = GetItemPane(item);

            if (pane != null && String.Equals(((ISingleContentPaneController)pane.Controller).Content.Name, contentName, StringComparison.CurrentCultureIgnoreCase))
            {
               return item;
            }
         }

         pane = null;
         return null;
      }

      /// <summary>
      /// Returns the content itself, not the tab, taken from the first tab whose single-content
      /// controller reports the id.
      /// </summary>
      public IContentPaneContent FindItemWithContentId(string contentNameId)
      {
         foreach (MultiContentItem item in items)
         {
            ContentPane pane = GetItemPane(item);

            if (pane != null)
            {
               ISingleContentPaneController itemController = pane.Controller as ISingleContentPaneController;

               if (itemController != null && itemController.ContainsContentId(contentNameId))
               {
                  return itemController.Content;
               }
            }
         }

         return null;
      }
      /// <summary>
      /// Compares content by reference and returns the tab index, or -1 if no tab shows that exact
      /// object.
      /// </summary>
      public int FindItemIndexForContent(IContentPaneContent paneContent)
      {
         for (var i = 0; i < items?.Count; i++)
         {
            var item = items[i];
            if (item != null)
            {
               ContentPane pane = GetItemPane(item);
               if (pane != null)
               {
                  var itemContent = ((ISingleContentPaneController)pane.Controller)?.Content;
                  if (paneContent == itemContent)
                  {
                     return i;
                  }
               }
            }
         }

         return -1;
      }

      /// <summary>
      /// Returns null for an index at or past the end, or for a tab without exactly one
      /// ContentPane.
      /// </summary>
      public IContentPaneContent GetContent(int paneIndex)
      {
         if (paneIndex >= items?.Count)
         {
            return null;
         }
         var pane = GetItemPane(items?[paneIndex]);
         if (pane == null)
         {
            return null;
         }
         return ((ISingleContentPaneController)pane.Controller)?.Content;
      }

      private void RaiseItemsChanged()
      {
         if (ItemsChanged != null)
         {
            ItemsChanged(this, EventArgs.Empty);
         }
      }
      #endregion
   }
}
