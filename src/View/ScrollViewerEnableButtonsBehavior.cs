/*
 * Keeps a left and a right repeat button in step with the horizontal scroll state of the
 * ScrollViewer it is attached to. The viewer's ScrollChanged and SizeChanged events both go to one
 * handler. That handler shows both buttons only when there is horizontal room to scroll, and
 * enables each only while the viewer can still move in its direction. It reads both button
 * properties, so both need to be set before the viewer raises either event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace ElleLix.Visualization.Layout.View
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class ScrollViewerEnableButtonsBehavior : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty LeftButtonProperty =
            DependencyProperty.Register("LeftButton", typeof(RepeatButton), typeof(ScrollViewerEnableButtonsBehavior));

        public static readonly DependencyProperty RightButtonProperty =
            DependencyProperty.Register("RightButton", typeof(RepeatButton), typeof(ScrollViewerEnableButtonsBehavior));

        public RepeatButton LeftButton
        {
            get { return (RepeatButton)GetValue(LeftButtonProperty); }
            set { SetValue(LeftButtonProperty, value); }
        }

        public RepeatButton RightButton
        {
            get { return (RepeatButton)GetValue(RightButtonProperty); }
            set { SetValue(RightButtonProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.ScrollChanged += OnScrollChanged;
            // SizeChangedEventArgs derives from RoutedEventArgs, so the same handler also covers
            // resizing, which can change ScrollableWidth without any scroll.
            AssociatedObject.SizeChanged += OnScrollChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ScrollChanged -= OnScrollChanged;
            AssociatedObject.SizeChanged -= OnScrollChanged;

            base.OnDetaching();
        }

        private void OnScrollChanged(object sender, RoutedEventArgs e)
        {
            // ScrollableWidth is zero when the content fits the viewport; with nothing to scroll,
            // both buttons are collapsed rather than just disabled.
            if (AssociatedObject.ScrollableWidth > 0)
            {
                LeftButton.IsEnabled = AssociatedObject.HorizontalOffset != 0;
                // max is the full extent width. With ScrollableWidth 300 and ViewportWidth 200 it
                // is 500; at offset 300 the right edge is 300 + 200 = 500, not below 500, so Right
                // is disabled.
                var max = AssociatedObject.ScrollableWidth + AssociatedObject.ViewportWidth;
                RightButton.IsEnabled = (AssociatedObject.HorizontalOffset + AssociatedObject.ViewportWidth) < max;
                LeftButton.Visibility = Visibility.Visible;
                RightButton.Visibility = Visibility.Visible;
            }
            else
            {
                LeftButton.Visibility = Visibility.Collapsed;
                RightButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
