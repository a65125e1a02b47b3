using System;
using System.ComponentModel;
using System.Windows;

namespace ElleLix.Visualization.Layout.ViewModel
{
	/// <summary>
	/// Defines the object that can be rendered by <see cref="IContentPaneController"/>
	/// </summary>
	public interface IContentPaneContent
	{
		/// <summary>
		/// When implemented, returns the name of the content
		/// </summary>
		string Name { get; }

		/// <summary>
		/// When implemented, returns the display name of the content
		/// </summary>
		string DisplayName { get; }

		/// <summary>
		/// When implemented, returns the panzoom object or null
		/// </summary>
		ISupportPanZoom PanZoom { get; }

		/// <summary>
		/// When implemented, returns the size of the content
		/// </summary>
		Size ContentSize { get; }

		/// <summary>
		/// When implemented, called when the content is added to a content pane
		/// </summary>
		/// <param name="hostPane"></param>
		void OnAddToPane(Model.ContentPane hostPane);

		/// <summary>
		/// When implemented, focuses the content
		/// </summary>
		void Focus();

		/// <summary>
		/// When implemented, notifies the host pane of content size changes
		/// </summary>
		event EventHandler ContentSizeChanged;
	}

	/// <summary>
	/// Defines the controller class that presents IContentPaneContent objects
	/// </summary>
	public interface IContentPaneController
	{
		/// <summary>
		/// When implemented, occurs when a property value changes
		/// </summary>
		event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// When implemented, gets a value indicating it contents are available
		/// </summary>
		bool HasContent { get; }
		/// <summary>
		/// Number of contents this controller can currently present.
		/// </summary>
		int AvailableContentCount { get; }
		string ContentDisplayName { get; }

		Model.PaneDisplayMode DisplayMode { get; }

		Model.PaneContentAlignment ContentAlignment { get; }

		/// <summary>
		/// When implemented, gets the names to content mapping dictionary
		/// </summary>
		System.Collections.Generic.IDictionary<string, string> Contents { get; }

		/// <summary>
		/// When implemented, gets a value indicating if content
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		bool ContainsContent(string content, bool isTrueForNullorEmpty = false);

		/// <summary>
		/// True when content with this id is held by the controller.
		/// </summary>
		bool ContainsContentId(string contentId);
		
		/// <summary>
		/// When implemented, shows the specified content in the content pane
		/// </summary>
		/// <param name="content">Content to display</param>
		/// <param name="contentId">Id of the content to display</param>
		/// <param name="activateContent">Activate the content</param>
		void ShowContent(IContentPaneContent content, string contentId, bool activateContent);

		/// <summary>
		/// When implemented, clear a single content
		/// </summary>
		/// <param name="contentName">Name of content to clear</param>
		void ClearContent(string contentName = "");

		/// <summary>
		/// When implemented, clears all the contents
		/// </summary>
		void ClearAllContent();

		/// <summary>
		/// When implemented, focuses the content
		/// </summary>
		void FocusContent();

		/// <summary>
		/// When implemented, removes a sub pane from multi content pane
		/// </summary>
		/// <param name="contentNames">Names of content to remove</param>
		void RemoveItem(System.Collections.Generic.IEnumerable<string> contentNames);

		/// <summary>
		/// When implemented, changes the order of sub panes in multi content pane
		/// </summary>
		/// <param name="contentNames">Names of content to sort</param>
		void SortContents(System.Collections.Generic.IEnumerable<string> contentNames);
	}

	/// <summary>
	/// Defines the controller class that presents multiple content panes
	/// </summary>
	public interface IMultiContentPaneController : IContentPaneController
	{
		/// <summary>
		/// When implemented, occurs when items are added or removed from the content pane
		/// </summary>
		event EventHandler ItemsChanged;

		/// <summary>
		/// When implemented, gets all the contents
		/// </summary>
		System.Collections.Generic.IEnumerable<IMultiContentItem> Items { get; }

		/// <summary>
		/// When implemented, gets or sets the selected item in the content pane
		/// </summary>
		IMultiContentItem SelectedItem { get; set; }

		/// <summary>
		/// When true, the controller suppresses its change events, for example during batch
		/// updates.
		/// </summary>
		bool DisableChangeNotifications { get; set; }

		int FindItemIndexForContent(IContentPaneContent paneContent);

		IContentPaneContent FindItemWithContentId(string contentNameId);

		/// <summary>
		/// paneIndex is a position among the controller's items.
		/// </summary>
		IContentPaneContent GetContent(int paneIndex);
	}

	/// <summary>
	/// Exposes only the display name of a multi-content item to view-model code.
	/// </summary>
	public interface IMultiContentItem
	{
		string DisplayName { get; }
	}

	internal interface IContentPaneControllerFactory
	{
		IContentPaneController Create(Model.ContentPaneBase pane);
	}
}
