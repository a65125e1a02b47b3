/*
 * Builds a layout of four content panes plus a slide-in pane, fills three panes with text, saves
 * the layout to an XML file and loads it into a second layout. The window is sized from the first
 * layout and shows its view. The reloaded layout only supplies the summary in the title.
 */
namespace LayoutExample
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using ElleLix.Visualization.Layout.Model;
    using ElleLix.Visualization.Layout.ViewModel;

    /// <summary>
    /// The host's part: builds a layout, shows content in it, saves and reloads it, and shows its
    /// view in a window.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF requires a single-threaded apartment for the window and Application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var layout = new Layout(800, 600);
            ContentPane left = layout.Init();
            ContentPane right = left.SplitPane(PaneSplitDirection.Right);
            // The bottom pane comes from splitting the right pane, so it shares the right pane's
            // space, not the left's.
            ContentPane bottom = right.SplitPane(PaneSplitDirection.Below);
            layout.AddSlideInPane(PaneSplitDirection.Left);
            MultiContentPane tabs = bottom.ConvertToMultiContent(MultiContentPresentationMode.Tabbed);

            left.Controller.ShowContent(new TextContent("Left", "The left pane"), null, true);
            right.Controller.ShowContent(new TextContent("Right", "The right pane"), null, true);
            // After conversion, content for that cell goes through the converted pane's
            // controller.
            tabs.Controller.ShowContent(new TextContent("First", "The first tab"), null, true);
            tabs.Controller.ShowContent(new TextContent("Second", "The second tab"), null, false);

            // File.Create overwrites the file beside the executable on every run.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layout.xml");
            using (var stream = File.Create(path))
            {
                layout.Save(stream);
            }

            var loaded = new Layout();
            using (var stream = File.OpenRead(path))
            {
                loaded.Load(stream);
            }

            var window = new Window
            {
                Title = "Layout example: " + loaded.Summary,
                Width = layout.Width,
                Height = layout.Height,
                Content = new LayoutViewFactory().CreateView(layout)
            };
            new Application().Run(window);
        }

        /// <summary>
        /// The example's own content: a text, without pan and zoom.
        /// </summary>
        private sealed class TextContent : TextBlock, IContentPaneContent
        {
            public TextContent(string name, string text)
            {
                // The WPF Name must be a valid identifier; DisplayName returns it too.
                this.Name = name;
                this.Text = text;
                this.Margin = new Thickness(8);
                this.Background = Brushes.White;
            }

            public event EventHandler ContentSizeChanged
            {
                // Empty accessors store no handlers, so the event is never raised.
                add { }
                remove { }
            }

            public string DisplayName
            {
                get { return this.Name; }
            }

            public ISupportPanZoom PanZoom
            {
                get { return null; }
            }

            public Size ContentSize
            {
                get { return new Size(double.NaN, double.NaN); }
            }

            public void OnAddToPane(ContentPane hostPane)
            {
            }

            void IContentPaneContent.Focus()
            {
                // This calls UIElement.Focus and does not recurse, because an explicit interface
                // member is not reachable through this without a cast.
                this.Focus();
            }
        }
    }
}
