namespace ElleLix.Visualization.Layout.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using ElleLix.Visualization.Client.Common;
    using ElleLix.Visualization.Layout.Model;

    /// <summary>
    /// Internal controller for content panes at runtime.
    /// </summary>
    internal sealed class ContentPaneController : NotificationObject, IContentPaneController
    {
        /// <summary>
        /// The pane in the workspace.
        /// </summary>
        private readonly ContentPane pane;

        /// <summary>
        /// Timer for delaying the update of the content zoom level.
        /// </summary>
        /// <remarks>
        /// This is required because the current pane size required for computing the zoom factor is a bit
        /// unreliable because of race conditions involved in its computation. The timer is reset every time
        /// the pane size changes, and the zoom level is updated once the user has not moved the edge of the
        /// pane any more for some amount of time.
        /// </remarks>
        private readonly System.Windows.Threading.DispatcherTimer zoomTimer;

        /// <summary>
        /// Content instance.
        /// </summary>
        private IContentPaneContent content;

        /// <summary>
        /// Backing for <see cref="Viewport"/>.
        /// </summary>
        private IScrollableViewport viewport;

        /// <summary>
        /// Actual size of the pane.
        /// </summary>
        /// <remarks>
        /// The <see cref="Viewport"/> does not know about this property, so it needs to be tracked here.
        /// </remarks>
        private System.Windows.Size actualPaneSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentPaneController"/> class.
        /// </summary>
        public ContentPaneController(ContentPane pane)
        {
            this.pane = pane;

            // The 100 ms interval delays the zoom update after a resize or a viewport zoom change.
            // Each tick calls UpdateContentZoomLevel, which stops the timer, so the update runs
            // once per burst rather than repeatedly.
            zoomTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(100.0)
            };
            zoomTimer.Tick += (s, e) => UpdateContentZoomLevel();
        }

        /// <summary>
        /// Gets the view model of the pane.
        /// </summary>
        public ContentPane Pane
        {
            get { return pane; }
        }

        /// <summary>
        /// Gets a value indicating whether the pane currently holds content.
        /// </summary>
        public bool HasContent
        {
            get { return Content != null; }
        }

        /// <summary>
        /// Gets the number of content instances available as available child pages.
        /// </summary>
        /// <remarks>
        /// A content pane can either hold content or be empty.
        /// </remarks>
        public int AvailableContentCount
        {
            // This is 1 when the pane is empty and 0 when it holds content, because a pane holds
            // at most one content item.
            get { return HasContent ? 0 : 1; }
        }

        /// <summary>
        /// Gets the content instance.
        /// </summary>
        public IContentPaneContent Content
        {
            get { return content; }
            private set
            {
                // This is a reference comparison, so assigning the same instance again does
                // nothing and does not dispose it.
                if (content != value)
                {
                    // If existing content implements IDisposable, stop it in case it's running
                    var disposable = content as IDisposable;
                    if (disposable != null)
                    {
                        // The outgoing content is disposed before it is replaced, so callers must
                        // not show a disposed instance again.
                        disposable.Dispose();
                    }

                    // Remember new content
                    content = value;

                    // But don't initialize any viewport if the content doesn't support it
                    if (SupportsPanZoom)
                    {
                        // Each new content gets a fresh viewport bound to its own PanZoom, so no
                        // zoom or scroll state carries over from the previous content.
                        Viewport = new ScrollableViewport
                            {
                                ScrollInfo = new PaneScrollInfo(Pane, Content.PanZoom)
                            };
                    }
                    else
                    {
                        // Without a viewport, UpdateContentZoomLevel starts from a base level of
                        // 1.0. It still applies a zoom when the content has PanZoom but the pane
                        // is in StaticContent mode.
                        Viewport = null;
                        UpdateContentZoomLevel();
                    }

                    // Don't do anything until positioning has stabilized
                    zoomTimer.Stop();

                    // Update related properties
                    RaisePropertyChanged(() => Content);
                    RaisePropertyChanged(() => SupportsPanZoom);

                    // Let the content know that it has been added to a pane
                    if (content != null)
                    {
                        // The content is told about its pane only after the viewport and change
                        // notifications are in place.
                        content.OnAddToPane(Pane);
                    }

                    // Update stretch mode
                    SetContentStretchAndAlignment();
                }
            }
        }

        /// <summary>
        /// Gets the name of the content in the pane.
        /// </summary>
        public string ContentName
        {
            get { return Content == null ? string.Empty : Content.Name; }
        }

        /// <summary>
        /// Gets a value indicating whether the content in the pane supports pan and zoom modes.
        /// </summary>
        public bool SupportsPanZoom
        {
            get
            {
                return
                    Pane.InteractionMode != PaneInteractionMode.StaticContent &&
                    Content != null &&
                    Content.PanZoom != null;
            }
        }

        /// <summary>
        /// Gets the viewport for the content instance used to manage zoom and pan functionality.
        /// </summary>
        public IScrollableViewport Viewport
        {
            get { return viewport; }
            private set
            {
                if (Viewport != null)
                {
                    // The handler is removed from the old viewport first, so a replaced viewport
                    // no longer restarts the zoom timer.
                    PropertyChangedEventManager.RemoveHandler(Viewport, OnZoomLevelChanged, "ZoomLevel");
                }
                
                viewport = value;

                if (Viewport != null)
                {
                    // The handler is registered by name, so only ZoomLevel changes on the viewport
                    // restart the timer.
                    PropertyChangedEventManager.AddHandler(Viewport, OnZoomLevelChanged, "ZoomLevel");
                }

                RaisePropertyChanged(() => Viewport);
            }
        }

        /// <summary>
        /// Gets or sets the size of the pane.
        /// </summary>
        public System.Windows.Size ActualPaneSize
        {
            get { return actualPaneSize; }
            set
            {
                // Only real size changes restart the delay. Setting an equal size leaves a pending
                // update untouched.
                if (actualPaneSize != value)
                {
                    actualPaneSize = value;
                    zoomTimer.Start();
                }
            }
        }

        /// <summary>
        /// Focuses the content instance hosted in the pane.
        /// </summary>
        public void FocusContent()
        {
            if (Content != null)
            {
                Content.Focus();
            }
        }

        /// <summary>
        /// Activates the content instance hosted in the pane.
        /// </summary>
        /// <param name="contentName">
        /// Name of the content to activate, compared without regard to case with the name of the content in the pane.
        /// </param>
        /// <returns>
        /// Whether the pane has content with the specified name and has been activated.
        /// </returns>
        public bool ActivateContent(string contentName)
        {
            // The name match ignores case using the current culture. An empty pane never matches.
            if (Content == null || !string.Equals(Content.Name, contentName, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }
            
            Content.Focus();
            return true;
        }

        /// <summary>
        /// Shows the specified content.
        /// </summary>
        /// <param name="content">
        /// The content to show.
        /// </param>
        public void ShowContent(IContentPaneContent content)
        {
            // A null argument is rejected here. Use ClearContent to empty the pane.
            ThrowHelper.ThrowIfArgumentNull(content, "content");

            Content = content;
        }

        /// <summary>
        /// Removes the content currently displayed in the pane.
        /// </summary>
        public void ClearContent()
        {
            Content = null;
        }

        /// <summary>
        /// Stops all content instances in this pane and unloads them from memory.
        /// </summary>
        public void ClearAllContent()
        {
            ClearContent();
        }

        /// <summary>
        /// Applies the specified custom properties to this pane.
        /// </summary>
        /// <param name="customProperties">
        /// The custom properties.
        /// </param>
        public void ApplyCustomProperties(IDictionary<string, object> customProperties)
        {
            if (Content != null)
            {
                Content.ApplyCustomProperties(customProperties);
            }
        }

        /// <summary>
        /// Called when the <see cref="ScrollableViewport.ZoomLevel"/> property in the viewport changes.
        /// </summary>
        /// <param name="sender">
        /// Object raising the change event.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void OnZoomLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            zoomTimer.Start();
        }

        /// <summary>
        /// Updates the content zoom level.
        /// </summary>
        private void UpdateContentZoomLevel()
        {
            if (Content != null && Content.PanZoom != null)
            {
                // The viewport zoom is scaled to the pane size.
                double newZoomLevel = Viewport == null ? 1.0 : Viewport.ZoomLevel;
                switch (Pane.DisplayMode)
                {
                    case PaneDisplayMode.MaintainAspect:
                        newZoomLevel = Math.Min(
                            ActualPaneSize.Width * newZoomLevel / Content.PanZoom.ContentSize.Width,
                            ActualPaneSize.Height * newZoomLevel / Content.PanZoom.ContentSize.Height);
                        break;

                    case PaneDisplayMode.Stretch:
                        newZoomLevel =
                            (ActualPaneSize.Width * newZoomLevel / Content.PanZoom.ContentSize.Width +
                            ActualPaneSize.Height * newZoomLevel / Content.PanZoom.ContentSize.Height) / 2.0;
                        break;
                }

                Content.PanZoom.ZoomLevel = newZoomLevel;
            }

            // The timer is stopped even when nothing was updated, so it acts as a one-shot timer.
            zoomTimer.Stop();
        }

        /// <summary>
        /// Sets the content stretch and alignment options based on the pane settings.
        /// </summary>
        private void SetContentStretchAndAlignment()
        {
            if (Content != null && Content.PanZoom != null)
            {
                // Display modes not listed here leave ContentStretch as it was.
                switch (Pane.DisplayMode)
                {
                    case PaneDisplayMode.MaintainAspect:
                        Content.PanZoom.ContentStretch = System.Windows.Media.Stretch.Uniform;
                        break;

                    case PaneDisplayMode.MaintainSize:
                        Content.PanZoom.ContentStretch = System.Windows.Media.Stretch.None;
                        break;

                    case PaneDisplayMode.Stretch:
                        Content.PanZoom.ContentStretch = System.Windows.Media.Stretch.Fill;
                        break;
                }

                // Each combined pane alignment is split into a horizontal part and a vertical
                // part. Values not listed leave both alignments as they were.
                switch (Pane.ContentAlignment)
                {
                    case PaneContentAlignment.TopLeft:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                        break;

                    case PaneContentAlignment.Top:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                        break;

                    case PaneContentAlignment.TopRight:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                        break;

                    case PaneContentAlignment.Left:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                        break;

                    case PaneContentAlignment.Center:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                        break;

                    case PaneContentAlignment.Right:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                        break;

                    case PaneContentAlignment.BottomLeft:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;

                    case PaneContentAlignment.Bottom:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;

                    case PaneContentAlignment.BottomRight:
                        Content.PanZoom.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        Content.PanZoom.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                }
            }
        }

        /// <summary>
        /// Object that provides scrolling information for content that supports pan-zoom functionality.
        /// </summary>
        private sealed class PaneScrollInfo : NotificationObject, IScrollInfo
        {
            /// <summary>
            /// List of allowed zoom-in levels in a maintain-size configuration.
            /// </summary>
            private static readonly IEnumerable<double> zoomInLevels = new[] { 50.0, 25.0, 10.0, 5.0, 2.0, 1.0 };

            /// <summary>
            /// List of allowed zoom-out levels in a maintain-size configuration.
            /// </summary>
            private static readonly IEnumerable<double> zoomOutLevels = new[] { 0.75, 0.5, 0.1 };

            /// <summary>
            /// Content pane displaying the content in this pane.
            /// </summary>
            private readonly ContentPane pane;

            /// <summary>
            /// Content item supporting pan-zoom functionality.
            /// </summary>
            private readonly ISupportPanZoom content;

            /// <summary>
            /// Initializes a new instance of the ContentPaneController.PaneScrollInfo class.
            /// </summary>
            /// <param name="pane">
            /// Content pane displaying the content in this pane.
            /// </param>
            /// <param name="content">
            /// Content item supporting pan-zoom functionality.
            /// </param>
            public PaneScrollInfo(ContentPane pane, ISupportPanZoom content)
            {
                this.pane = pane;
                this.content = content;

                // If the pane is in maintain-size mode, the content size can change as well, so
                // the user needs to be notified of a change of the scrolling extents. If the pane
                // runs in any other mode, the content size doesn't affect the scrolling info.
                if (this.pane.DisplayMode == PaneDisplayMode.MaintainSize)
                {
                    this.content.ContentSizeChanged += (s, e) => RaisePropertyChanged(() => ScrollableExtents);
                }
            }

            /// <summary>
            /// Gets the minimum zoom-level of the content hosted in this pane.
            /// </summary>
            public double MinZoomLevel
            {
                // This range matches ZoomLevelValues: 0.1 to 50 in MaintainSize, and 1.0 to 50 in
                // all other modes.
                get { return pane.DisplayMode == PaneDisplayMode.MaintainSize ? 0.1 : 1.0; }
            }

            /// <summary>
            /// Gets the maximum zoom-level of the content hosted in this pane.
            /// </summary>
            public double MaxZoomLevel
            {
                get { return 50.0; }
            }

            /// <summary>
            /// Gets the initial zoom level of the content hosted in this pane.
            /// </summary>
            public double? InitialZoom
            {
                get { return 1.0; }
            }

            /// <summary>
            /// Gets the scrollable extents of the content hosted in this pane.
            /// </summary>
            public System.Windows.Rect ScrollableExtents
            {
                get
                {
                    // In MaintainSize the scrollable area is the content's own size anchored at
                    // the origin. Other modes report Rect.Empty, meaning no scrollable extents of
                    // their own.
                    return (pane.DisplayMode == PaneDisplayMode.MaintainSize)
                        ? new System.Windows.Rect(new System.Windows.Point(0, 0), content.ContentSize)
                        : System.Windows.Rect.Empty;
                }
            }

            /// <summary>
            /// Gets the fit area of the content hosted in this pane.
            /// </summary>
            public System.Windows.Rect FitExtents
            {
                // The area to fit is the same as the scrollable extents, so it is empty outside
                // MaintainSize.
                get { return ScrollableExtents; }
            }

            /// <summary>
            /// Gets the size of a border around the content hosted in this pane.
            /// </summary>
            public System.Windows.Size FitBorder
            {
                get { return System.Windows.Size.Empty; }
            }

            /// <summary>
            /// Gets a value indicating whether default zoom-in and zoom-out functionality are supported
            /// for the content hosted in this pane.
            /// </summary>
            public bool IsZoomEnabled
            {
                get { return pane.InteractionMode == PaneInteractionMode.PanAndZoom; }
            }

            public WorkspaceBoundsMode WorkspaceBoundsMode
            {
                get
                {
                    // In MaintainSize the content can outgrow the pane, so the workspace bounds
                    // are taken into account as well as the host.
                    return pane.DisplayMode == PaneDisplayMode.MaintainSize
                        ? WorkspaceBoundsMode.HostAndWorkspace
                        : WorkspaceBoundsMode.HostOnly;
                }
            }

            /// <summary>
            /// Gets a collection of zoom levels representing the zoom level cases supported for the
            /// content hosted in this pane.
            /// </summary>
            public IEnumerable<double> ZoomLevelValues
            {
                get
                {
                    IEnumerable<double> values = zoomInLevels;
                    if (pane.DisplayMode == PaneDisplayMode.MaintainSize)
                    {
                        // In MaintainSize the combined list runs in descending order: 50, 25, 10,
                        // 5, 2, 1, 0.75, 0.5, 0.1.
                        values = values.Concat(zoomOutLevels);
                    }

                    return values;
                }
            }

            /// <summary>
            /// Gets the type of horizontal alignment in which content hosted in this pane is initially displayed.
            /// </summary>
            public System.Windows.HorizontalAlignment InitialHorizontalScroll
            {
                get
                {
                    // Outside MaintainSize the content is fitted to the pane, so the initial
                    // scroll position is always centred.
                    if (pane.DisplayMode != PaneDisplayMode.MaintainSize)
                    {
                        return System.Windows.HorizontalAlignment.Center;
                    }

                    // The horizontal part of the pane alignment decides where scrolling starts.
                    switch (pane.ContentAlignment)
                    {
                        case PaneContentAlignment.TopLeft:
                        case PaneContentAlignment.Left:
                        case PaneContentAlignment.BottomLeft:
                            return System.Windows.HorizontalAlignment.Left;

                        case PaneContentAlignment.Top:
                        case PaneContentAlignment.Center:
                        case PaneContentAlignment.Bottom:
                            return System.Windows.HorizontalAlignment.Center;

                        case PaneContentAlignment.TopRight:
                        case PaneContentAlignment.Right:
                        case PaneContentAlignment.BottomRight:
                            return System.Windows.HorizontalAlignment.Right;
                    }

                    // This is reached only for a ContentAlignment value outside the nine that are
                    // handled.
                    throw new InvalidOperationException();
                }
            }

            /// <summary>
            /// Gets the type of vertical alignment in which content hosted in this pane is initially displayed.
            /// </summary>
            public System.Windows.VerticalAlignment InitialVerticalScroll
            {
                get
                {
                    if (pane.DisplayMode != PaneDisplayMode.MaintainSize)
                    {
                        return System.Windows.VerticalAlignment.Center;
                    }

                    // The vertical part of the pane alignment decides where scrolling starts.
                    switch (pane.ContentAlignment)
                    {
                        case PaneContentAlignment.TopLeft:
                        case PaneContentAlignment.Top:
                        case PaneContentAlignment.TopRight:
                            return System.Windows.VerticalAlignment.Top;

                        case PaneContentAlignment.Left:
                        case PaneContentAlignment.Center:
                        case PaneContentAlignment.Right:
                            return System.Windows.VerticalAlignment.Center;

                        case PaneContentAlignment.BottomLeft:
                        case PaneContentAlignment.Bottom:
                        case PaneContentAlignment.BottomRight:
                            return System.Windows.VerticalAlignment.Bottom;
                    }

                    // This is reached only for a ContentAlignment value outside the nine that are
                    // handled.
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
