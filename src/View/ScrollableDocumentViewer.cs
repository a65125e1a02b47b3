/*
 * Hosts zoomable content whose zoom and pan state lives in a separate viewport object, and turns
 * mouse, wheel, Escape, drag and timer input into Pan and ZoomTo calls on it. Handlers go onto the
 * template's content grid only while a viewport is set and the control is loaded. The Loaded and
 * Unloaded handlers swap each other, so the wiring is redone after every reload, and replacing the
 * viewport moves the wiring across. A pan is a mouse-capture gesture whose anchor, button and flag
 * are shared by the down, move and up handlers. The viewport's IsInZoomMode flag creates and
 * removes a zoom-box adorner.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using ElleLix.Client.ViewApp;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;
using ElleLix.Visualization.Layout.ViewModel;
using JaldeMex.Common.Util;

namespace ElleLix.Visualization.Layout.View
{
    /// <summary>
    ///     A class which provides the ability to display a piece of content, which can be zoomed, panned and also shown unzoomed.
    /// </summary>
    /// <remarks>
    ///     One key aspect of this class is that it also allows you to display
    ///     another element unzoomed beside the zoomed element, for use cases where you want
    ///     to house a navigation tree alongside a zoomable area, or even alongside another zoomable area.
    ///     In WPF, the ScrollViewer class provides panning and scrolling capabilities, but not zooming. If you attempt to
    ///     apply a scale transform to the
    ///     scrolled content after the scrollviewer has computed the scrollbars, the latter do not update to match the new
    ///     extent of the content.
    ///     This control also adds scrollbar support hosted internally to the zoom/pan framework.
    /// </remarks>
    [TemplatePart(Name = PartPanLayer, Type = typeof(Border))]
    [TemplatePart(Name = PartContentRoot, Type = typeof(Grid))]
    [ExcludeFromCodeCoverage]
    public class ScrollableDocumentViewer : ContentControl
    {
        public static readonly DependencyProperty ZoomedContentProperty;
        public static readonly DependencyProperty FixedContentProperty;
        public static readonly DependencyProperty ViewportProperty;
        public static readonly DependencyProperty ContentFlowDirectionProperty;
        public static readonly DependencyProperty ShowZoomControlProperty;
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty;
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty;
        public static readonly DependencyProperty ZoomNotchOffsetProperty;
        public static readonly DependencyProperty ZoomControlOptionsProperty;
        public static readonly DependencyProperty AutoPanProperty;
        /// <summary>
        /// Registered as an inherited attached property, so a value set on an ancestor reaches this
        /// viewer; its change callback acts only when the changed object is a viewer itself.
        /// </summary>
        public static readonly DependencyProperty DelayInitialZoomProperty;
        private const string PartPanLayer = "PART_PanLayer";
        private const string PartContentRoot = "PART_ContentRoot";
        /// <summary>
        /// Width of the band along each edge of the content grid in which auto-pan starts to move
        /// the content, in the grid's own units.
        /// </summary>
        private const double autoPanTolerance = 20.0;

        private readonly DispatcherTimer autoPanTimer;
        /// <summary>
        /// Resolved once from the application's services; it stays null when there is no
        /// application or no such service, and touch registration is then skipped.
        /// </summary>
        private readonly IPanZoomTouchProvider touchProvider;
        private ZoomBoxAdorner zoomAdorner;
        /// <summary>
        /// Mouse position at the start of a pan, already mapped into content coordinates; each move
        /// is measured against it.
        /// </summary>
        private Point startPan;
        /// <summary>
        /// Only this button's release, or its state no longer being pressed, ends the current pan.
        /// </summary>
        private MouseButton panButton;
        /// <summary>
        /// True from a successful mouse capture until EndPanning; while true, CanZoom is false, so
        /// the wheel cannot zoom during a pan.
        /// </summary>
        private bool isPanning;

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline",
            Justification = "Overriding default behaviour.")]
        // static initializer required to avoid having to specify fully qualified names for all dependency properties
        static ScrollableDocumentViewer()
        {
            ZoomedContentProperty = DependencyProperty.Register("ZoomedContent",
                typeof(object), typeof(ScrollableDocumentViewer), new FrameworkPropertyMetadata(null));
            FixedContentProperty = DependencyProperty.Register("FixedContent",
                typeof(object), typeof(ScrollableDocumentViewer), new FrameworkPropertyMetadata(null));
            // Its change callback moves the viewport subscription and the grid's input handlers
            // from the old viewport to the new one.
            ViewportProperty = DependencyProperty.Register("Viewport",
                typeof(IScrollableViewport), typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(null, OnViewportChanged));
            ContentFlowDirectionProperty = DependencyProperty.Register("ContentFlowDirection",
                typeof(FlowDirection), typeof(ScrollableDocumentViewer));
            ShowZoomControlProperty = DependencyProperty.Register("ShowZoomControl",
                typeof(bool), typeof(ScrollableDocumentViewer), new FrameworkPropertyMetadata(true));
            HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility",
                typeof(PaneScrollBarVisibility), typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(PaneScrollBarVisibility.Always));
            VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility",
                typeof(PaneScrollBarVisibility), typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(PaneScrollBarVisibility.Always));
            ZoomNotchOffsetProperty = DependencyProperty.Register("ZoomNotchOffset",
                typeof(double), typeof(ScrollableDocumentViewer));
            ZoomControlOptionsProperty = DependencyProperty.Register("ZoomControlOptions",
                typeof(ZoomControlOptions), typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(ZoomControlOptions.None));
            AutoPanProperty = DependencyProperty.Register("AutoPan", typeof(bool), typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(false, OnAutoPanChanged));
            DelayInitialZoomProperty = DependencyProperty.RegisterAttached("DelayInitialZoom", typeof(bool),
                typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits,
                    OnDelayInitialZoomChanged));
            // The default style supplies the template; PanLayer and ContentRoot are looked up in
            // it by the part names declared on the class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(typeof(ScrollableDocumentViewer)));
            HorizontalContentAlignmentProperty.OverrideMetadata(typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(HorizontalAlignment.Center));
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(ScrollableDocumentViewer),
                new FrameworkPropertyMetadata(VerticalAlignment.Center));
        }

        public ScrollableDocumentViewer()
            : base()
        {
            touchProvider =
                (IPanZoomTouchProvider)ViewApplication.Application?.GetService(typeof(IPanZoomTouchProvider));
            autoPanTimer = new DispatcherTimer();
            autoPanTimer.Tick += OnAutoPanTick;
            // At 25 ms the timer fires about 40 times a second, and each tick pans by a step that
            // grows with how far the mouse is past the edge band.
            autoPanTimer.Interval = TimeSpan.FromMilliseconds(25);
        }

        public object ZoomedContent
        {
            get { return GetValue(ZoomedContentProperty); }
            set { SetValue(ZoomedContentProperty, value); }
        }

        public object FixedContent
        {
            get { return GetValue(FixedContentProperty); }
            set { SetValue(FixedContentProperty, value); }
        }

        public IScrollableViewport Viewport
        {
            get { return (IScrollableViewport)GetValue(ViewportProperty); }
            set { SetValue(ViewportProperty, value); }
        }

        public FlowDirection ContentFlowDirection
        {
            get { return (FlowDirection)GetValue(ContentFlowDirectionProperty); }
            set { SetValue(ContentFlowDirectionProperty, value); }
        }

        public bool ShowZoomControl
        {
            get { return (bool)GetValue(ShowZoomControlProperty); }
            set { SetValue(ShowZoomControlProperty, value); }
        }

        public PaneScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (PaneScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public PaneScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (PaneScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public double ZoomNotchOffset
        {
            get { return (double)GetValue(ZoomNotchOffsetProperty); }
            set { SetValue(ZoomNotchOffsetProperty, value); }
        }

        public ZoomControlOptions ZoomControlOptions
        {
            get { return (ZoomControlOptions)GetValue(ZoomControlOptionsProperty); }
            set { SetValue(ZoomControlOptionsProperty, value); }
        }

        public bool AutoPan
        {
            get { return (bool)GetValue(AutoPanProperty); }
            set { SetValue(AutoPanProperty, value); }
        }

        /// <summary>
        /// Looked up in the applied template on every access, so it is null until the template has
        /// been applied.
        /// </summary>
        protected Border PanLayer
        {
            get { return GetTemplateChild(PartPanLayer) as Border; }
        }

        protected Grid ContentRoot
        {
            get { return GetTemplateChild(PartContentRoot) as Grid; }
        }

        /// <summary>
        /// The cast throws if the viewport does not also implement the internal interface; a null
        /// viewport passes through as null.
        /// </summary>
        private IScrollableViewportInternal ViewportInternal
        {
            get { return (IScrollableViewportInternal)Viewport; }
        }

        private bool CanZoom
        {
            // Reads Viewport.ScrollInfo, so callers check that a viewport is set before using
            // this.
            get { return !isPanning && Viewport.ScrollInfo.IsZoomEnabled; }
        }

        public static bool GetDelayInitialZoom(FrameworkElement element)
        {
            ThrowHelper.ThrowIfArgumentNull(element, "element");
            return (bool)element.GetValue(DelayInitialZoomProperty);
        }

        public static void SetDelayInitialZoom(FrameworkElement element, bool value)
        {
            ThrowHelper.ThrowIfArgumentNull(element, "element");
            element.SetValue(DelayInitialZoomProperty, value);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // exit pan mode if a drag is started over the pane
            if (ViewportInternal.IsInPanMode)
            {
                EndPanning();
                ViewportInternal.IsInPanMode = false;
            }
        }

        private static void OnViewportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollableDocumentViewer viewer)
            {
                viewer.OnViewportChanged((IScrollableViewportInternal)e.OldValue,
                    (IScrollableViewportInternal)e.NewValue);
            }
        }

        private static void OnAutoPanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollableDocumentViewer viewer)
            {
                viewer.OnAutoPanChanged();
            }
        }

        /// <summary>
        /// UpdateWindowSize acts only when the flag is false, so clearing the flag pushes the
        /// current grid size to the viewport at once.
        /// </summary>
        private static void OnDelayInitialZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollableDocumentViewer viewer)
            {
                viewer.UpdateWindowSize();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Returning here without unsubscribing keeps this handler on Loaded, so the wiring is
            // retried at the next load.
            if (ViewportInternal == null)
            {
                return;
            }

            UpdateWindowSize();
            // After the first successful run this handler trades places with OnUnloaded. This
            // keeps one subscription of each, and the handlers are attached once per load.
            Loaded -= OnLoaded;
            Unloaded += OnUnloaded;
            AttachEvents();
            // Auto-pan stopped at unload resumes.
            OnAutoPanChanged();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
            Loaded += OnLoaded;
            // Mirrors OnLoaded. The timer stops with the control, and OnLoaded restarts it if
            // AutoPan is still true.
            DetachEvents();
            autoPanTimer.Stop();
        }

        private void AttachEvents()
        {
            // Going through WeakEventManager means the grid holds no strong reference to this
            // viewer through these handlers.
            WeakEventManager<Grid, MouseButtonEventArgs>.AddHandler(ContentRoot, "MouseDown", OnMouseDown);
            WeakEventManager<Grid, MouseEventArgs>.AddHandler(ContentRoot, "MouseMove", OnMouseMove);
            WeakEventManager<Grid, MouseButtonEventArgs>.AddHandler(ContentRoot, "MouseUp", OnMouseUp);
            WeakEventManager<Grid, MouseWheelEventArgs>.AddHandler(ContentRoot, "MouseWheel", OnMouseWheel);
            WeakEventManager<Grid, SizeChangedEventArgs>.AddHandler(ContentRoot, "SizeChanged", OnSizeChanged);
            // PreviewKeyDown lets Escape reach the handler before any element inside the grid can
            // handle the key.
            WeakEventManager<Grid, KeyEventArgs>.AddHandler(ContentRoot, "PreviewKeyDown", OnKeyDownHandler);

            if (touchProvider != null)
            {
                // The double-click option is read only here, so changing ZoomControlOptions later
                // reaches the touch provider only after the next attach.
                touchProvider.RegisterPanZoomTouch(ContentRoot, Viewport,
                    ZoomControlOptions.HasFlag(ZoomControlOptions.DoubleClickToZoom100));
            }
        }

        private void DetachEvents()
        {
            // Each removal matches one AddHandler in AttachEvents; adding a handler to one list
            // needs the matching line here.
            WeakEventManager<Grid, MouseButtonEventArgs>.RemoveHandler(ContentRoot, "MouseDown", OnMouseDown);
            WeakEventManager<Grid, MouseEventArgs>.RemoveHandler(ContentRoot, "MouseMove", OnMouseMove);
            WeakEventManager<Grid, MouseButtonEventArgs>.RemoveHandler(ContentRoot, "MouseUp", OnMouseUp);
            WeakEventManager<Grid, MouseWheelEventArgs>.RemoveHandler(ContentRoot, "MouseWheel", OnMouseWheel);
            WeakEventManager<Grid, SizeChangedEventArgs>.RemoveHandler(ContentRoot, "SizeChanged", OnSizeChanged);
            WeakEventManager<Grid, KeyEventArgs>.RemoveHandler(ContentRoot, "PreviewKeyDown", OnKeyDownHandler);

            if (touchProvider != null)
            {
                touchProvider.UnregisterPanZoomTouch(ContentRoot);
            }
        }

        private void OnViewportChanged(IScrollableViewportInternal oldValue, IScrollableViewportInternal newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnViewportPropertyChanged;
                // Handlers were attached only while loaded, so they are detached only then; the
                // zoom box belonging to the old viewport is closed as well.
                if (IsLoaded)
                {
                    DetachEvents();
                    EndZoomBox();
                }
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += OnViewportPropertyChanged;
                if (IsLoaded)
                {
                    // Without the template's content grid there is nothing to attach to yet.
                    if (ContentRoot != null)
                    {
                        UpdateWindowSize();
                        AttachEvents();
                    }
                }
                else
                {
                    // The viewer is not loaded yet, so wiring is deferred to OnLoaded, which
                    // detaches itself after its first successful run. It is removed first so that
                    // it is subscribed once however often the viewport changes.
                    Loaded -= OnLoaded;
                    Loaded += OnLoaded;
                }

                if (oldValue != null)
                {
                    // Carries the remembered pan mode over, so swapping viewports keeps it.
                    newValue.PrevPanMode = oldValue.PrevPanMode;
                }
            }
        }

        private void OnViewportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only this property is watched; the viewport's other property changes are ignored
                // here.
                case "IsInZoomMode":
                    if (ViewportInternal.IsInZoomMode)
                    {
                        BeginZoomBox();
                    }
                    else
                    {
                        EndZoomBox();
                    }

                    break;
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateWindowSize();
        }

        private void UpdateWindowSize()
        {
            if (ViewportInternal != null && !GetDelayInitialZoom(this))
            {
                // Requires ContentRoot; this runs from the load, size-change, viewport-change and
                // inherited-flag paths.
                ViewportInternal.WindowSize = ContentRoot.RenderSize;
            }
        }

        private void OnAutoPanChanged()
        {
            if (AutoPan)
            {
                autoPanTimer.Start();
            }
            else
            {
                autoPanTimer.Stop();
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // ignore events if are not yet initialized
            if (Viewport == null || ContentRoot.Background == null)
            {
                return;
            }

            // A left double-click always returns here, zooming to 100% only when the option is
            // set, so it never also starts a pan.
            if (e.ClickCount == 2 && e.ChangedButton == MouseButton.Left)
            {
                if (ZoomControlOptions.HasFlag(ZoomControlOptions.DoubleClickToZoom100))
                {
                    // A null anchor is passed, since the zoom to 100% is not tied to the mouse
                    // position.
                    Viewport.ZoomTo(1, null);
                }

                return;
            }

            // The middle button always pans; the left button pans only while the pan layer is
            // shown.
            if ((e.ChangedButton == MouseButton.Middle) || (e.ChangedButton == MouseButton.Left && PanLayer.IsVisible))
            {
                StartPanning(e);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!isPanning)
            {
                return;
            }

            // If the button was released where no MouseUp reached the grid, the next move finds it
            // released and ends the pan.
            if (e.GetButtonState(panButton) == MouseButtonState.Pressed)
            {
                // compute the pan delta in content coordinates (accounting for content shifting during pan op)
                var cur = Viewport.TransformToContent.Transform(e.GetPosition(ContentRoot));
                // The delta is current minus anchor in content coordinates. An anchor of (100, 50)
                // with the mouse now mapping to (110, 45) pans by (10, -5).
                ViewportInternal.Pan(cur - startPan);
                e.Handled = true;
            }
            else
            {
                EndPanning();
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!isPanning)
            {
                return;
            }

            // A different button going up mid-pan, for example the left while panning with the
            // middle, leaves the pan running.
            if (e.ChangedButton != panButton)
            {
                return;
            }

            EndPanning();
            e.Handled = true;
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // ignore events if are not yet initialized
            if (Viewport == null || ContentRoot.Background == null)
            {
                return;
            }

            // even when the mouse has moved one notch, a delta of zero possible
            if (e.Delta == 0)
            {
                return;
            }

            if (!CanZoom)
            {
                return;
            }

            // calculate the zoom factor by scaling the normal factor by the number of mousewheel notches;
            // a smooth wheel or touchpad sends parts of a notch, which count as such
            var factor = Math.Pow(e.Delta > 0 ? 1.1 : 1 / 1.1, Math.Abs(e.Delta / 120D));
            // One notch of 120 gives 1.1, so zoom 2.0 becomes 2.2. A delta of -240 gives
            // (1/1.1)^2, about 0.826, and a half notch of 60 gives 1.1^0.5, about 1.049.
            var zoom = Viewport.ZoomLevel * factor;
            // Crossing 100% in either direction snaps to exactly 1. At 1.05, one notch down gives
            // about 0.955, so zoom becomes 1; the next notch, starting from exactly 1, moves on
            // freely.
            if ((zoom < 1D && Viewport.ZoomLevel > 1D) || (zoom > 1D && Viewport.ZoomLevel < 1D))
            {
                zoom = 1D;
            }

            // calculate the fixed mouse position (using the location in content coordinates) to preserve
            // during the zoom operation
            var mousePosition = Viewport.TransformToContent.Transform(e.GetPosition(ContentRoot));

            // Passing the mouse point as the anchor keeps the content under the cursor in place
            // while zooming.
            ViewportInternal.ZoomTo(zoom, mousePosition);
            e.Handled = true;
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Unlike a drag entering the pane, Escape also clears PrevPanMode, so the remembered
            // pan mode is dropped as well.
            if (e.Key == Key.Escape)
            {
                if (ViewportInternal.IsInPanMode)
                {
                    EndPanning();
                    ViewportInternal.IsInPanMode = false;
                    ViewportInternal.PrevPanMode = false;
                }
            }
        }

        private void BeginZoomBox()
        {
            zoomAdorner = new ZoomBoxAdorner(ContentRoot, Viewport);
            zoomAdorner.AreaComplete += (s, e) =>
            {
                // A zero-width or zero-height box, as from a click without a drag, does not zoom
                // but still ends zoom mode.
                if (!(e.Data.Width.IsCloseTo(0) || e.Data.Height.IsCloseTo(0)))
                {
                    ViewportInternal.ZoomTo(e.Data);
                }

                // Removing the adorner is left to OnViewportPropertyChanged, which ends the zoom
                // box when the viewport reports IsInZoomMode as false.
                ViewportInternal.IsInZoomMode = false;
            };
            zoomAdorner.Canceled += (s, e) => { ViewportInternal.IsInZoomMode = false; };

            var layer = AdornerLayer.GetAdornerLayer(ContentRoot);
            Adorner[] fixedAdorners = null;
            // The fixed content's adorners are taken off and added back after the zoom box, so
            // they come after it in the adorner layer.
            if (FixedContent is FrameworkElement fe)
            {
                fixedAdorners = layer.GetAdorners(fe);
                if (fixedAdorners != null)
                {
                    foreach (var a in fixedAdorners)
                    {
                        layer.Remove(a);
                    }
                }
            }

            layer.Add(zoomAdorner);
            if (fixedAdorners != null)
            {
                foreach (var a in fixedAdorners)
                {
                    layer.Add(a);
                }
            }

            // Focus moves to the adorner; EndZoomBox later moves focus back to the previous
            // element.
            zoomAdorner.Focus();
        }

        private void EndZoomBox()
        {
            // Without a zoom box this returns at once, so repeated calls or a call before any zoom
            // box do nothing.
            if (zoomAdorner == null)
            {
                return;
            }

            AdornerLayer.GetAdornerLayer(ContentRoot).Remove(zoomAdorner);
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            zoomAdorner = null;
        }

        private void StartPanning(MouseButtonEventArgs e)
        {
            UIElement capture;
            // The capture target follows the pan layer's visibility, the same choice EndPanning
            // makes to find the element to release.
            if (!PanLayer.IsVisible)
            {
                capture = ContentRoot;
            }
            else
            {
                capture = PanLayer;
            }

            // The pan state is set only if capture succeeds, so a refused capture leaves no pan in
            // progress.
            if (capture.CaptureMouse())
            {
                startPan = Viewport.TransformToContent.Transform(e.GetPosition(ContentRoot));
                panButton = e.ChangedButton;
                isPanning = true;
            }
        }

        private void EndPanning()
        {
            UIElement capture;
            if (!PanLayer.IsVisible)
            {
                capture = ContentRoot;
            }
            else
            {
                capture = PanLayer;
            }

            if (capture.IsMouseCaptured)
            {
                capture.ReleaseMouseCapture();
            }

            // The flag is cleared whether or not capture was still held, for example after capture
            // was lost elsewhere.
            isPanning = false;
        }


        private void OnAutoPanTick(object sender, EventArgs e)
        {
            var point = ContentRoot.GetMousePosition();
            // With a grid 400 high and the tolerance 20, the mouse at Y 410 gives (410 - 380) / 10
            // = 3, which at zoom 2 pans by -1.5. Any Y from 20 to 380 gives no vertical pan.
            var distMoveScrollDownFromBottom = (point.Y - (ContentRoot.ActualHeight - autoPanTolerance)) / 10;
            // At Y 0 this gives (0 - 20) / 10 = -2, so the content pans by +2 divided by the zoom
            // level. Positions beyond the grid keep making the step larger.
            var distMoveScrollUpFromTop = (point.Y - autoPanTolerance) / 10;
            if (distMoveScrollDownFromBottom > 0)
            {
                // Dividing by ZoomLevel turns the on-screen distance into content units, the same
                // units OnMouseMove passes to Pan.
                ViewportInternal.Pan(new Vector(0, -(distMoveScrollDownFromBottom / ViewportInternal.ZoomLevel)));
            }
            else if (distMoveScrollUpFromTop < 0)
            {
                ViewportInternal.Pan(new Vector(0, Math.Abs(distMoveScrollUpFromTop) / ViewportInternal.ZoomLevel));
            }

            // The horizontal step works like the vertical one and is applied in a second Pan call,
            // so a corner pans in both directions on the same tick.
            var distMoveScrollRightFromRight = (point.X - (ContentRoot.ActualWidth - autoPanTolerance)) / 10;
            var distMoveScrollLeftFromLeft = (point.X - autoPanTolerance) / 10;
            if (distMoveScrollRightFromRight > 0)
            {
                ViewportInternal.Pan(new Vector(-(distMoveScrollRightFromRight / ViewportInternal.ZoomLevel), 0));
            }
            else if (distMoveScrollLeftFromLeft < 0)
            {
                ViewportInternal.Pan(new Vector(Math.Abs(distMoveScrollLeftFromLeft) / ViewportInternal.ZoomLevel, 0));
            }
        }
    }
}
