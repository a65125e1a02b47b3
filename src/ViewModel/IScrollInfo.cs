namespace ElleLix.Visualization.Layout.ViewModel
{
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.ComponentModel.Composition;
   using System.Windows;
   using ElleLix.Visualization.Layout;

   /// <summary>
   /// Indicates whether the initial zoom value is set to 100% or zoomed to fit
   /// </summary>
   public enum InitialZoomMode
   {
      /// <summary>
      /// Initial zoom is exactly 100%, regardless of the window size.
      /// </summary>
      Zoom100,

      ZoomToFit,

      /// <summary>
      /// Zooms to fit but never above 100%, so small content is not enlarged.
      /// </summary>
      ZoomToFitMax100
   };

   /// <summary>
   /// Read-only limits and layout settings that a viewport zooms and scrolls within.
   /// </summary>
   public interface IScrollInfo : INotifyPropertyChanged
   {
      double MinZoomLevel { get; }

      double MaxZoomLevel { get; }

      InitialZoomMode InitialZoom { get; }

      Rect ScrollableExtents { get; }

      Thickness Margin { get; }

      bool IsZoomEnabled { get; }

      /// <summary>
      /// Determines if the host window extents should be used as 100% zoom
      /// </summary>
      bool UseHostExtentsAs100Zoom { get; }

      /// <summary>
      /// Discrete zoom steps offered to the user, separate from the Min/Max range.
      /// </summary>
      IEnumerable<double> ZoomLevelValues { get; }

      HorizontalAlignment HorizontalContentAlignment { get; }

      VerticalAlignment VerticalContentAlignment { get; }
   }
}
