namespace ElleLix.Visualization.Layout.Model
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    using ElleLix.Client.CommonTypes;
    using ElleLix.Visualization.Client.Common;
    using ElleLix.Visualization.Layout.Resources;

    /// <summary>
    /// The SlideInPane class declares a pane that slides over or into the layout. This is a
    /// specialized form of a LayoutPane.
    /// </summary>
    public sealed class SlideInPane : TopLevelPane
    {
        // The MaxSizeMargin property will indicate the minimum amount of space that other content will
        // have when the pane is sizing to maximum size.
        public const int MaxSizeMargin = 16;
        /// <summary>
        /// Backing value for Width; only used while the edge is Left or Right, otherwise the getter
        /// reports the layout width.
        /// </summary>
        private int width;
        /// <summary>
        /// Backing value for Height; only used while the edge is Above or Below, otherwise the
        /// getter reports the layout height.
        /// </summary>
        private int height;

        /// <summary>
        /// Parameterless form used before DeserializeCore fills in Edge and the stored dimension.
        /// </summary>
        internal SlideInPane()
        {
        }

        /// <summary>
        /// Parent must be assigned before Edge and the size, because the size defaults and the
        /// Width or Height setters read this.Layout.
        /// </summary>
        internal SlideInPane(Model.Layout parent, PaneSplitDirection edge)
        {
            this.Parent = parent;
            this.Edge = edge;
            if (this.IsLeftOrRight)
            {
                // Starts at a quarter of the layout width, rounded up, and never below 10; for
                // example a layout width of 1000 gives 250 and a width of 30 gives 10.
                this.Width = Math.Max((int)Math.Ceiling(this.Layout.Width / 4D), Model.Layout.MinDimension);
            }
            else
            {
                // Starts at a quarter of the layout height, rounded up, and never below 10; for
                // example a layout height of 1002 gives 251.
                this.Height = Math.Max((int)Math.Ceiling(this.Layout.Height / 4D), Model.Layout.MinDimension);
            }

            this.Orientation = LayoutOrientation.Rows;
            // For an Above or Below pane Width returns the layout width, so Size then spans the
            // whole layout across.
            this.Size = this.Width;

            // Make sure the pane has a child to provide content and some space from the edges
            this.Children.Add(new ContentPane
            {
                Name = this.Layout.NamingService.GenerateDefaultName(Strings.Layout_DefaultNewName),
                Size = this.Height,
                Background = Model.Layout.DefaultBackground,
                EnableHierarchyNavigation = false
            });
        }

        /// <summary>
        /// Gets or sets the side the pane slides in from.
        /// </summary>
        public PaneSplitDirection Edge { get; set; }

        /// <summary>
        /// Gets or sets the width of this SlideInPane. Only valid if the Edge property is set to
        /// Left or Right.
        /// </summary>
        public override int Width
        {
            get
            {
                // Across the slide direction the pane always spans the whole layout, so only the
                // side panes keep their own width.
                if (this.IsLeftOrRight)
                {
                    return this.width;
                }

                return this.Layout.Width;
            }

            set
            {
                // A top or bottom pane takes the full layout width, so setting Width there is
                // rejected as an invalid operation.
                if (this.IsTopOrBottom)
                {
                    ThrowHelper.ThrowInvalidOperation("Width can not be set when edge is Above or Below");
                }

                // Value is in scaled units; dividing by SizeScaling checks the unscaled width is
                // at least 10, so with a scaling of 2 anything below 20 throws.
                ThrowHelper.ThrowIfArgumentOutOfRange(value / SizeScaling < Model.Layout.MinDimension, "value");
                // Leaves at least MaxSizeMargin unscaled units for the rest of the layout; with a
                // layout width of 800 and scaling 1 the limit is 784.
                ThrowHelper.ThrowIfArgumentOutOfRange(value > ((this.Layout.Width - MaxSizeMargin) * SizeScaling), "value");

                // Minimum size
                ThrowHelper.ThrowIfArgumentOutOfRange(value < GetEffectiveMin(LayoutOrientation.Columns, false), "value");

                // Goes through WidthInternal so the children are grown or shrunk by the difference
                // before the change is announced.
                this.WidthInternal = value;
                this.RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the height of this SlideInPane. Only valid if the Edge property is set to
        /// Above or Below.
        /// </summary>
        public override int Height
        {
            get
            {
                // Mirrors Width: only top and bottom panes keep their own height.
                if (this.IsTopOrBottom)
                {
                    return this.height;
                }

                return this.Layout.Height;
            }

            set
            {
                // A left or right pane takes the full layout height, so setting Height there is
                // rejected.
                if (this.IsLeftOrRight)
                {
                    ThrowHelper.ThrowInvalidOperation("Height can not be set when edge is Left or Right");
                }

                // Same lower bound as Width: the unscaled height must be at least 10.
                ThrowHelper.ThrowIfArgumentOutOfRange(value / SizeScaling < Model.Layout.MinDimension, "value");
                // Same margin rule as Width; with a layout height of 600 and scaling 1 the limit
                // is 584.
                ThrowHelper.ThrowIfArgumentOutOfRange(value > ((this.Layout.Height - MaxSizeMargin) * SizeScaling), "value");

                // Minimum size
                ThrowHelper.ThrowIfArgumentOutOfRange(value < GetEffectiveMin(LayoutOrientation.Rows, false), "value");

                // Routed through HeightInternal so children are resized by the change before
                // notifying.
                this.HeightInternal = value;
                this.RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this SlideInPane contains a transparent pane. It
        /// querying if any of the panes on this SlideInPane have 0 alpha for the background. 
        /// </summary>
        public bool HasTransparentPane
        {
            get
            {
                // Only direct children are checked; panes nested deeper in the tree are not looked
                // at.
                return this.Children.OfType<ContentPaneBase>().Any(pane => pane.Background.A == 0);
            }
        }

        internal int WidthInternal
        {
            set
            {
                // An unchanged value skips resizing, so repeated assignment does not pass a zero
                // delta to the children.
                if (this.width != value)
                {
                    var oldValue = this.width;
                    this.width = value;
                    // Passes old and new widths so UpdateDimension can turn them into a positive
                    // delta in the right direction.
                    this.UpdateDimension(LayoutOrientation.Columns, oldValue, this.width);
                }
            }
        }

        internal int HeightInternal
        {
            set
            {
                if (this.height != value)
                {
                    var oldValue = this.height;
                    this.height = value;
                    this.UpdateDimension(LayoutOrientation.Rows, oldValue, this.height);
                }
            }
        }

        internal bool IsLeftOrRight
        {
            get
            {
                return this.Edge == PaneSplitDirection.Left || this.Edge == PaneSplitDirection.Right;
            }
        }

        internal bool IsTopOrBottom
        {
            get
            {
                return this.Edge == PaneSplitDirection.Above || this.Edge == PaneSplitDirection.Below;
            }
        }

        /// <summary>
        /// Turns two absolute sizes into a positive delta; equal sizes take the decrease path with
        /// a delta of 0.
        /// </summary>
        internal void UpdateDimension(LayoutOrientation orientation, int oldSize, int newSize)
        {
            if (oldSize < newSize)
            {
                this.IncreaseSize(orientation, newSize - oldSize);
            }
            else
            {
                this.DecreaseSize(orientation, oldSize - newSize);
            }
        }

        internal override void ApplySizeScaling(double scale, LayoutOrientation orientation)
        {
            // Scaling compounds: two calls with 2 leave SizeScaling at four times its earlier
            // value.
            this.SizeScaling *= scale;
            if (this.IsLeftOrRight)
            {
                // Only the dimension this edge owns is scaled; a 101 width scaled by 1.5 becomes
                // 151.5 and rounds away from zero to 152.
                this.width = (int)Math.Round(this.width * scale, MidpointRounding.AwayFromZero);
            }
            else
            {
                this.height = (int)Math.Round(this.height * scale, MidpointRounding.AwayFromZero);
            }

            // The stored width or height is scaled first so the base sees the updated pane
            // dimension.
            base.ApplySizeScaling(scale, orientation);
        }

        internal override string GetSummary()
        {
            // Summary is the owned dimension, a separator showing orientation ('|' for columns,
            // '-' for rows), then the child summaries joined by commas, for example 250-120,80.
            return (this.IsLeftOrRight ? this.Width : this.Height).ToString(CultureInfo.InvariantCulture)
                + (this.Orientation == LayoutOrientation.Columns ? '|' : '-')
                + string.Join(','.ToString(), this.Panes.Select(p => p.GetSummary()));
        }

        protected override void SerializeCore(XElement element, IVisualElementReferenceList references)
        {
            base.SerializeCore(element, references);
            element.Add(new XAttribute("Edge", this.Edge));
            // Only the dimension this edge owns is written; the other comes from the layout when
            // read back.
            if (this.IsLeftOrRight)
            {
                element.Add(new XAttribute("Width", this.Width));
            }
            else
            {
                element.Add(new XAttribute("Height", this.Height));
            }
        }

        protected override void DeserializeCore(XElement element, int version, IVisualElementReferenceList references)
        {
            base.DeserializeCore(element, version, references);
            // Edge has to be read before the size, since it decides which attribute is read; a
            // missing or unknown Edge throws.
            this.Edge = (PaneSplitDirection)Enum.Parse(typeof(PaneSplitDirection), (string)element.Attribute("Edge"));
            if (this.IsLeftOrRight)
            {
                // The field is assigned directly so no range check or child resize runs while
                // loading; a missing Width falls back to a quarter of the layout width by integer
                // division.
                this.width = (int?)element.Attribute("Width") ?? (this.Layout.Width / 4);
            }
            else
            {
                // A missing Height likewise falls back to a quarter of the layout height,
                // truncated.
                this.height = (int?)element.Attribute("Height") ?? (this.Layout.Height / 4);
            }
        }
    }
}
