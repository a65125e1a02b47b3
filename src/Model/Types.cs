using System;
using System.Diagnostics.CodeAnalysis;

namespace ElleLix.Visualization.Layout.Model
{
	public interface IHasParent<T> where T : class
	{
		T Parent { get; set; }
	}

	/// <summary>
	/// Specifies the image sizing option to use for a background image
	/// </summary>
	public enum ImageSizing
	{
		/// <summary>
		/// Stretch the image
		/// </summary>
		Stretch,

		/// <summary>
		/// Use horizontal tiling
		/// </summary>
		Horizontal,

		/// <summary>
		/// Use vertical tiling
		/// </summary>
		Vertical,

		/// <summary>
		/// Use both horizontal and vertical tiling
		/// </summary>
		Tile
	}

	/// <summary>
	/// Specifies the rows/columns arrangement of the child panes inside a layout
	/// </summary>
	public enum LayoutOrientation
	{
		/// <summary>
		/// Specifies rows arrangement
		/// </summary>
		Rows,

		/// <summary>
		/// Specifies columns arrangement
		/// </summary>
		Columns
	}

	/// <summary>
	/// Specifies the current visibility state of a layout
	/// </summary>
	public enum LayoutState
	{
		/// <summary>
		/// Maximized state occupies the area of the window without hiding the top-level menus
		/// </summary>
		Maximized,

		/// <summary>
		/// Full-screen state occupies the whole area of the containing window
		/// </summary>
		FullScreen,

		/// <summary>
		/// Restores the layout to normal
		/// </summary>
		Normal,

		/// <summary>
		/// Hides the layout completely
		/// </summary>
		Minimized
	}
	
	/// <summary>
	/// Characters used to build and parse layout summary strings; changing one breaks summaries
	/// that were produced earlier.
	/// </summary>
	internal static class LayoutSummaryTokens
	{
		public const char DirectionVertical = '|';
		public const char DirectionHorizontal = '-';
		public const char ItemSeparator = ',';
		public const char SlideInSeparator = ';';
		public const char SubLayoutStart = '(';
		public const char SubLayoutEnd = ')';
		public const char NameSeparatorNormal = ':';
		public const char NameSeparatorDefault = '!';
		[SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
		public const String MultipleContentPane = "/s";
		[SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
		public const string TabbedContentPane = "/t";
	}

	public enum LayoutTarget
	{
		Screen,
		Pane,
		Unassigned
	}

	/// <summary>
	/// Specifies whether multiple content panes are shown as tabs or stacked
	/// </summary>
	public enum MultiContentPresentationMode
	{
		/// <summary>
		/// Version 2 layouts and earlier serialize this value as "Stacked"; MultiContentPane maps
		/// that name to Multiple when loading.
		/// </summary>
		Multiple,
		Tabbed
	}

	/// <summary>
	/// Specifies the alignment mode for panes content
	/// </summary>
	public enum PaneContentAlignment
	{
		/// <summary>
		/// Aligns the content to the top-left corner
		/// </summary>
		TopLeft,

		/// <summary>
		/// Aligns the content to the top
		/// </summary>
		Top,

		/// <summary>
		/// Aligns the content to the top-right corner
		/// </summary>
		TopRight,

		/// <summary>
		/// Aligns the content to the left
		/// </summary>
		Left,

		/// <summary>
		/// Aligns the content to the center
		/// </summary>
		Center,

		/// <summary>
		/// Aligns the content to the right
		/// </summary>
		Right,

		/// <summary>
		/// Aligns the content to the bottom-left corner
		/// </summary>
		BottomLeft,

		/// <summary>
		/// Aligns the content to the bottom
		/// </summary>
		Bottom,

		/// <summary>
		/// Aligns the content to the bottom-right corner
		/// </summary>
		BottomRight
	}
	
	/// <summary>
	/// Specifies the display mode for panes 
	/// </summary>
	public enum PaneDisplayMode
	{
		/// <summary>
		/// Maintain the aspect ratio
		/// </summary>
		MaintainAspect,

		/// <summary>
		/// Maintain the size
		/// </summary>
		MaintainSize,

		/// <summary>
		/// Stretch to fit the pane
		/// </summary>
		Stretch
	}

	/// <summary>
	/// Specifies how a pane interacts with mouse drag and double-click events
	/// </summary>
	public enum PaneInteractionMode
	{
		/// <summary>
		/// No interaction
		/// </summary>
		None,

		/// <summary>
		/// Pans the content in the pane
		/// </summary>
		Pan,

		/// <summary>
		/// Displays a zoom box to select a new zoom and pan area
		/// </summary>
		PanAndZoom
	}

	/// <summary>
	/// Specifies the resize mode for panes
	/// </summary>
	public enum PaneResizeMode
	{
		/// <summary>
		/// Resize the adjacent pane that follows the resized pane
		/// </summary>
		AdjustNext,

		/// <summary>
		/// Resize the adjacent pane that precedes the resized pane
		/// </summary>
		AdjustPrevious,

		/// <summary>
		/// Resize using the best candidate for resizing
		/// </summary>
		BestPane
	}

	/// <summary>
	/// Specifies the default scrollbar visibility for panes
	/// </summary>
	public enum PaneScrollBarVisibility
	{
		/// <summary>
		/// Scrollbars are never enabled
		/// </summary>
		Never,

		/// <summary>
		/// Scrollbars are enabled when needed
		/// </summary>
		Auto,

		/// <summary>
		/// Scrollbars are always enabled
		/// </summary>
		Always
	}

	/// <summary>
	/// Specifies the size type of a pane within a layout
	/// </summary>
	public enum PaneSizeType
	{
		/// <summary>
		/// The pane is allowed to have a variable size
		/// </summary>
		Variable,

		/// <summary>
		/// The pane must have a fixed size
		/// </summary>
		Fixed
	}
	
	/// <summary>
	/// Specifies the direction that a new pane can be split
	/// </summary>
	public enum PaneSplitDirection
	{
		/// <summary>
		/// Split above the existing pane to insert a new pane
		/// </summary>
		Above,

		/// <summary>
		/// Split below the existing pane to insert a new pane
		/// </summary>
		Below,

		/// <summary>
		/// Split left of the existing pane to insert a new pane
		/// </summary>
		Left,

		/// <summary>
		/// Split right of the existing pane to insert a new pane
		/// </summary>
		Right,

		/// <summary>
		/// Prevent splitting the existing pane and insert a new pane within the existing containing pane
		/// </summary>
		None
	}

	/// <summary>
	/// Specifies the action button visibility
	/// </summary>
	public enum TitleMode
	{
		/// <summary>
		/// Only the selected title and main action buttons are displayed
		/// </summary>
		TitleOnly,

		/// <summary>
		/// The titles for all panes within the layout are included in the action button popups
		/// </summary>
		IncludeDefaultPaneContent
	}
}
