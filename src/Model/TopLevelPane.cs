namespace ElleLix.Visualization.Layout.Model
{
    using System;
    using System.Linq;

    using ElleLix.Visualization.Client.Common;

    /// <summary>
    /// Base for panes at the top of a layout that have an absolute Width and Height and hand
    /// along-axis sizing to LayoutPane.
    /// </summary>
    public abstract class TopLevelPane : LayoutPane
    {
        /// <summary>
        /// Gets or sets the width of this TopLevelPane. 
        /// </summary>
        public abstract int Width { get; set; }

        /// <summary>
        /// Gets or sets the height of this TopLevelPane. 
        /// </summary>
        public abstract int Height { get; set; }

        /// <inheritdoc />
        internal override bool IsTopLevel
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc />
        internal override void SplitChildPane(LayoutOrientation orientation, PaneBase splitPane, ContentPane newPane, bool insertBefore, Divider divider)
        {
            // A split across the current orientation either reorients a single-child pane or
            // splits around the existing content.
            if (orientation != this.Orientation)
            {
                if (this.Children.Count == 1)
                {
                    // Convert back to slide-in pane
                    this.Orientation = orientation;
                    // Size is the extent across the new orientation: the height for columns, the
                    // width for rows.
                    this.Size = this.Orientation == LayoutOrientation.Columns ? this.Height : this.Width;
                    // Min and max are pinned to Size so the top-level pane keeps a fixed extent
                    // along its axis.
                    this.MaxSize = this.MinSize = this.Size;
                    // The split pane takes the full extent along the new axis before the base
                    // split divides it.
                    splitPane.Size = this.Orientation == LayoutOrientation.Columns ? this.Width : this.Height;
                    base.SplitChildPane(orientation, splitPane, newPane, insertBefore, divider);
                }
                else
                {
                    // Split before this pane to create a free floating pane
                    this.SplitReplacePane(splitPane, newPane, insertBefore, divider, DefaultMinPaneSize, Model.LayoutPane.DefaultMaxPaneSize);
                    // The new pane gets what is left of this pane's size after the split pane and
                    // the divider; for example 400 - 150 - 4 gives 246.
                    newPane.Size = this.Size - splitPane.Size - divider.Thickness;
                }
            }
            else
            {
                base.SplitChildPane(orientation, splitPane, newPane, insertBefore, divider);
            }
        }

        /// <inheritdoc />
        internal override void IncreaseSize(LayoutOrientation orientation, int delta)
        {
            // Along this pane's orientation the base shares the change among the children.
            if (this.Orientation == orientation)
            {
                base.IncreaseSize(orientation, delta);
            }
            else
            {
                // This pane is perpendicular to the direction we are attempting to size
                // Distribute evenly across the children (no flexible sizing)
                foreach (var child in this.Panes)
                {
                    // Every child gets the whole delta, since across the axis each one spans the
                    // pane's full extent.
                    child.IncreaseSize(orientation, delta);
                }

                // Delta is divided by SizeScaling truncated to an integer; a scaling below 1 would
                // make this a division by zero, and a scaling of 2.5 is treated as 2.
                this.Size += delta / (int)this.SizeScaling;
                if (this.Size > this.MaxSize)
                {
                    // MaxSize is raised to fit, so growing across the axis is never clamped.
                    this.MaxSize = this.Size;
                }
            }
        }

        /// <inheritdoc />
        internal override void DecreaseSize(LayoutOrientation orientation, int delta)
        {
            if (this.Orientation == orientation)
            {
                base.DecreaseSize(orientation, delta);
            }
            else
            {
                // This pane is perpendicular to the direction we are attempting to size (rows vs columns)
                // Distribute evenly across the children (no flexible sizing)
                foreach (var child in this.Panes)
                {
                    // Each child loses the full delta, matching IncreaseSize.
                    child.DecreaseSize(orientation, delta);
                }

                // Same truncated-scaling division as IncreaseSize.
                this.Size -= delta / (int)this.SizeScaling;
                if (this.Size < this.MinSize)
                {
                    // MinSize is lowered to fit, so shrinking across the axis is never clamped.
                    this.MinSize = this.Size;
                }
            }
        }

        /// <inheritdoc/>
        protected override bool OnBalance(bool updateChildSizes)
        {
            // Balancing only flattens when the first child is itself a LayoutPane; anything else
            // leaves the tree unchanged.
            var child = this.Children[0] as LayoutPane;
            if (child == null)
            {
                return false;
            }

            var orientation = this.Orientation;
            if (updateChildSizes)
            {
                // The child is grown by the gap between this pane's extent and its own size; a
                // negative gap is passed through to IncreaseSize unchanged.
                child.IncreaseSize(orientation, (this.Orientation == LayoutOrientation.Columns ? this.Width : this.Height) - child.Size);
            }

            // Takes over the child's orientation so the promoted grandchildren keep their
            // arrangement. Size is then the extent across it: the height for columns, the width
            // for rows.
            this.Orientation = child.Orientation;
            this.Size = this.Orientation == LayoutOrientation.Columns ? this.Height : this.Width;
            this.MaxSize = this.MinSize = this.Size;

            // The grandchildren are copied out before the child's list is cleared, or nothing
            // would be left to move.
            var children = child.Children.ToList();
            child.Children.Clear();
            // The emptied child is removed and its former children are appended after any
            // remaining siblings.
            this.Children.RemoveAt(0);
            this.Children.AddRange(children);

            return true;
        }
    }
}
