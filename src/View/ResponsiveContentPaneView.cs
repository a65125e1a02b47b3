namespace ElleLix.Visualization.Layout.View
{
	using Model;

	/// <summary>
	/// The view of a pane of a responsive layout row.
	/// </summary>
	public sealed class ResponsiveContentPaneView : ContentPaneView
	{
		internal ResponsiveContentPaneView( ResponsiveLayoutPane pane )
			: base( pane )
		{
		}
	}
}
