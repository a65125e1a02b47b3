using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using JaldeMex.Common.Util;

namespace ElleLix.Visualization.Layout.View
{
	using Model;

	/// <summary>
	/// Grid that shows the panes of a responsive layout row side by side; it has content when any
	/// of its panes has.
	/// </summary>
	internal sealed class ResponsiveLayoutPaneView : Grid
	{
		public static readonly DependencyProperty HasContentProperty = LayoutPaneView.HasContentProperty.AddOwner( typeof( ResponsiveLayoutPaneView ) );

		public ResponsiveLayoutPaneView( ResponsiveLayoutRow row )
		{
			MultiBinding hasContentBinding = new MultiBinding { Converter = new LogicalOrConverter() };
			foreach ( LayoutBase child in row.Children )
			{
				var view = child.CreateView();
				if ( view != null )
				{
					ColumnDefinitions.Add( new ColumnDefinition() );
					SetColumn( view, Children.Count );
					Children.Add( view );
					hasContentBinding.Bindings.Add( new Binding( "HasContent" ) { Source = view } );
				}
			}

			this.SetBinding( HasContentProperty, hasContentBinding );
		}

		public bool HasContent
		{
			get { return ( bool ) GetValue( HasContentProperty ); }
			set { SetValue( HasContentProperty, value ); }
		}
	}
}
