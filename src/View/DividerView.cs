using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleLix.Visualization.Layout.View
{
	using Model;

	/// <summary>
	/// The cell of a divider in a LayoutPaneView, drawn in the divider's color; the user can drag it
	/// only when the divider is interactive.
	/// </summary>
	internal sealed class DividerView : GridSplitter
	{
		public DividerView( Divider divider )
		{
			Background = new SolidColorBrush( divider.Color );
			Background.Freeze();
			HorizontalAlignment = HorizontalAlignment.Stretch;
			VerticalAlignment = VerticalAlignment.Stretch;
			ResizeBehavior = GridResizeBehavior.PreviousAndNext;
			IsEnabled = divider.IsInteractive;
		}
	}
}
