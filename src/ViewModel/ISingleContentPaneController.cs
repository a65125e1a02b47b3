/*
 * Narrows a content pane controller to one that exposes a single content item.
 */
namespace ElleLix.Visualization.Layout.ViewModel
{
   public interface ISingleContentPaneController : IContentPaneController
   {
      IContentPaneContent Content { get; }
   }
}
