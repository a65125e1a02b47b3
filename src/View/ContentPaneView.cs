using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ElleLix.Visualization.Layout.View
{
	using Model;
	using ViewModel;

	/// <summary>
	/// Shows the content of a content pane; content that supports pan and zoom is shown inside a
	/// <see cref="ScrollableDocumentViewer"/>. The view holds content exactly when the controller
	/// does, so the inherited HasContent follows the controller and an enclosing LayoutPaneView can
	/// collapse the pane.
	/// </summary>
	public class ContentPaneView : ContentControl
	{
		private readonly ContentPane pane;

		private readonly SingleContentPaneController controller;

		internal ContentPaneView( ContentPane pane )
		{
			this.pane = pane;
			this.controller = ( SingleContentPaneController ) pane.Controller;
			DataContext = this.controller;
			Background = new SolidColorBrush( pane.Background );
			Background.Freeze();
			Opacity = pane.Opacity;
			HorizontalContentAlignment = HorizontalAlignment.Stretch;
			VerticalContentAlignment = VerticalAlignment.Stretch;
			this.controller.PropertyChanged += this.OnControllerPropertyChanged;
			this.UpdateContent();
		}

		protected override void OnRenderSizeChanged( SizeChangedInfo sizeInfo )
		{
			base.OnRenderSizeChanged( sizeInfo );
			this.controller.ActualPaneSize = sizeInfo.NewSize;
		}

		private void OnControllerPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( e.PropertyName == "Content" || e.PropertyName == "SupportsPanZoom" )
			{
				this.UpdateContent();
			}
		}

		/// <summary>
		/// A nested layout is shown through its view, a UIElement as it is, and anything else
		/// through the host's data templates.
		/// </summary>
		private void UpdateContent()
		{
			object content = this.controller.Content is Layout layout ? layout.CreateView() : this.controller.Content;
			if ( !this.controller.SupportsPanZoom )
			{
				Content = content;
				return;
			}

			var viewer = new ScrollableDocumentViewer
			{
				ShowZoomControl = this.pane.ShowZoomControl,
				ZoomControlOptions = ZoomControlOptions.PanMode | ZoomControlOptions.ZoomBox | ZoomControlOptions.ZoomSlider | ZoomControlOptions.ZoomLevel | ZoomControlOptions.Zoom100 | ZoomControlOptions.ZoomToFit | ZoomControlOptions.DoubleClickToZoom100,
				HorizontalScrollBarVisibility = this.pane.HorizontalScrollBarVisibility,
				VerticalScrollBarVisibility = this.pane.VerticalScrollBarVisibility
			};
			viewer.SetBinding( ScrollableDocumentViewer.ViewportProperty, new Binding( "Viewport" ) { Source = this.controller } );
			Content = viewer;
			viewer.ZoomedContent = content;
		}
	}
}
