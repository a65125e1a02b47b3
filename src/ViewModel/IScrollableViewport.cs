namespace ElleLix.Visualization.Layout.ViewModel
{
   using System.ComponentModel;
   using System.Windows;
   using System.Windows.Media;

   /// <summary>
   /// Viewport state for a scrollable display; raises PropertyChanged so bound views follow zoom
   /// and pan changes.
   /// </summary>
   public interface IScrollableViewport : INotifyPropertyChanged
   {
      IScrollInfo ScrollInfo { get; set; }

      Rect Viewport { get; }

      double ZoomLevel { get; set; }

      Transform TransformToContent { get; }

      Transform TransformToWindow { get; }

      void Pan(Vector offset);

      void PanTo(Rect rect);

      /// <summary>
      /// A null position leaves the zoom anchor to the implementation rather than a given point.
      /// </summary>
      void ZoomTo(double zoomLevel, Point? position);

      void ZoomToFit();

      bool IsPanAvailable { get; }

      double ZoomCenterX { get; set; }

      double ZoomCenterY { get; set; }

      Size ContentLevelZoomFactor { get; set; }
   }

   // allows the internal viewport implementations to be accessed in the visual layer. In this way, visuals can set such parameters
   // but client code can't
   internal interface IScrollableViewportInternal : IScrollableViewport, INotifyPropertyChanged
   {
      /// <summary>
      /// Write-only because only the visual layer knows the window size and pushes it in.
      /// </summary>
      Size WindowSize { set; }

      bool IsInPanMode { get; set; }

      bool IsInZoomMode { get; set; }

      bool PrevPanMode { get; set; }

      /// <summary>
      /// Internal overload so only visuals can zoom to a rectangle; client code uses the public
      /// ZoomTo.
      /// </summary>
      void ZoomTo(Rect rect);
   };
}
