using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Xml.Linq;
using ElleLix.Client.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.View;

namespace ElleLix.Visualization.Layout.Model
{
    /// <summary>
    /// A row in a responsive layout.
    /// </summary>
    public class ResponsiveLayoutRow : LayoutPane
    {
        private const int NoChildIndex = -1;
        private string name = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResponsiveLayoutRow"/> class.
        /// </summary>
        public ResponsiveLayoutRow()
        {
        }

        /// <summary>
        /// Gets current height of this row.
        /// </summary>
        /// <remarks>
        /// This property is bindable.
        /// </remarks>
        public int Height
        {
            get
            {
                return this.Size;
            }

            set
            {
                this.Size = value;
                this.RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// Gets or sets the name of this row
        /// </summary>
        /// <remarks>
        /// This property is bindable
        /// </remarks>
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Updates the row index for each of its pane.
        /// </summary>
        /// <param name="row">the row index.</param>
        public void UpdateRowIndex(int row)
        {
            // The cast assumes every child is a ResponsiveLayoutPane; any other child throws
            // InvalidCastException.
            foreach (ResponsiveLayoutPane item in this.Children)
            {
                item.PaneRow = row;
            }
        }

        /// <summary>
        /// Removes the specified pane from the grid.
        /// </summary>
        /// <param name="pane">
        /// The pane to remove from the grid.
        /// </param>
        public void RemovePane(ResponsiveLayoutPane pane)
        {
            var index = this.Children.IndexOf(pane);
            // Removing a pane that is not a child throws, instead of being ignored the way a null
            // pane is ignored by AddPane.
            if (index == NoChildIndex)
            {
                ThrowHelper.ThrowInvalidOperation("Specified pane is not a child of this pane.");
            }
            else
            {
                this.Children.RemoveAt(index);
            }
        }

        /// <summary>
        /// Adds the specified pane to the row.
        /// </summary>
        /// <param name="pane">the pane to be added</param>
        public void AddPane(ResponsiveLayoutPane pane)
        {
            // A null pane is ignored silently.
            if (pane != null)
            {
                this.Children.Add(pane);
            }
        }

        /// <summary>
        /// Inserts the specified pane to the row at a specified index location.
        /// </summary>
        /// <param name="pane">The pane to be inserted</param>
        /// <param name="index">The index at which pane to be added</param>
        public void AddPane(ResponsiveLayoutPane pane, int index)
        {
            if (pane != null)
            {
                // An index outside 0 to Count throws from the collection.
                this.Children.Insert(index, pane);
            }
        }

        /// <summary>
        /// Moves a pane a single position either before or after other existing panes.
        /// </summary>
        /// <param name="paneIndex">The index of the pane to move.</param>
        /// <param name="moveBefore">
        /// <c>true</c> to move the pane at <paramref name="paneIndex"/> before the pane at <paramref name="paneIndex"/> - 1; <c>false</c> to move it after the pane at <paramref name="paneIndex"/> + 1.
        /// </param>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "paneIndex+1")]
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "paneIndex-1")]
        public void MovePane(int paneIndex, bool moveBefore)
        {
            // Moving past either end does nothing. An index outside the list throws from the
            // indexer.
            if ((moveBefore && paneIndex == 0) || (!moveBefore && paneIndex == this.Children.Count - 1))
            {
                // early exit, the position is invalid
                return;
            }

            if (moveBefore)
            {
                var pane = this.Children[paneIndex];
                this.Children.RemoveAt(paneIndex);
                this.Children.Insert(paneIndex - 1, pane);
            }
            else
            {
                var pane = this.Children[paneIndex];
                this.Children.RemoveAt(paneIndex);
                this.Children.Insert(paneIndex + 1, pane);
            }
        }

        /// <summary>
        /// Writes XML from this instance.
        /// </summary>
        /// <param name="element">
        /// The XML element to use.
        /// </param>
        /// <param name="references">
        /// A reference list of elements that are used by the hosting application.
        /// </param>
        protected override void SerializeCore(XElement element, IVisualElementReferenceList references)
        {
            base.SerializeCore(element, references);

            // A row without a name, such as one loaded without the attribute, is saved with an empty one.
            element.Add(new XAttribute("Name", this.Name ?? string.Empty));
            element.Add(new XAttribute("Height", this.Height));
        }

        /// <summary>
        /// Reads XML and initializes this instance with its contents.
        /// </summary>
        /// <param name="element">
        /// The XML to read.
        /// </param>
        /// <param name="version">
        /// The schema version of the XML document.
        /// </param>
        /// <param name="references">
        /// A reference list of elements that will be used by the hosting application.
        /// </param>
        protected override void DeserializeCore(XElement element, int version, IVisualElementReferenceList references)
        {
            base.DeserializeCore(element, version, references);

            // A missing Height attribute throws because of the int cast; a missing Name gives
            // null.
            this.Name = (string)element.Attribute("Name");
            this.Height = (int)element.Attribute("Height");
        }

        /// <summary>
        /// Creates an instance of this type.
        /// </summary>
        protected override FrameworkElement CreateViewCore()
        {
            return new ResponsiveLayoutPaneView(this);
        }
    }
}
