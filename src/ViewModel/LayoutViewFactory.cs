/*
 * Maps a layout model object to the WPF view that displays it, choosing by the object's runtime
 * type. For three of the pane types it also copies the model's padding onto the new view. A layout
 * of any type not listed yields null rather than an exception.
 */
using ElleLix.Visualization.Client.Common.Wpf;
using ElleLix.Visualization.Layout.Model;
using ElleLix.Visualization.Layout.View;

namespace ElleLix.Visualization.Layout.ViewModel
{
    public sealed class LayoutViewFactory : ILayoutViewFactory
    {
        #region Public methods

        public object CreateView(LayoutBase layoutBase)
        {
            // Cases are tried top to bottom, so an object matching several patterns gets the first
            // match's view. Keep general patterns such as LayoutPane below the ones they could
            // shadow.
            switch (layoutBase)
            {
                case ResponsiveLayoutPane responsiveLayoutPane:
                    return new ResponsiveContentPaneView(responsiveLayoutPane)
                    { Padding = responsiveLayoutPane.Padding };
                case ResponsiveLayoutRow responsiveLayoutRow:
                    return new ResponsiveLayoutPaneView(responsiveLayoutRow);
                case ContentPane contentPane:
                    return new ContentPaneView(contentPane)
                    { Padding = contentPane.Padding };
                case MultiContentPane multiContentPane:
                    return new MultiContentPaneView(multiContentPane)
                    { Padding = multiContentPane.Padding };
                case Divider divider:
                    return new DividerView(divider);
                case LayoutPane layoutPane:
                    return new LayoutPaneView(layoutPane);
                // A null argument matches no type pattern, so it also lands here.
                default:
                    return null;
            }
        }

        #endregion Public methods
    }
}
