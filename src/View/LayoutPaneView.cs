/*
 * Builds a WPF Grid from a LayoutPane model, giving each child's view its own row or column
 * according to the pane's orientation. The constructor makes three passes over the children. The
 * first creates the views and their cells. The second styles the cells of PaneBase children and
 * feeds their HasContent values into the grid's own HasContent. The third styles the cells of
 * Divider children. A pane marked HideWhenEmpty collapses its cell to zero while its view reports
 * no content, and a divider after such a pane collapses with it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

using JaldeMex.Common.Util;

namespace ElleLix.Visualization.Layout.View
{
	using Model;

	internal class LayoutPaneView : Grid
	{
		public LayoutPaneView( LayoutPane pane )
		{
			// A child whose CreateView returns null gets no cell, so grid positions and model
			// positions drift apart; this map links them. For model children [A, B, C] where A has
			// no view, B sits at grid index 0 and C at 1, giving {0→1, 1→2}.
			Dictionary<int, int> uiToModelIndex = new Dictionary< int, int >();
			MultiBinding hasContentBinding = new MultiBinding();

			hasContentBinding.Converter = new LogicalOrConverter();
			for ( int index = 0, uiIndex = 0; index < pane.Children.Count; index++ )
			{
				FrameworkElement child = pane.Children[ index ].CreateView();
				
				if ( child != null )
				{
					uiToModelIndex[ uiIndex ] = index;
				
					if ( pane.Orientation == LayoutOrientation.Rows )
					{
						RowDefinitions.Add( new RowDefinition() );
						SetRow( child, uiIndex++ );
					}
					else
					{
						ColumnDefinitions.Add( new ColumnDefinition() );
						SetColumn( child, uiIndex++ );
					}

					Children.Add( child );
				}
			}
			
			foreach ( int uiIndex in uiToModelIndex.Keys )
			{
				int index = uiToModelIndex[ uiIndex ];

				if ( pane.Children[ index ] is PaneBase )
				{
					if ( pane.Orientation == LayoutOrientation.Rows )
					{
						RowDefinitions[ uiIndex ].Style = this.CreatePaneStyle( pane, index, uiIndex, typeof( RowDefinition ), RowDefinition.HeightProperty,
						                                                   RowDefinition.MaxHeightProperty, RowDefinition.MinHeightProperty );
					}
					else
					{
						ColumnDefinitions[ uiIndex ].Style = this.CreatePaneStyle( pane, index, uiIndex, typeof( ColumnDefinition ), ColumnDefinition.WidthProperty,
						                                                   ColumnDefinition.MaxWidthProperty, ColumnDefinition.MinWidthProperty );
					}
					// this.Children[uiIndex] is the view for the same grid index, because views
					// were added in the order their cells were created.
					hasContentBinding.Bindings.Add( CreateHasContentBinding( this.Children[ uiIndex ] ) );
				}
			}

			// A parent that binds to this grid's HasContent, as CreateHasContentBinding does for
			// child views, sees the value combined from every PaneBase child.
			this.SetBinding( HasContentProperty, hasContentBinding );
			
			foreach ( int uiIndex in uiToModelIndex.Keys )
			{
				int index = uiToModelIndex[ uiIndex ];
				
				// Each divider's style reads the model child and the view just before it, so the
				// model child before a divider must be a PaneBase.
				if ( pane.Children[ index ] is Divider )
				{	
					if ( pane.Orientation == LayoutOrientation.Rows )
					{
						RowDefinitions[ uiIndex ].Style = this.CreateDividerStyle( pane, index, uiIndex, typeof( RowDefinition ), RowDefinition.HeightProperty );
					}
					else
					{
						ColumnDefinitions[ uiIndex ].Style = this.CreateDividerStyle( pane, index, uiIndex, typeof( ColumnDefinition ), ColumnDefinition.WidthProperty );
					}
				}
			}
		}

		public bool HasContent
		{
			get { return ( bool ) GetValue( HasContentProperty ); }
			set { SetValue( HasContentProperty, value ); }
		}
		
		/// <summary>
		/// The binding uses the path HasContent on the given element, so it resolves only when that
		/// element exposes such a property.
		/// </summary>
		private static Binding CreateHasContentBinding( UIElement source )
		{
			return new Binding( @"HasContent" )
			{
				Source = source
			};
		}
		
		/// <summary>
		/// Sets the given GridLength property to 0 at once with a single key frame at time zero;
		/// WPF has no built-in interpolating animation for GridLength, hence the object key frame.
		/// </summary>
		private static ObjectAnimationUsingKeyFrames CreateCollapseAnimation( DependencyProperty sizeProperty )
		{
			ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames
			{
				KeyFrames =
				{
					new DiscreteObjectKeyFrame
					{
						KeyTime = TimeSpan.FromMilliseconds( 0 ),
						Value = new GridLength( 0 )
					}
				}
				
			};
			
			Storyboard.SetTargetProperty( animation, new PropertyPath( sizeProperty ) );
			
			return animation;
		}
		
		/// <summary>
		/// Size 2 gives 2 pixels for a Fixed pane and 2* otherwise, while a MaxSize of int.MaxValue
		/// becomes positive infinity, meaning no upper limit.
		/// </summary>
		private Style CreatePaneStyle( LayoutPane pane, int index, int uiIndex, Type cellType,
		                               DependencyProperty sizeProperty, DependencyProperty maxSizeProperty, DependencyProperty minSizeProperty )
		{
			PaneBase paneModel = ( PaneBase ) pane.Children[ index ];
			Style style = new Style( cellType )
			{
				Setters =
				{
					new Setter( sizeProperty, new GridLength( paneModel.Size, ( paneModel.SizeType == PaneSizeType.Fixed ) ? GridUnitType.Pixel : GridUnitType.Star ) ),
					new Setter( maxSizeProperty, ( paneModel.MaxSize == int.MaxValue ) ? Double.PositiveInfinity : paneModel.MaxSize ),
					new Setter( minSizeProperty, ( double ) paneModel.MinSize )
				}
			};

			// While the view reports HasContent false, the trigger sets MinSize to 0 and MaxSize
			// to infinity so the limits cannot hold the cell open, and the storyboard forces the
			// size to 0. Leaving the trigger removes the storyboard by name, so the Size setter
			// applies again.
			if ( paneModel.HideWhenEmpty )
			{
				BeginStoryboard beginStoryboardContent = new BeginStoryboard
				{
					Storyboard = new Storyboard { Children = { CreateCollapseAnimation( sizeProperty ) } },
					Name = StoryboardName
				};
				
				style.RegisterName( beginStoryboardContent.Name, beginStoryboardContent );
				
				style.Triggers.Add( new DataTrigger
				{
					Binding = CreateHasContentBinding( this.Children[ uiIndex ] ),
					Value = false,
					Setters = { new Setter( maxSizeProperty, Double.PositiveInfinity ), new Setter( minSizeProperty, 0.0 ) },
					EnterActions = { beginStoryboardContent },
					ExitActions = { new RemoveStoryboard { BeginStoryboardName = StoryboardName } }
				});
			}

			return style;
		}
		
		/// <summary>
		/// The divider gets a fixed pixel size. If the pane just before it hides when empty, a
		/// trigger sets the divider to 0 while that pane has no content; otherwise the divider
		/// always keeps its Thickness.
		/// </summary>
		private Style CreateDividerStyle( LayoutPane pane, int index, int uiIndex, Type cellType, DependencyProperty property )
		{
			Divider divider = ( Divider ) pane.Children[ index ];
			Style style = new Style( cellType )
			{
				Setters = { new Setter( property, new GridLength( divider.Thickness, GridUnitType.Pixel ) ) }
			};

			MultiBinding multiBinding = new MultiBinding { Converter = new LogicalAndConverter() };
			
			if ( ( ( PaneBase ) pane.Children[ index - 1 ] ).HideWhenEmpty )
			{
				multiBinding.Bindings.Add( CreateHasContentBinding( this.Children[ uiIndex - 1 ] ) );
			}
			
			if ( multiBinding.Bindings.Count != 0 )
			{
				style.Triggers.Add( new DataTrigger
				{
					Binding = multiBinding,
					Value = false,
					Setters = { new Setter( property, new GridLength( 0.0 ) ) }
				} );
			}

			return style;
		}

		private const string StoryboardName = @"CollapseStoryboard";

		public static readonly DependencyProperty HasContentProperty = DependencyProperty.Register
			( @"HasContent", typeof( bool ), typeof( LayoutPaneView ),
			  new FrameworkPropertyMetadata( false ) );
	}
}
