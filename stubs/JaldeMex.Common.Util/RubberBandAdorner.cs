// Stand-in for the JaldeMex common utility library (JaldeMex.Common.Util), which is not available
// here: only the members that the layout library calls.
namespace JaldeMex.Common.Util
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Event data that carries one value.
    /// </summary>
    public sealed class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            this.Data = data;
        }

        public T Data { get; }
    }

    /// <summary>
    /// Lets the user drag a rectangle over the adorned element. On mouse-up it raises
    /// <see cref="AreaComplete"/> with the rectangle in content coordinates; Escape raises
    /// <see cref="Canceled"/>.
    /// </summary>
    public class RubberBandAdorner : Adorner
    {
        private Point? startPoint;

        private Point endPoint;

        public RubberBandAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.Focusable = true;
        }

        public event EventHandler<DataEventArgs<Rect>> AreaComplete;

        public event EventHandler Canceled;

        /// <summary>
        /// Gets or sets the pen that draws the rectangle.
        /// </summary>
        public Pen Pen2 { get; set; }

        /// <summary>
        /// Gets the transform from the adorned element's coordinates to content coordinates.
        /// </summary>
        public virtual Transform TransformToContent
        {
            get { return Transform.Identity; }
        }

        protected virtual Point AdjustEndPoint(Point point)
        {
            return point;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.startPoint = this.AdjustEndPoint(e.GetPosition(this));
            this.endPoint = this.startPoint.Value;
            this.CaptureMouse();
            this.Focus();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.startPoint != null)
            {
                this.endPoint = this.AdjustEndPoint(e.GetPosition(this));
                this.InvalidateVisual();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (this.startPoint == null)
            {
                return;
            }

            this.endPoint = this.AdjustEndPoint(e.GetPosition(this));
            var area = this.TransformToContent.TransformBounds(new Rect(this.startPoint.Value, this.endPoint));
            this.startPoint = null;
            this.ReleaseMouseCapture();
            this.InvalidateVisual();
            e.Handled = true;
            this.AreaComplete?.Invoke(this, new DataEventArgs<Rect>(area));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.startPoint = null;
                this.ReleaseMouseCapture();
                e.Handled = true;
                this.Canceled?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A transparent fill makes the whole element hit-testable.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(this.AdornedElement.RenderSize));
            if (this.startPoint != null)
            {
                drawingContext.DrawRectangle(null, this.Pen2, new Rect(this.startPoint.Value, this.endPoint));
            }
        }
    }
}
