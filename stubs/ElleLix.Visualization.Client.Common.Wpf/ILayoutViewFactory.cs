// Stand-in for the ElleLix visualization client's WPF library (ElleLix.Visualization.Client.Common.Wpf),
// which is not available here: only the members that the layout library calls.
namespace ElleLix.Visualization.Client.Common.Wpf
{
    using ElleLix.Visualization.Layout.Model;

    /// <summary>
    /// Creates the view of a layout element.
    /// </summary>
    public interface ILayoutViewFactory
    {
        object CreateView(LayoutBase layout);
    }
}
