/*
 * Declares how touch pan and zoom handling is attached to and detached from WPF elements.
 */
namespace ElleLix.Visualization.Layout.ViewModel
{
   using System.Windows;

   public interface IPanZoomTouchProvider
   {
      void RegisterPanZoomTouch(FrameworkElement element, IScrollableViewport viewport, bool doubleTapSupported);

      void UnregisterPanZoomTouch(FrameworkElement element);
   }
}
