using System;
using System.Windows;
using System.Windows.Input;

namespace ElleLix.Visualization.Layout.View
{
    internal class CustomScrollViewer : System.Windows.Controls.ScrollViewer
    {
        public CustomScrollViewer()
        {
            // Add page up & page down commands
            CommandBindings.Add(new CommandBinding(ComponentCommands.ScrollPageDown, OnExecuteScrollCommand));
            CommandBindings.Add(new CommandBinding(ComponentCommands.ScrollPageUp, OnExecuteScrollCommand));

            Loaded += CustomScrollViewer_Loaded;
        }

        private void CustomScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            if (Content is FrameworkElement fe)
            {
                // Handling child bring-into-view requests stops focus changes inside the content
                // from scrolling it.
                fe.RequestBringIntoView += Child_RequestBringIntoView;
            }
        }

        private void Child_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Runs at Loaded priority, after layout, so the offsets use the updated viewport. Each
            // offset is set to one viewport size, not to zero.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ScrollToHorizontalOffset(ViewportWidth);
                ScrollToVerticalOffset(ViewportHeight);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Suppress mouse scrolling. This is done for zooming the view with the mouse scroll wheel.
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Suppress keyboard scrolling.
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Suppress keyboard scrolling.
        }

        private static void OnExecuteScrollCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Suppress scrolling by space key and page up/page down.
        }
    }
}
