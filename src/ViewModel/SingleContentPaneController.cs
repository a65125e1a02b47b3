/*
 * Acts as the controller for a content pane that holds at most one content item, and keeps that
 * item's pan/zoom settings in step with the pane. Assigning Content swaps the event subscriptions
 * and rebuilds a scrollable viewport whenever pan/zoom is possible. Changes to the viewport's zoom
 * level or to the pane size start a 100 ms background timer. On each tick, the timer turns the
 * viewport zoom level into zoom factors for the pane's display mode. Stretch and alignment are
 * pushed to the content's PanZoom whenever the content, display mode or alignment changes. The
 * nested scroll-info class tells the viewport its zoom limits, zoom steps and extents, all based
 * on the pane's display mode.
 */
namespace ElleLix.Visualization.Layout.ViewModel
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Linq;
   using System.Windows;
   using System.Windows.Media;
   using System.Windows.Threading;
   using Client.Common;
   using Model;

   /// <summary>
   /// The constructor subscribes to the pane's PropertyChanged through the same handler that later
   /// receives PanZoom changes, so both sources share one switch on property names.
   /// </summary>
   internal sealed class SingleContentPaneController : NotificationObject, ISingleContentPaneController
   {
      private readonly ContentPane pane;
      private IContentPaneContent content;
      private string contentId;
      private IScrollableViewport viewport;

      public SingleContentPaneController(ContentPane pane)
      {
         this.pane = pane;
         pane.PropertyChanged += this.OnPropertyChanged;
      }

      public ContentPane Pane
      { get { return pane; } }

      public bool HasContent
      { get { return Content != null; } }

      /// <summary>
      /// Counts free slots rather than items: 1 while the pane is empty and 0 once content is
      /// shown.
      /// </summary>
      public int AvailableContentCount
      { get { return HasContent ? 0 : 1; } }

      public PaneDisplayMode DisplayMode
      { get { return pane.DisplayMode; } }

      public PaneContentAlignment ContentAlignment
      { get { return pane.ContentAlignment; } }

      /// <summary>
      /// Builds a new dictionary on every read, with at most one entry mapping the current id to
      /// the content name; content without a name yields an empty dictionary.
      /// </summary>
      public IDictionary<string, string> Contents
      { get { return (Content != null) && (Content.Name != null) ? new Dictionary<string, string> { { contentId, Content.Name } } : new Dictionary<string, string>(); } }

      public IContentPaneContent Content
      {
         get { return content; }
         // The order matters here. The old content is disposed and unhooked before the new one is
         // stored. Hooks are added before OnContentSizeChanged rebuilds the viewport. OnAddToPane
         // and the stretch/alignment push run last, so they see the new viewport and PanZoom.
         // Assigning the same instance does nothing.
         private set
         {
            if (content != value)
            {
               if (content as IDisposable != null)
               {
                  ((IDisposable)content).Dispose();
               }
               if (content != null)
               {
                  content.ContentSizeChanged -= this.OnContentSizeChanged;
                  if (content.PanZoom != null)
                  {
                     content.PanZoom.PropertyChanged -= this.OnPropertyChanged;
                  }
               }
               content = value;
               if (content != null)
               {
                  content.ContentSizeChanged += this.OnContentSizeChanged;
                  if (content.PanZoom != null)
                  {
                     content.PanZoom.PropertyChanged += this.OnPropertyChanged;
                  }
               }
               // Passing nulls reuses the size handler to rebuild or drop the viewport for the new
               // content, and to apply the zoom once right away.
               this.OnContentSizeChanged(null, null);
               this.RaisePropertyChanged("Content");
               this.RaisePropertyChanged(() => SupportsPanZoom);
               if (content != null)
               {
                  content.OnAddToPane(this.Pane);
               }

               this.SetContentStretchAndAlignment();
            }
         }
      }

      public string ContentDisplayName
      { get { return Content != null ? Content.DisplayName : string.Empty; } }

      /// <summary>
      /// True only if the pane allows interaction, content is present, it has a PanZoom, and that
      /// PanZoom reports itself as available.
      /// </summary>
      public bool SupportsPanZoom
      { get { return (Pane.InteractionMode != PaneInteractionMode.None) && (Content != null) && (Content.PanZoom != null) && Content.PanZoom.IsPanZoomAvailable; } }

      public IScrollableViewport Viewport
      {
         get { return viewport; }
         // Uses the weak PropertyChangedEventManager filtered to "ZoomLevel", so only zoom level
         // changes restart the timer. The old viewport is unhooked before the field is replaced.
         // The change notification is raised even when the value is the same.
         private set
         {
            if (this.Viewport != null)
            {
               PropertyChangedEventManager.RemoveHandler(this.Viewport, this.OnZoomLevelChanged, "ZoomLevel");
            }
            viewport = value;
            if (this.Viewport != null)
            {
               PropertyChangedEventManager.AddHandler(this.Viewport, this.OnZoomLevelChanged, "ZoomLevel");
            }
            this.RaisePropertyChanged("Viewport");
         }
      }

      public Size ActualPaneSize
      {
         get { return actualPaneSize; }
         // A real size change only restarts the debounce timer; the zoom factors are recomputed on
         // the next tick, not here.
         set
         {
            if (actualPaneSize != value)
            {
               actualPaneSize = value;
               if (ZoomTimer != null)
               {
                  zoomTimer.Start();
               }
            }
         }
      }

      /// <summary>
      /// Created lazily on first use, and only once the pane has a view whose dispatcher can host
      /// it. Until then this returns null, and zoom or size changes do not schedule an update.
      /// </summary>
      private DispatcherTimer ZoomTimer
      {
         get
         {
            if (zoomTimer != null)
            {
               return zoomTimer;
            }
            if ((pane != null) && (pane.View != null))
            {
               zoomTimer = new DispatcherTimer(DispatcherPriority.Background, pane.View.Dispatcher)
               {
                  Interval = TimeSpan.FromMilliseconds(100)
               };
               zoomTimer.Tick += (s, e) => { this.UpdateContentZoomLevel(); };
            }
            return zoomTimer;
         }
      }

      public void FocusContent()
      {
         if (this.Content != null)
         {
            this.Content.Focus();
         }
      }

      /// <summary>
      /// Matches on the display name, not the id, ignoring case under the current culture. A null
      /// or empty name returns the flag instead of comparing.
      /// </summary>
      public bool ContainsContent(string content, bool isTrueForNullorEmpty = false)
      {
         if (string.IsNullOrEmpty(content))
         {
            if (isTrueForNullorEmpty)
            {
               return true;
            }
            return false;
         }
         return (Content != null) && (string.Equals(this.Content.Name, content, StringComparison.CurrentCultureIgnoreCase));
      }

      public bool ContainsContentId(string contentId)
      { return !string.IsNullOrEmpty(contentId) && (this.contentId == contentId); }

      /// <summary>
      /// The content is stored before the id is replaced, so handlers fired inside the Content
      /// setter still see the previous id.
      /// </summary>
      public void ShowContent(IContentPaneContent content, string contentId, bool activateContent)
      {
         ThrowHelper.ThrowIfArgumentNull(content, "content");

         this.Content = content;
         // A blank id is replaced by a generated alias, so later ContainsContentId checks have a
         // non-empty id to match.
         this.contentId = GetContentAlias(contentId);
      }

      public void ClearContent(string contentName = "")
      {
         if (this.Content == null)
         {
            return;
         }
         this.Content = null;
         this.contentId = null;
         // When this pane is the only child of a MultiContentItem, that item is also removed from
         // its parent MultiContentPane's controller, so no empty item is left behind.
         MultiContentItem item = this.Pane.Parent as MultiContentItem;
         if ((item != null) && (item.Children.Count == 1))
         {
            ((MultiContentPaneController)((IHasParent<MultiContentPane>)item).Parent.Controller).RemoveItem(item);
         }
      }

      public void RemoveItem(IEnumerable<string> contentNames)
      {
         this.ClearContent();
      }

      public void SortContents(IEnumerable<string> contentNames)
      {}

      public void ClearAllContent()
      {
         this.ClearContent();
      }

      /// <summary>
      /// These are the zoom steps offered by PaneScrollInfo; the zoom-out steps below 1 are added
      /// only in MaintainSize mode.
      /// </summary>
      private static readonly IEnumerable<double> ZoomInLevels = new List<double> { 50, 25, 10, 5, 2, 1 };
      private static readonly IEnumerable<double> ZoomOutLevels = new List<double> { 0.75, 0.5, 0.10 };
      /// <summary>
      /// The counter is static and shared by all instances, so generated aliases are unique across
      /// panes: PaneContent0, PaneContent1, and so on.
      /// </summary>
      private static int nextAliasId = 0;
      private DispatcherTimer zoomTimer;
      private Size actualPaneSize;

      private static string GetContentAlias(string contentId)
      {
         if (string.IsNullOrWhiteSpace(contentId))
         {
            return "PaneContent" + nextAliasId++;
         }

         return contentId;
      }

      /// <summary>
      /// Interaction or availability changes can turn pan/zoom on or off, so the viewport is
      /// rebuilt. Display mode or alignment changes also rebuild it, because scroll limits and
      /// extents depend on them, and then push the new stretch and alignment.
      /// </summary>
      private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            case "InteractionMode":
            case "IsPanZoomAvailable":
               this.RaisePropertyChanged(() => SupportsPanZoom);
               this.OnContentSizeChanged(null, null);
               break;
            case "DisplayMode":
            case "ContentAlignment":
               this.OnContentSizeChanged(null, null);
               this.SetContentStretchAndAlignment();
               break;
         }
      }

      /// <summary>
      /// Starts the debounce timer, or restarts its interval if it is already running, so rapid
      /// zoom changes end in a single update.
      /// </summary>
      private void OnZoomLevelChanged(object sender, PropertyChangedEventArgs e)
      {
         if (this.ZoomTimer != null)
         {
            zoomTimer.Start();
         }
      }

      /// <summary>
      /// The timer's Tick and the size handler both run this method. It stops the timer at the end,
      /// so each burst of changes causes one recalculation.
      /// </summary>
      private void UpdateContentZoomLevel()
      {
         if ((Content != null) && (Content.PanZoom != null))
         {
            // With no viewport, zoom level 1 is used, so the content fits the pane exactly.
            double zoomLevel = Viewport != null ? Viewport.ZoomLevel : 1;
            Size zoomFactor = new Size(1.0, 1.0);
            switch (Pane.DisplayMode)
            {
               case PaneDisplayMode.MaintainSize:
                  {
                     // A zero pane size means the pane has not been laid out yet. Returning here
                     // also skips stopping the timer at the end, so it fires again on the next
                     // interval.
                     if ((this.ActualPaneSize.Width == 0.0) || (this.ActualPaneSize.Height == 0.0))
                     {
                        return;
                     }
                     Content.PanZoom.ZoomFactor = new Size(zoomLevel, zoomLevel);
                     break;
                  }
               case PaneDisplayMode.MaintainAspect:
                  {
                     if ((ActualPaneSize.Width == 0.0) || (ActualPaneSize.Height == 0.0))
                     {
                        return;
                     }
                     // The smaller axis ratio keeps proportions. Example: pane 800x600, content
                     // 400x400, level 1 gives min(2, 1.5) = 1.5 for both axes, while zoomFactor
                     // becomes (2, 1.5).
                     zoomLevel = Math.Min(ActualPaneSize.Width * zoomLevel / Content.ContentSize.Width, ActualPaneSize.Height * zoomLevel / Content.ContentSize.Height);
                     Content.PanZoom.ZoomFactor = new Size(zoomLevel, zoomLevel);
                     zoomFactor = new Size(ActualPaneSize.Width / Content.ContentSize.Width, ActualPaneSize.Height / Content.ContentSize.Height);
                     break;
                  }
               case PaneDisplayMode.Stretch:
                  {
                     if ((ActualPaneSize.Width == 0.0) || (ActualPaneSize.Height == 0.0))
                     {
                        return;
                     }
                     // Each axis is scaled on its own to fill the pane. With the same 800x600 pane
                     // and 400x400 content at level 1, ZoomFactor is (2, 1.5) and the reported
                     // level is their mean, 1.75.
                     Content.PanZoom.ZoomFactor = new Size(ActualPaneSize.Width * zoomLevel / Content.ContentSize.Width, ActualPaneSize.Height * zoomLevel / Content.ContentSize.Height);
                     zoomFactor = new Size(ActualPaneSize.Width / Content.ContentSize.Width, ActualPaneSize.Height / Content.ContentSize.Height);
                     zoomLevel = ((ActualPaneSize.Width * zoomLevel / Content.ContentSize.Width) + (ActualPaneSize.Height * zoomLevel / Content.ContentSize.Height)) / 2;
                     break;
                  }
            }
            Content.PanZoom.ZoomLevel = zoomLevel;
            if (viewport != null)
            {
               viewport.ContentLevelZoomFactor = zoomFactor;
               // The viewport's zoom centre is truncated to whole units when copied to PanZoom.
               Content.PanZoom.ZoomCenterX = (int)viewport.ZoomCenterX;
               Content.PanZoom.ZoomCenterY = (int)viewport.ZoomCenterY;
            }
         }
         if ((ZoomTimer != null) && zoomTimer.IsEnabled)
         {
            zoomTimer.Stop();
         }
      }

      /// <summary>
      /// Maps the display mode to a WPF Stretch value (MaintainAspect to Uniform, MaintainSize to
      /// None, Stretch to Fill) and splits the nine-way pane alignment into horizontal and vertical
      /// parts. A display mode or alignment matched by no case leaves the previous setting
      /// unchanged.
      /// </summary>
      private void SetContentStretchAndAlignment()
      {
         if((Content == null) || (Content.PanZoom == null))
         {
            return;
         }
         switch (Pane.DisplayMode)
         {
            case PaneDisplayMode.MaintainAspect:
               Content.PanZoom.ContentStretch = Stretch.Uniform;
               break;
            case PaneDisplayMode.MaintainSize:
               Content.PanZoom.ContentStretch = Stretch.None;
               break;
            case PaneDisplayMode.Stretch:
               Content.PanZoom.ContentStretch = Stretch.Fill;
               break;
         }

         switch (Pane.ContentAlignment)
         {
            case PaneContentAlignment.TopLeft: 
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Left;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Top;
               break;
            case PaneContentAlignment.Top:
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Center;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Top;
               break;
            case PaneContentAlignment.TopRight:
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Right;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Top;
               break;
            case PaneContentAlignment.Left:
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Left;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Center;
               break;
            case PaneContentAlignment.Center:
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Center;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Center;
               break;
            case PaneContentAlignment.Right:
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Right;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Center;
               break;
            case PaneContentAlignment.BottomLeft: 
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Left;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Bottom;
               break;
            case PaneContentAlignment.Bottom: 
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Center;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Bottom;
               break;
            case PaneContentAlignment.BottomRight:
               Content.PanZoom.HorizontalContentAlignment = HorizontalAlignment.Right;
               Content.PanZoom.VerticalContentAlignment = VerticalAlignment.Bottom;
               break;
         }
      }

      /// <summary>
      /// A fresh viewport with its own PaneScrollInfo is built on every call, and the Viewport
      /// setter moves the zoom subscription to it. A content size of NaN by NaN counts as not yet
      /// measured, so the viewport is set to null until a real size arrives.
      /// </summary>
      private void OnContentSizeChanged(object sender, EventArgs e)
      {
         if (this.SupportsPanZoom && !Content.ContentSize.Equals(new System.Windows.Size(double.NaN, double.NaN)))
         {
            this.Viewport = new ScrollableViewport
            {
               ScrollInfo = new PaneScrollInfo(this.Pane, Content)
            };
            Content.PanZoom.Initialize(this.Viewport as IZoomControl);
         }
         else
         {
            this.Viewport = null;
         }
         UpdateContentZoomLevel();
      }

      /// <summary>
      /// Gives the viewport its scroll and zoom rules, read live from the pane, so each property
      /// reflects the pane's current display mode and interaction mode.
      /// </summary>
      private sealed class PaneScrollInfo : NotificationObject, IScrollInfo
      {
         public PaneScrollInfo(ContentPane pane, IContentPaneContent content)
         {
            this.pane = pane;
            this.content = content;
         }

         public double MinZoomLevel
         {
            get
            {
               // Only MaintainSize lets the user zoom below 100 percent, down to 0.1. Other modes
               // stop at 1, which is the fitted size.
               return (pane.DisplayMode != PaneDisplayMode.MaintainSize) ? 1 : 0.1;
            }
         }

         public double MaxZoomLevel
         { get { return 50; } }

         public InitialZoomMode InitialZoom
         {
            get
            {
               return InitialZoomMode.Zoom100;
            }
         }

         /// <summary>
         /// Only MaintainSize scrolls over the content's own size. Other modes fit the content to
         /// the pane, so they report no extents.
         /// </summary>
         public Rect ScrollableExtents
         { 
            get
            {
               if (pane.DisplayMode == PaneDisplayMode.MaintainSize)
               { 
                  return new Rect(content.ContentSize);
               }
               else
               {
                  return Rect.Empty;
               }
            }
         }

         public Thickness Margin
         { get { return new Thickness(); } }

         public bool IsZoomEnabled
         {
            get
            {
               return pane.InteractionMode == PaneInteractionMode.PanAndZoom;
            }
         }

         /// <summary>
         /// Outside MaintainSize, 100 percent zoom means the host's size. UpdateContentZoomLevel
         /// multiplies by that same pane-to-content ratio.
         /// </summary>
         public bool UseHostExtentsAs100Zoom
         {
            get
            {
               return pane.DisplayMode != PaneDisplayMode.MaintainSize;
            }
         }
         public IEnumerable<double> ZoomLevelValues
         {
            get
            {
               // MaintainSize example: 50, 25, 10, 5, 2, 1, then 0.75, 0.5, 0.10. Other modes
               // offer only the first six, down to 1.
               IEnumerable<double> result = ZoomInLevels;
               if (pane.DisplayMode == PaneDisplayMode.MaintainSize)
               {
                  result = result.Concat(ZoomOutLevels);
               }
               return result;
            }
         }

         // For current Pane, current rendering mode has no explicit alignment always an implicit single option
         public HorizontalAlignment HorizontalContentAlignment
         {
            get
            {
               // The pane alignment applies only in MaintainSize mode. An alignment value outside
               // the nine handled ones throws.
               if (pane.DisplayMode != PaneDisplayMode.MaintainSize)
               { 
                  return HorizontalAlignment.Center;
               }

               switch (pane.ContentAlignment)
               {
                  case PaneContentAlignment.TopLeft:
                  case PaneContentAlignment.Left:
                  case PaneContentAlignment.BottomLeft:
                     return HorizontalAlignment.Left;
                  case PaneContentAlignment.Top:
                  case PaneContentAlignment.Center:
                  case PaneContentAlignment.Bottom:
                     return HorizontalAlignment.Center;
                  case PaneContentAlignment.TopRight:
                  case PaneContentAlignment.Right:
                  case PaneContentAlignment.BottomRight:
                     return HorizontalAlignment.Right;
                  default:
                     throw new NotImplementedException();
               }
               
            }
         }

         public VerticalAlignment VerticalContentAlignment
         {
            get
            {
               // Uses the same rule as the horizontal case: every mode except MaintainSize
               // centres, and an alignment value matched by no case throws.
               if (pane.DisplayMode != PaneDisplayMode.MaintainSize)
               {
                  return VerticalAlignment.Center;
               } 

               switch (pane.ContentAlignment)
               {
                  case PaneContentAlignment.TopLeft:
                  case PaneContentAlignment.Top:
                  case PaneContentAlignment.TopRight:
                     return VerticalAlignment.Top;
                  case PaneContentAlignment.Left:
                  case PaneContentAlignment.Center:
                  case PaneContentAlignment.Right:
                     return VerticalAlignment.Center;
                  case PaneContentAlignment.BottomLeft:
                  case PaneContentAlignment.Bottom:
                  case PaneContentAlignment.BottomRight:
                     return VerticalAlignment.Bottom;
                  default:
                     throw new System.NotImplementedException();
               }
            }
         }

         private readonly ContentPane pane;
         private readonly IContentPaneContent content;
      }
   }
}
