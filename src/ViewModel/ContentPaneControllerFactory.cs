/*
 * Picks a controller for a content pane by checking the pane's runtime type. Instance holds one
 * shared factory that any code can replace, and every later caller of Instance then gets the
 * replacement.
 */
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Layout.ViewModel
{
    internal sealed class ContentPaneControllerFactory : IContentPaneControllerFactory
    {
        static private IContentPaneControllerFactory instance = new ContentPaneControllerFactory();

        // Instance to dependency inject for testing purposes is global shared objects.
        // Note this is the object being DI in.
        internal static IContentPaneControllerFactory Instance
        {
            get { return instance; }
            set { instance = value; }
        }



        public IContentPaneController Create(ContentPaneBase pane)
        {
            ContentPane contentPane;
            if ((contentPane = pane as ContentPane) != null)
                return new SingleContentPaneController(contentPane);

            MultiContentPane multiContentPane;
            if ((multiContentPane = pane as MultiContentPane) != null)
                return new MultiContentPaneController(multiContentPane);

            // Reached for a null pane or any pane type not matched above, so callers must handle a
            // null controller.
            return null;
        }
    }
}
