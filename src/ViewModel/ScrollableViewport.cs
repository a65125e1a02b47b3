using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ElleLix.Visualization.Client.Common;


namespace ElleLix.Visualization.Layout.ViewModel
{
    /// <summary> Implements the viewport as per the <see cref="IScrollableViewport"/> interface. </summary>
    [Export(typeof(IScrollableViewport))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ScrollableViewport : NotificationObject, IScrollableViewportInternal, IZoomControl, IPartImportsSatisfiedNotification
    {
        #region fields

        private static readonly IEnumerable<double> FallbackZoomLevelValues = new List<double> { 50, 25, 10, 5, 2, 1, .75, .5, .1 };

        private Rect viewport;

        private Rect extents;

        private Thickness margin;

        private Size windowSize;

        private Transform transformToContent;

        private Transform transformToWindow;

        private bool isZoomDisabled;

        private bool isInPanMode;

        private bool isInZoomBoxMode;

        private ICommand zoomCommand;

        private ICommand zoomInCommand;

        private ICommand zoomOutCommand;

        private ICommand zoomToFitCommand;

        private ICommand panCommand;

        private IScrollInfo scrollInfo;

        private double scrollLeft;

        private double scrollRight;

        private double scrollTop;

        private double scrollBottom;

        private bool prevPanMode;

        /// <summary>
        /// The current zoom level
        /// </summary>
        private double zoomLevel = 1.0;

        /// <summary>
        /// The content level zoom factor
        /// </summary>
        private Size contentLevelZoomFactor = new Size(1.0, 1.0);

        /// <summary>
        /// Used to keep track if this is the first time the window size has been set. Used to automatically adjust the content to fit the window at initial startup.
        /// </summary>
        private bool isInitialWindowSize = true;

        #endregion

        #region constructors

        /// <summary> Initializes a new instance of the <see cref="ScrollableViewport"/> class. </summary>
        public ScrollableViewport() { }

        #endregion


        #region public properties

        /// <summary>
        /// Gets or sets the scroll info.
        /// </summary>
        /// <value>
        /// The scroll information.
        /// </value>
        public IScrollInfo ScrollInfo
        {
            get
            {
                return this.scrollInfo;
            }

            set
            {
                if (this.scrollInfo != value)
                {
                    if (this.scrollInfo != null)
                    {
                        // The old extents and margin are reset and the old handler is removed
                        // before the new source is attached, so events from a replaced source are
                        // not handled.
                        this.extents = new Rect();
                        this.margin = new Thickness();
                        // The weak event manager keeps the source from holding this viewport
                        // alive.
                        PropertyChangedEventManager.RemoveHandler(this.ScrollInfo, this.OnModelExtentsChanged, "ScrollableExtents");
                    }

                    this.scrollInfo = value;

                    if (this.scrollInfo != null)
                    {
                        this.extents = this.ScrollInfo.ScrollableExtents;
                        this.margin = this.ScrollInfo.Margin;
                        PropertyChangedEventManager.AddHandler(this.ScrollInfo, this.OnModelExtentsChanged, "ScrollableExtents");
                    }

                    this.RaisePropertyChanged("ScrollInfo");
                }
            }
        }

        /// <summary>
        /// Gets the viewport of the virtualized content.
        /// </summary>
        /// <value>
        /// The viewport.
        /// </value>
        public Rect Viewport
        {
            get { return this.viewport; }
        }

        /// <summary>
        /// Gets or sets the size of the window.
        /// </summary>
        /// <value>
        /// The size of the window.
        /// </value>
        public Size WindowSize
        {
            get
            {
                return this.windowSize;
            }

            set
            {
                if (this.windowSize == value)
                {
                    return;
                }

                this.windowSize = value;

                // Without ScrollInfo the size is stored but nothing is laid out, and the initial
                // flag stays set until ScrollInfo is present.
                if (this.ScrollInfo == null)
                {
                    return;
                }

                // The first window size applies the configured initial zoom. Later sizes keep the
                // zoom and only realign.
                if (this.isInitialWindowSize)
                {
                    this.SetInitialViewport();
                    this.isInitialWindowSize = false;
                }
                else
                {
                    this.ZoomTo(this.ZoomLevel, this.GetAlignedPosition());
                }
            }
        }

        /// <summary> Gets the RenderTransform to convert window coordinates to content coordinates. </summary>
        /// <value>
        /// The transform to content.
        /// </value>
        public Transform TransformToContent
        {
            get
            {
                return this.transformToContent ?? Transform.Identity;
            }
        }

        /// <summary> Gets the RenderTransform to convert content coordinates to window coordinates. </summary>
        /// <value>
        /// The transform to window.
        /// </value>
        public Transform TransformToWindow
        {
            get
            {
                return this.transformToWindow ?? Transform.Identity;
            }
        }

        /// <summary> Gets a value indicating whether scrolling is possible (if either the width or height allows scrolling). </summary>
        /// <value>
        /// <c>true</c> if this instance is scrollable; otherwise, <c>false</c>.
        /// </value>
        public bool IsPanAvailable
        {
            get
            {
                var res = this.HorizontalScrollRequired || this.VerticalScrollRequired;
                // The getter has a side effect: it turns pan mode back on when panning becomes
                // possible again and the user had last chosen it.
                if (res && this.PrevPanMode && !this.IsInPanMode)
                {
                    this.IsInPanMode = true;
                    this.RaisePropertyChanged("IsInPanMode");
                }

                return res;
            }
        }

        /// <summary> Gets a value indicating whether there is horizontal scrolling possible. </summary>
        /// <value>
        /// <c>true</c> if this instance is horizontally scrollable; otherwise, <c>false</c>.
        /// </value>
        public bool HorizontalScrollRequired
        {
            get
            {
                // Scrolling is possible only when the left limit is below the right limit. Both
                // are rounded to 4 decimals, so tiny floating-point gaps do not count.
                return this.ScrollLeft - this.ScrollRight < 0;
            }
        }

        /// <summary> Gets a value indicating whether there is vertical scrolling possible. </summary>
        /// <value>
        /// <c>true</c> if this instance is vertically scrollable; otherwise, <c>false</c>.
        /// </value>
        public bool VerticalScrollRequired
        {
            get
            {
                return this.ScrollTop - this.ScrollBottom < 0;
            }
        }

        /// <summary>
        /// Gets the zoom level values.
        /// </summary>
        /// <value>
        /// The zoom level values.
        /// </value>
        public IList<string> ZoomLevelValues
        {
            get
            {
                // A null or empty list from ScrollInfo falls back to the built-in levels. Only
                // levels within the min and max zoom are offered.
                IEnumerable<double> values = this.ScrollInfo.ZoomLevelValues == null || this.ScrollInfo.ZoomLevelValues.IsEmpty() ?
                    FallbackZoomLevelValues : this.ScrollInfo.ZoomLevelValues;

                return values
                    .Where(z => z >= this.ScrollInfo.MinZoomLevel && z <= this.ScrollInfo.MaxZoomLevel)
                    .Select(z => string.Format("{0} {1}", (int)(z * 100), CultureInfo.CurrentCulture.NumberFormat.PercentSymbol))
                    .ToList();
            }
        }

        /// <summary>
        /// Gets or sets the center x position when zooming.
        /// </summary>
        /// <value>
        /// The original origin.
        /// </value>
        public double ZoomCenterX
        {
            get
            {
                // The center is given in unzoomed content units, rounded to a whole number.
                return Math.Round(this.LatestZoomCenterEquivalentActualPoint.X);
            }

            set
            {
                if (!this.HorizontalScrollRequired)
                {
                    return;
                }

                Point latestZoomCenter = this.LatestZoomCenterEquivalentActualPoint;

                Point newZoomCenter = latestZoomCenter;
                newZoomCenter.X = value;

                // The change in center is scaled back by the content zoom factor before it is
                // added to the scroll position.
                double xPosition = this.ScrollX + ((newZoomCenter.X - latestZoomCenter.X) * ContentLevelZoomFactor.Width);

                // The result is kept 1 unit inside the range, because the ScrollX setter throws
                // outside ScrollLeft..ScrollRight.
                if (xPosition < this.ScrollLeft)
                {
                    xPosition = this.ScrollLeft + 1;
                }
                else if (xPosition > this.ScrollRight)
                {
                    xPosition = this.ScrollRight - 1;
                }

                this.ScrollX = xPosition;
            }
        }

        /// <summary>
        /// Gets or sets the center y position when zooming.
        /// </summary>
        /// <value>  The origin y. </value>
        public double ZoomCenterY
        {
            get
            {
                return Math.Round(this.LatestZoomCenterEquivalentActualPoint.Y);
            }

            set
            {
                if (!this.VerticalScrollRequired)
                {
                    return;
                }

                Point latestZoomCenter = this.LatestZoomCenterEquivalentActualPoint;

                Point newZoomCenter = latestZoomCenter;
                newZoomCenter.Y = value;

                double yPosition = this.ScrollY + ((newZoomCenter.Y - latestZoomCenter.Y) * ContentLevelZoomFactor.Height);

                // The result is kept 1 unit inside the range, because the ScrollY setter throws
                // outside ScrollTop..ScrollBottom.
                if (yPosition < this.ScrollTop)
                {
                    yPosition = this.ScrollTop + 1;
                }
                else if (yPosition > this.ScrollBottom)
                {
                    yPosition = this.ScrollBottom - 1;
                }

                this.ScrollY = yPosition;
            }
        }

        /// <summary>
        /// Gets the latest zoom center equivalent actual point.
        /// </summary>
        /// <value>
        /// The latest zoom center equivalent actual point.
        /// </value>
        private Point LatestZoomCenterEquivalentActualPoint
        {
            get
            {
                // Zoom center is denoted by the center of the viewport.
                Point latestZoomCenter = this.Viewport.TopLeft + ((Vector)this.Viewport.Size / 2);

                // The center of the viewport has to be converted into actual size by removing the zoom effect.
                latestZoomCenter.X = latestZoomCenter.X / this.ContentLevelZoomFactor.Width;
                latestZoomCenter.Y = latestZoomCenter.Y / this.ContentLevelZoomFactor.Height;

                return latestZoomCenter;
            }
        }

        /// <summary>
        /// Gets or sets the content level zoom factor.
        /// </summary>
        /// <value>
        /// The content level zoom factor.
        /// </value>
        public Size ContentLevelZoomFactor
        {
            get
            {
                return this.contentLevelZoomFactor;
            }

            set
            {
                this.contentLevelZoomFactor = value;
                this.RaisePropertyChanged("ZoomCenterX", "ZoomCenterY");
            }
        }

        /// <summary>
        /// Gets or sets the actual zoom level.
        /// </summary>
        /// <value>
        /// The zoom level.
        /// </value>
        public double ZoomLevel
        {
            get
            {
                return this.zoomLevel;
            }

            set
            {
                // zoom to the center of the current viewport
                this.ZoomTo(value, this.Viewport.TopLeft + ((Vector)this.Viewport.Size / 2));
            }
        }

        /// <summary> Gets or sets the zoom level as a percentage string. </summary>
        /// <value> The zoom level percent. </value>
        public string ZoomLevelAsString
        {
            get
            {
                return string.Format(
                        "{0} {1}", (int)Math.Round(this.ZoomLevel * 100), CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);
            }

            set
            {
                // Text input is ignored until the first window size has been applied.
                if (string.IsNullOrEmpty(value) || this.isInitialWindowSize)
                {
                    return;
                }

                // The percent symbol and anything after it are cut off. NumberStyles.None then
                // accepts only digits, so "150 %" parses as 150 and "1.5" is rejected.
                int index = value.IndexOf(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, StringComparison.CurrentCulture);
                if (index != -1)
                {
                    value = value.Substring(0, index);
                }

                int zoomPercent;
                if (int.TryParse(value.Trim(), NumberStyles.None, CultureInfo.CurrentCulture, out zoomPercent))
                {
                    this.ZoomLevel = zoomPercent / 100.0;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not this.isZoomDisabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this.isZoomDisabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsZoomDisabled
        {
            get
            {
                return this.isZoomDisabled;
            }

            set
            {
                // The compare runs first so an unchanged value raises no notification.
                if (this.IsZoomDisabled != value)
                {
                    this.isZoomDisabled = value;
                    this.RaisePropertyChanged(() => this.IsZoomDisabled);
                }
            }
        }

        /// <summary> Gets or sets a previous value indicating whether this instance is in pan mode. </summary>
        /// <value> <c>true</c> if this instance is in pan mode; otherwise, <c>false</c>. </value>
        public bool PrevPanMode
        {
            get { return this.prevPanMode; }
            set
            {
                this.prevPanMode = value;
                this.RaisePropertyChanged(() => this.PrevPanMode);
            }
        }
        #endregion

        #region commands

        /// <summary>
        /// Gets whether or not this instance is in pan mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in pan mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsInPanMode
        {
            get { return this.isInPanMode; }
            set
            {
                if (this.isInPanMode != value)
                {
                    this.isInPanMode = value;
                    if (value)
                    {
                        // Pan mode and zoom-box mode exclude each other; setting one clears the
                        // other.
                        this.IsInZoomMode = false; // cannot be pan and zoom mode
                    }

                    this.RaisePropertyChanged(() => this.IsInPanMode);
                }
            }
        }

        /// <summary>
        /// Gets whether or not this instance is in zoom mode
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in zoom mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsInZoomMode
        {
            get { return this.isInZoomBoxMode; }
            set
            {
                if (this.isInZoomBoxMode != value)
                {
                    this.isInZoomBoxMode = value;
                    if (value)
                    {
                        this.IsInPanMode = false; // cannot be pan and zoom mode
                    }

                    this.RaisePropertyChanged(() => this.IsInZoomMode);
                }
            }
        }

        /// <summary> Gets the zoom in command. </summary>
        public ICommand ZoomInCommand
        {
            get
            {
                return RelayCommand.Create(ref this.zoomInCommand, () =>
                {
                    this.ZoomLevel = this.ZoomIncrementAsZoomAbsolute(1);
                }, () => !this.ZoomLevel.IsCloseTo(this.ScrollInfo.MaxZoomLevel));
            }
        }

        /// <summary> Gets the zoom out command. </summary>
        public ICommand ZoomOutCommand
        {
            get
            {
                return RelayCommand.Create(ref this.zoomOutCommand, () =>
                {
                    this.ZoomLevel = this.ZoomIncrementAsZoomAbsolute(-1);
                }, () => !this.ZoomLevel.IsCloseTo(this.ScrollInfo.MinZoomLevel));
            }
        }

        /// <summary> Gets the zoom to fit command. </summary>
        public ICommand ZoomToFitCommand
        {
            get
            {
                return RelayCommand.Create(ref this.zoomToFitCommand, this.ZoomToFit);
            }
        }

        /// <summary> Gets the zoom command. </summary>
        public ICommand ZoomCommand
        {
            get
            {
                return RelayCommand<double?>.Create(ref this.zoomCommand, v =>
                {
                    if (v != null)
                    {
                        this.ZoomLevel = v.Value;
                    }
                }, v => v != null);
            }
        }

        public ICommand PanCommand
        {
            get
            {
                return RelayCommand<bool?>.Create(ref this.panCommand, v =>
                {
                    if (v != null)
                    {
                        // The choice is also saved as PrevPanMode so that IsPanAvailable can bring
                        // pan mode back later.
                        this.IsInPanMode = v.Value;
                        this.PrevPanMode = v.Value;
                        this.RaisePropertyChanged("IsInPanMode", "PrevPanMode");
                    }
                }, v => v != null);
            }
        }

        #endregion

        #region protected properties

        public double ScrollX
        {
            get
            {
                return this.Viewport.X;
            }

            set
            {
                // Values outside the current scroll range throw instead of being clamped.
                ThrowHelper.ThrowIfArgumentOutOfRange((value < this.ScrollLeft) || (value > this.ScrollRight), "ScrollX");

                this.viewport.X = value;

                this.OnViewportChanged(false, false, this.IsInPanMode);
                this.RaisePropertyChanged("ScrollX", "Viewport", "TransformToContent", "TransformToWindow", "ZoomLevel");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets or sets the Y position of the viewport.
        /// </summary>
        /// <value>
        /// The Y position of the viewport.
        /// </value>
        public double ScrollY
        {
            get
            {
                return this.Viewport.Y;
            }

            set
            {
                // Values outside the current scroll range throw instead of being clamped.
                ThrowHelper.ThrowIfArgumentOutOfRange((value < this.ScrollTop) || (value > this.ScrollBottom), "ScrollY");

                this.viewport.Y = value;

                this.OnViewportChanged(false, false, this.IsInPanMode);
                this.RaisePropertyChanged("ScrollY", "Viewport", "TransformToContent", "TransformToWindow", "ZoomLevel");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets the scroll left edge.
        /// </summary>
        /// <value>
        /// The scroll left edge.
        /// </value>
        public double ScrollLeft
        {
            get
            {
                return Math.Round(this.scrollLeft, 4);
            }

            private set
            {
                this.scrollLeft = value;
            }
        }

        /// <summary>
        /// Gets the scroll right edge.
        /// </summary>
        /// <value>
        /// The scroll right edge.
        /// </value>
        public double ScrollRight
        {
            get
            {
                return Math.Round(this.scrollRight, 4);
            }

            private set
            {
                this.scrollRight = value;
            }
        }

        /// <summary>
        /// Gets the scroll top edge.
        /// </summary>
        /// <value>
        /// The scroll top edge.
        /// </value>
        public double ScrollTop
        {
            get
            {
                return Math.Round(this.scrollTop, 4);
            }

            private set
            {
                this.scrollTop = value;
            }
        }

        /// <summary>
        /// Gets the scroll bottom edge.
        /// </summary>
        /// <value>
        /// The scroll bottom edge.
        /// </value>
        public double ScrollBottom
        {
            get
            {
                return Math.Round(this.scrollBottom, 4);
            }

            private set
            {
                this.scrollBottom = value;
            }
        }

        /// <summary>
        /// Gets the width of the visual scrollbar indicator. This grows when the virtualized
        /// content can be zoomed out and shrinks when it can be zoomed in.
        /// </summary>
        /// <value>
        /// The width of the thumb.
        /// </value>
        public double ThumbWidth
        {
            get
            {
                // if we can't scroll in X, the thumb fills the whole track.
                return ((this.ScrollRight - this.ScrollLeft) + this.Viewport.Width - this.Viewport.Width) < 1.0 ?
                    double.MaxValue : this.Viewport.Width;
            }
        }

        /// <summary>
        /// Gets the height of the visual scrollbar indicator. This grows when the virtualized
        /// content can be zoomed out and shrinks when it can be zoomed in.
        /// </summary>
        /// <value>
        /// The height of the thumb.
        /// </value>
        public double ThumbHeight
        {
            get
            {
                // if we can't scroll in Y, the thumb fills the whole track.
                return ((this.ScrollBottom - this.ScrollTop) + this.Viewport.Height - this.Viewport.Height) < 1.0 ?
                    double.MaxValue : this.Viewport.Height;
            }
        }

        /// <summary>
        /// Gets the small change in X.
        /// </summary>
        /// <value>
        /// The small change X.
        /// </value>
        public double SmallChangeX
        {
            get
            {
                // A small change is one 25th of the viewport. For example, a viewport 500 wide
                // gives 20.
                return this.Viewport.Width / 25.0;
            }
        }

        /// <summary>
        /// Gets the small change in Y.
        /// </summary>
        /// <value>
        /// The small change Y.
        /// </value>
        public double SmallChangeY
        {
            get
            {
                return this.Viewport.Height / 25.0;
            }
        }

        /// <summary>
        /// Gets the large change in X.
        /// </summary>
        /// <value>
        /// The large change X.
        /// </value>
        public double LargeChangeX
        {
            get
            {
                return this.Viewport.Width;
            }
        }

        /// <summary>
        /// Gets the large change in Y.
        /// </summary>
        /// <value>
        /// The large change Y.
        /// </value>
        public double LargeChangeY
        {
            get
            {
                return this.Viewport.Height;
            }
        }
        #endregion

        #region private properties

        /// <summary>
        /// Gets the workspace bounds.
        /// </summary>
        /// <value>
        /// The workspace bounds.
        /// </value>
        private Rect WorkspaceBounds
        {
            get
            {
                // Without ScrollInfo the workspace is an empty rect, so no scrolling is possible.
                if (this.ScrollInfo == null)
                {
                    return new Rect();
                }

                if (this.ScrollInfo.UseHostExtentsAs100Zoom)
                {
                    // In this mode the workspace is the window itself, taken at 100 %.
                    return new Rect(this.WindowSize);
                }
                else
                {
                    Rect rect = this.extents;
                    // The margins are in window pixels, so they are divided by the zoom to get
                    // content units. For example, a 20 px margin at zoom 2 adds 10 content units.
                    rect.X -= this.margin.Left / this.ZoomLevel;
                    rect.Y -= this.margin.Top / this.ZoomLevel;
                    rect.Width += (this.margin.Left + this.margin.Right) / this.ZoomLevel;
                    rect.Height += (this.margin.Top + this.margin.Bottom) / this.ZoomLevel;

                    return rect;
                }
            }
        }

        /// <summary>
        /// Gets or sets the zoom level percentage between 0.0-100.0.
        /// </summary>
        /// <value>
        /// The zoom level percent.
        /// </value>
        public double ZoomPercent
        {
            get
            {
                return this.ZoomLevel * 100.0;
            }

            set
            {
                this.ZoomLevel = value / 100.0;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Zooms to the specified zoom level.
        /// </summary>
        /// <param name="zoomLevel">The zoom level.</param>
        /// <param name="position">The position.</param>
        public void ZoomTo(double zoomLevel, Point? position)
        {
            // A missing position, or one outside the workspace, falls back to the workspace
            // center.
            if ((position == null) || !this.WorkspaceBounds.Contains(position.Value))
            {
                // zoom to the center of the workspace
                position = this.WorkspaceBounds.TopLeft + ((Vector)this.WorkspaceBounds.Size / 2);
            }

            // percentage form Center of Zooming to TopLeft corner of viewport
            var posCenter = new Vector((position.Value.X - this.Viewport.X) / this.Viewport.Width, (position.Value.Y - this.Viewport.Y) / this.Viewport.Height);

            // SetZoom returns false while zoom is disabled, and then the viewport is left
            // untouched.
            if (this.SetZoom(zoomLevel))
            {
                // The scroll range must be recalculated before the *ScrollRequired checks below,
                // because they read ScrollLeft, ScrollRight, ScrollTop and ScrollBottom.
                this.CalculateScrollExtents();

                // If an axis cannot scroll, the content is placed by the configured alignment
                // instead of by the zoom point.
                double xPosition = this.HorizontalScrollRequired ? position.Value.X - (posCenter.X * this.Viewport.Width) : this.GetAlignedPosition().X;
                double yPosition = this.VerticalScrollRequired ? position.Value.Y - (posCenter.Y * this.Viewport.Height) : this.GetAlignedPosition().Y;

                this.SetPosition(new Point(xPosition, yPosition), false);

                this.OnViewportChanged(true, true, this.IsInPanMode);
            }
        }

        /// <summary>
        /// Zooms to rectangle.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        public void ZoomTo(Rect rect)
        {
            this.SetViewport(rect);
        }

        /// <summary>
        /// Zooms to fit the entire content.
        /// </summary>
        public void ZoomToFit()
        {
            // Fit is applied at once and then again at render priority, because scrollbars
            // appearing or disappearing after the first layout can change the available size.
            this.ZoomToFit(double.PositiveInfinity);

            // Redo zoom to fit after rendering to address scrollbar layout
            Dispatcher.CurrentDispatcher.InvokeAsync(
                () => this.ZoomToFit(double.PositiveInfinity),
                DispatcherPriority.Render);
        }

        /// <summary>
        /// Pans using a vector offset, and clamps to the maximum content size.
        /// </summary>
        /// <param name="offset">The offset vector to apply.</param>
        public void Pan(Vector offset)
        {
            this.SetPosition(this.Viewport.TopLeft - offset, true);

            this.OnViewportChanged(true, false, this.IsInPanMode);
        }

        /// <summary>
        /// Pans to an absolute position in the visual.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        public void PanTo(Rect rect)
        {
            if ((rect.Width > this.Viewport.Width) || (rect.Height > this.Viewport.Height))
            {
                this.SetViewport(rect);
            }
            else
            {
                var offset = new Vector();

                if (rect.Right > this.Viewport.Right)
                {
                    offset.X = this.Viewport.Right - rect.Right;
                }
                else if (rect.Left < this.Viewport.Left)
                {
                    offset.X = this.Viewport.Left - rect.Left;
                }

                if (rect.Bottom > this.Viewport.Bottom)
                {
                    offset.Y = this.Viewport.Bottom - rect.Bottom;
                }
                else if (rect.Top < this.Viewport.Top)
                {
                    offset.Y = this.Viewport.Top - rect.Top;
                }

                this.Pan(offset);
            }
        }
        #endregion
        void IPartImportsSatisfiedNotification.OnImportsSatisfied() { }

        #region private methods

        /// <summary>
        /// Zooms to the platform's maximum size (<= maxZoom).
        /// </summary>
        /// <param name="maxZoom">The maximum zoom between 0.1-/infinity</param>
        private void ZoomToFit(double maxZoom)
        {
            var available = new Size(
                Math.Max(0.0, this.WindowSize.Width - this.margin.Left - this.margin.Right),
                Math.Max(0.0, this.WindowSize.Height - this.margin.Top - this.margin.Bottom));

            // An empty extents width or height divides by zero; the infinity or NaN that results
            // is then clamped by SetZoom.
            double zoomX = available.Width / this.extents.Width;
            double zoomY = available.Height / this.extents.Height;

            double zoom = Math.Min(zoomX, zoomY);
            // The zoom is truncated down to whole percent so the content is never larger than the
            // window. For example, 0.678 becomes 0.67.
            zoom = Math.Floor(zoom * 100.0) / 100.0;
            // ZoomToFitMax100 passes 1.0, so small content is not enlarged past 100 %.
            zoom = Math.Min(zoom, maxZoom);

            if (this.SetZoom(zoom))
            {
                this.CalculateScrollExtents();
                this.SetPosition(this.GetAlignedPosition(), false);
                // The pan flag is false so that the scroll extents are always recalculated after a
                // fit.
                this.OnViewportChanged(true, true, false);
            }
        }

        /// <summary>
        /// Calculates the new zoom level based on the next percent value that is at the increment in the current direction.
        /// </summary>
        /// <param name="increment">The increment to zoom.</param>
        /// <returns>
        /// The new calculated zoom level.
        /// </returns>
        private double ZoomIncrementAsZoomAbsolute(int increment)
        {
            // Steps go through multiples of 20 %. For example, from 130 % in gives 120 + 20 = 140
            // %; out gives 120 %, because the remainder is dropped instead of stepping a full 20
            // further down. From 120 % out gives 100 %.
            int zoomPercent = (int)Math.Round(this.ZoomLevel * 100);
            int remainder = zoomPercent % 20;
            if (remainder != 0 && increment < 0)
            {
                // Round down to nearest multiple of 20 for zooming out.
                increment++;
            }

            // Values below the minimum or above the maximum are clamped later in SetZoom.
            return (zoomPercent - remainder + (20 * increment)) / 100.0;
        }

        /// <summary>
        /// Zooms the maximum area of the current viewport.
        /// </summary>
        /// <param name="rect">The rectangle.</param>
        private void SetViewport(Rect rect)
        {
            // An empty rect carries infinite or negative sizes, so it is ignored rather than
            // zooming with them.
            if (rect.IsEmpty)
            {
                return;
            }

            // Unlike ZoomToFit, the margins are not subtracted here, so the rect fills the whole
            // window.
            var available = new Size(Math.Max(0.0, this.WindowSize.Width), Math.Max(0.0, this.WindowSize.Height));

            double zoomX = available.Width / rect.Width;
            double zoomY = available.Height / rect.Height;

            double zoom = Math.Min(zoomX, zoomY);

            if (this.SetZoom(zoom))
            {
                this.CalculateScrollExtents();

                Point position = new Point();

                // check if there is a scroll required, meaning that the viewport width is smaller than the rect and
                // zooming does not max out the canvas.
                position.X = this.HorizontalScrollRequired ? rect.X + ((rect.Width - this.Viewport.Width) / 2) : this.GetAlignedPosition().X;
                position.Y = this.VerticalScrollRequired ? rect.Y + ((rect.Height - this.Viewport.Height) / 2) : this.GetAlignedPosition().Y;

                this.SetPosition(position, false);

                this.OnViewportChanged(true, true, this.IsInPanMode);
            }
        }

        /// <summary>
        /// Sets the zoom.
        /// </summary>
        /// <param name="zoom">The zoom.</param>
        /// <returns>Whether or not the operation was carried out</returns>
        private bool SetZoom(double zoom)
        {
            // While zoom is disabled, both the zoom level and the viewport size stay unchanged.
            if (this.isZoomDisabled)
            {
                return false;
            }

            // The zoom is clamped to the ScrollInfo range, and the viewport size follows it in
            // content units. For example, a window 800 wide at zoom 2 gives a viewport 400 wide.
            this.zoomLevel = Math.Max(this.ScrollInfo.MinZoomLevel, Math.Min(zoom, this.ScrollInfo.MaxZoomLevel));
            this.viewport.Width = this.WindowSize.Width / this.ZoomLevel;
            this.viewport.Height = this.WindowSize.Height / this.ZoomLevel;

            return true;
        }

        /// <summary>
        /// Sets the position.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="isPanning">Whether or not this is a panning command.</param>
        private void SetPosition(Point point, bool isPanning)
        {
            // Panning clamps to the current scroll range, and an axis that cannot scroll is never
            // moved. Other moves clamp to the workspace bounds.
            if (isPanning)
            {
                if (this.HorizontalScrollRequired)
                {
                    this.viewport.X = Math.Max(this.ScrollLeft, Math.Min(point.X, this.ScrollRight));
                }

                if (this.VerticalScrollRequired)
                {
                    this.viewport.Y = Math.Max(this.ScrollTop, Math.Min(point.Y, this.ScrollBottom));
                }
            }
            else
            {
                if (this.HorizontalScrollRequired || this.ScrollInfo.UseHostExtentsAs100Zoom)
                {
                    // The viewport is held inside the workspace: its left edge is at least Left
                    // and at most Right minus the viewport width.
                    this.viewport.X = Math.Max(this.WorkspaceBounds.Left, Math.Min(point.X, this.WorkspaceBounds.Right - this.viewport.Width));
                }
                else
                {
                    // Without scrolling, the aligned position is used as given, even when the
                    // viewport lies outside the workspace.
                    this.viewport.X = point.X;
                }

                if (this.VerticalScrollRequired || this.ScrollInfo.UseHostExtentsAs100Zoom)
                {
                    this.viewport.Y = Math.Max(this.WorkspaceBounds.Top, Math.Min(point.Y, this.WorkspaceBounds.Bottom - this.viewport.Height));
                }
                else
                {
                    this.viewport.Y = point.Y;
                }
            }
        }

        /// <summary>
        /// Called when scroll info content changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The PropertyChangedEventArgs</param>
        private void OnModelExtentsChanged(object sender, PropertyChangedEventArgs e)
        {
            // The old extents are kept so that a shift of the content's left or top edge can be
            // carried over to the viewport origin.
            var oldExtents = this.extents;
            this.extents = this.ScrollInfo.ScrollableExtents;
            this.margin = this.ScrollInfo.Margin;

            this.CalculateScrollExtents();

            // An axis whose edges are adjusted for below starts from the current position.
            Point position = new Point(this.Viewport.X, this.Viewport.Y);

            // make adjustments to viewport origin to account for translation caused by the change in the canvas.
            if (this.HorizontalScrollRequired)
            {
                // The origin is only shifted when the far edge also moved. Otherwise position.X
                // stays where it was and SetPosition clamps it.
                if (oldExtents.Right != this.extents.Right)
                {
                    position.X = this.Viewport.X + this.extents.Left - oldExtents.Left;
                }
            }
            else
            {
                position.X = this.GetAlignedPosition().X;
            }

            if (this.VerticalScrollRequired)
            {
                if (oldExtents.Bottom != this.extents.Bottom)
                {
                    position.Y = this.Viewport.Y + this.extents.Top - oldExtents.Top;
                }
            }
            else
            {
                position.Y = this.GetAlignedPosition().Y;
            }

            this.SetPosition(position, false);

            // don't affect any transforms
            this.OnViewportChanged(true, false, false);
        }

        /// <summary>
        /// Called when an operation that affects the viewport completes.
        /// </summary>
        /// <param name="propertyChange">if set to <c>true</c> then changes.</param>
        /// <param name="isZooming">if set to <c>true</c> [is zooming].</param>
        /// <param name="isPanning">if set to <c>true</c> [is panning].</param>
        private void OnViewportChanged(bool propertyChange, bool isZooming, bool isPanning)
        {
            // A zero zoom has no invertible transform, so both transforms are dropped and the
            // getters fall back to the identity.
            if (this.ZoomLevel.IsCloseTo(0))
            {
                this.transformToWindow = null;
                this.transformToContent = null;
            }
            else
            {
                // Content-to-window is translate then scale: a content point at (ScrollX+10,
                // ScrollY) at zoom 2 lands at window (20, 0). The order of the two children
                // matters; swapping them would scale the scroll offset too.
                this.transformToWindow = new TransformGroup { Children = { new TranslateTransform(-this.ScrollX, -this.ScrollY), new ScaleTransform(this.ZoomLevel, this.ZoomLevel) } };
                // The content transform is always the exact inverse of the window transform, so
                // the two stay consistent after every viewport change.
                this.transformToContent = (Transform)this.TransformToWindow.Inverse;
            }

            // Non-short-circuit OR, so the extents are recalculated for any non-pan change and for
            // every zoom; a plain pan keeps the range it started with.
            if (!isPanning | isZooming)
            {
                this.CalculateScrollExtents();
            }

            // Pan mode is switched off whenever the content no longer needs scrolling in either
            // direction.
            if (this.IsInPanMode && !this.IsPanAvailable)
            {
                this.IsInPanMode = false;
            }

            if (propertyChange)
            {
                this.RaisePropertyChanged(
                    "ZoomLevel", "ZoomLevelAsString", "ZoomCenterX", "ZoomCenterY",
                    "ScrollX", "ScrollY", "LargeChangeX", "LargeChangeY",
                    "SmallChangeX", "SmallChangeY", "ScrollLeft", "ScrollRight",
                    "ScrollTop", "ScrollBottom", "HorizontalScrollRequired", "VerticalScrollRequired",
                    "IsPanAvailable", "ThumbWidth", "ThumbHeight", "Viewport", "TransformToContent", "TransformToWindow");

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Calculates the scroll information.
        /// </summary>
        private void CalculateScrollExtents()
        {
            var currentWorkspace = this.WorkspaceBounds;
            var currentViewport = this.Viewport;

            // When the viewport is at least as wide as the workspace the range collapses to 0..0,
            // which makes HorizontalScrollRequired false.
            if (currentViewport.Width >= currentWorkspace.Width)
            {
                // can't scroll horizontally
                this.ScrollLeft = this.ScrollRight = 0;
            }
            else
            {
                // can scroll backwards if part of viewport is hanging off the left hand side
                this.ScrollLeft = Math.Min(currentWorkspace.Left, this.Viewport.Left);

                // can scroll forwards if viewport end is beyond the workspace. Can scroll backwards by at most
                // the length of the part of the viewport hanging out beyond the end of the workspace
                this.ScrollRight = Math.Max(currentWorkspace.Right, this.Viewport.Right) - this.Viewport.Width;
            }

            if (this.Viewport.Height >= currentWorkspace.Height)
            {
                // can't scroll vertically
                this.ScrollTop = this.ScrollBottom = 0;
                // The return only skips the vertical part; the horizontal range has already been
                // set above it.
                return;
            }

            // can scroll backwards if part of viewport is hanging off the top
            this.ScrollTop = Math.Min(currentWorkspace.Top, this.Viewport.Top);

            // can scroll forwards if viewport bottom edge is beyond the workspace. Can scroll backwards
            // by at most the length of the part of the viewport hanging out beyond the end of the workspace.
            this.ScrollBottom = Math.Max(currentWorkspace.Bottom, this.Viewport.Bottom) - this.Viewport.Height;
        }

        /// <summary>
        /// Sets view of the content according to zoom configuration.
        /// </summary>
        private void SetInitialViewport()
        {
            switch (this.ScrollInfo.InitialZoom)
            {
                case InitialZoomMode.Zoom100:
                    // At 100 % the zoom is set first. Alignment is deferred to the dispatcher so
                    // it runs after the layout has settled.
                    this.SetZoom(1);
                    this.OnViewportChanged(true, true, false);

                    Dispatcher.CurrentDispatcher.InvokeAsync(() =>
                    {
                        this.SetPosition(this.GetAlignedPosition(), false);
                        this.OnViewportChanged(true, false, false);
                    });
                    break;
                case InitialZoomMode.ZoomToFit:
                    this.ZoomToFit(double.PositiveInfinity);
                    break;
                case InitialZoomMode.ZoomToFitMax100:
                    this.ZoomToFit(1.0);
                    break;
            }
        }

        private Point GetAlignedPosition()
        {
            double x;
            switch (this.ScrollInfo.HorizontalContentAlignment)
            {
                case HorizontalAlignment.Left: x = this.WorkspaceBounds.Left; break;
                case HorizontalAlignment.Right: x = this.WorkspaceBounds.Right - this.Viewport.Width; break;
                // Any alignment other than Left or Right is treated as centered. For example, a
                // workspace 1000 wide and a viewport 400 wide give X 300.
                default: x = this.WorkspaceBounds.Left + ((this.WorkspaceBounds.Width - this.Viewport.Width) / 2); break;
            }

            double y;
            switch (this.ScrollInfo.VerticalContentAlignment)
            {
                case VerticalAlignment.Top: y = this.WorkspaceBounds.Top; break;
                case VerticalAlignment.Bottom: y = this.WorkspaceBounds.Bottom - this.Viewport.Height; break;
                // Any alignment other than Top or Bottom is treated as centered.
                default: y = this.WorkspaceBounds.Top + ((this.WorkspaceBounds.Height - this.Viewport.Height) / 2); break;
            }

            return new Point(x, y);
        }

        #endregion
    }
}
