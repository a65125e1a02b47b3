/*
 * Declares the pan and zoom contract of a view model: zoom level, per-axis zoom factor, content
 * stretch and alignment, and zoom center.
 */
namespace ElleLix.Visualization.Layout.ViewModel
{
   using System.ComponentModel;
   using System.Windows;
   using System.Windows.Media;

   public interface IZoomControl
   {
      double ZoomPercent { get; set; }

      double ZoomCenterX { get; set; }

      double ZoomCenterY { get; set; }
   }

   public interface ISupportPanZoom : INotifyPropertyChanged
   {
      bool IsPanZoomAvailable { get; }

      double ZoomLevel { get; set; }

      Size ZoomFactor { get; set; }

      Stretch ContentStretch { get; set; }

      HorizontalAlignment HorizontalContentAlignment { get; set; }

      VerticalAlignment VerticalContentAlignment { get; set; }

      /// <summary>
      /// Zoom center here is an int, while IZoomControl declares it as a double.
      /// </summary>
      int ZoomCenterX { get; set; }

      int ZoomCenterY { get; set; }

      /// <summary>
      /// Receives the IZoomControl that carries the zoom percent and center values.
      /// </summary>
      void Initialize(IZoomControl zoomControl);
   }
}
