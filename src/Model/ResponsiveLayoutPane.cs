namespace ElleLix.Visualization.Layout.Model
{
    using System;
    using System.Windows;
    using System.Xml.Linq;

    using ElleLix.Client.CommonTypes;
    using ElleLix.Visualization.Client.Common;

    /// <summary>
    /// The ResponsiveLayoutPane class is the base class for all panes used within a HTML layout responsive template. Panes are built from single cell rows and the panes 
    /// are then assigned to a column or row within a footer, header or main body.
    /// </summary>
    public class ResponsiveLayoutPane : ContentPane
    {
        #region Fields
        /// <summary>
        /// The column, offset, push and pull values default to 0; every visibility flag defaults to
        /// true.
        /// </summary>
        private int paneRow;
        private int colXS;
        private int colSM;
        private int colMD;
        private int colLG;
        private int colXL;
        private int offsetXS;
        private int offsetSM;
        private int offsetMD;
        private int offsetLG;
        private int offsetXL;
        private int pushXS;
        private int pushSM;
        private int pushMD;
        private int pushLG;
        private int pushXL;
        private int pullXS;
        private int pullSM;
        private int pullMD;
        private int pullLG;
        private int pullXL;
        private bool isVisibleXL = true;
        private bool isVisibleLG = true;
        private bool isVisibleMD = true;
        private bool isVisibleSM = true;
        private bool isVisibleXS = true;

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ResponsiveLayoutPane()
        {
            // Starts without navigation buttons and with a default size of 300.
            this.ShowNavigationButtons = false;
            this.Size = 300;
        }

        #endregion

        #region Publics
        /// <summary>
        /// Get/Set the row number for the pane. As each pane has a single cell, this value indicates the row number that is to be used within the
        /// layout structure if the pane is added to the 'main body' area.
        /// </summary>
        public int PaneRow
        {
            get
            {
                return this.paneRow;
            }

            set
            {
                this.paneRow = value;
                this.RaisePropertyChanged("PaneRow");
            }
        }

        /// <summary>
        /// Get/Set the column size to use if the pane is in the 'main body' area and is visible on extra small sized windows or devices (i.e. smartphones)
        /// </summary>
        public int ColXS
        {
            get
            {
                return this.colXS;
            }

            set
            {
                this.colXS = value;
                this.RaisePropertyChanged("ColXS");
            }
        }

        /// <summary>
        /// Get/Set the column size to use if the pane is in the 'main body' area and is visible on small sized windows or devices (i.e. portrait tablets)
        /// </summary>
        public int ColSM
        {
            get
            {
                return this.colSM;
            }

            set
            {
                this.colSM = value;
                this.RaisePropertyChanged("ColSM");
            }
        }

        /// <summary>
        /// Get/Set the column size to use if the pane is in the 'main body' area and is visible on medium sized windows or devices (i.e. desktops)
        /// </summary>
        public int ColMD
        {
            get
            {
                return this.colMD;
            }

            set
            {
                this.colMD = value;
                this.RaisePropertyChanged("ColMD");
            }
        }

        /// <summary>
        /// Get/Set the column size to use if the pane is in the 'main body' area and is visible on large sized windows or devices (i.e. desktops or TV screens)
        /// </summary>
        public int ColLG
        {
            get
            {
                return this.colLG;
            }

            set
            {
                this.colLG = value;
                this.RaisePropertyChanged("ColLG");
            }
        }

        /// <summary>
        /// Get/Set the column size to use if the pane is in the 'main body' area and is visible on extra large sized windows or devices 
        /// </summary>
        public int ColXL
        {
            get
            {
                return this.colXL;
            }

            set
            {
                this.colXL = value;
                this.RaisePropertyChanged("ColXL");
            }
        }

        /// <summary>
        /// Get/Set the column offset to use if the pane is in the 'main body' area and is visible on extra small sized windows or devices (i.e. smartphones)
        /// </summary>
        public int OffsetXS
        {
            get
            {
                return this.offsetXS;
            }

            set
            {
                this.offsetXS = value;
                this.RaisePropertyChanged("OffsetXS");
            }
        }

        /// <summary>
        /// Get/Set the column offset to use if the pane is in the 'main body' area and is visible on small sized windows or devices (i.e. portrait tablets)
        /// </summary>
        public int OffsetSM
        {
            get
            {
                return this.offsetSM;
            }

            set
            {
                this.offsetSM = value;
                this.RaisePropertyChanged("OffsetSM");
            }
        }

        /// <summary>
        /// Get/Set the column offset to use if the pane is in the 'main body' area and is visible on medium sized windows or devices (i.e. desktops)
        /// </summary>
        public int OffsetMD
        {
            get
            {
                return this.offsetMD;
            }

            set
            {
                this.offsetMD = value;
                this.RaisePropertyChanged("OffsetMD");
            }
        }

        /// <summary>
        /// Get/Set the column offset to use if the pane is in the 'main body' area and is visible on large sized windows or devices (i.e. TV screens)
        /// </summary>
        public int OffsetLG
        {
            get
            {
                return this.offsetLG;
            }

            set
            {
                this.offsetLG = value;
                this.RaisePropertyChanged("OffsetLG");
            }
        }

        /// <summary>
        /// Get/Set the column offset to use if the pane is in the 'main body' area and is visible on extra large sized windows or devices
        /// </summary>
        public int OffsetXL
        {
            get
            {
                return this.offsetXL;
            }

            set
            {
                this.offsetXL = value;
                this.RaisePropertyChanged("OffsetXL");
            }
        }

        /// <summary>
        /// Get/Set if the pane is visible when in the 'main body' area and being viewed on extra small sized windows or devices (i.e. smartphones)
        /// </summary>
        public bool IsVisibleXS
        {
            get
            {
                return this.isVisibleXS;
            }

            set
            {
                this.isVisibleXS = value;
                this.RaisePropertyChanged("IsVisibleXS");
            }
        }

        /// <summary>
        /// Get/Set if the pane is visible when in the 'main body' area and being viewed on small sized windows or devices (i.e. portrait tablets)
        /// </summary>
        public bool IsVisibleSM
        {
            get
            {
                return this.isVisibleSM;
            }

            set
            {
                this.isVisibleSM = value;
                this.RaisePropertyChanged("IsVisibleSM");
            }
        }

        /// <summary>
        /// Get/Set if the pane is visible when in the 'main body' area and being viewed on medium sized windows or devices (i.e. desktop)
        /// </summary>
        public bool IsVisibleMD
        {
            get
            {
                return this.isVisibleMD;
            }

            set
            {
                this.isVisibleMD = value;
                this.RaisePropertyChanged("IsVisibleMD");
            }
        }

        /// <summary>
        /// Get/Set if the pane is visible when in the 'main body' area and being viewed on large sized windows or devices (i.e. TV)
        /// </summary>
        public bool IsVisibleLG
        {
            get
            {
                return this.isVisibleLG;
            }

            set
            {
                this.isVisibleLG = value;
                this.RaisePropertyChanged("IsVisibleLG");
            }
        }

        /// <summary>
        /// Get/Set if the pane is visible when in the 'main body' area and being viewed on extra large sized windows or devices (i.e. TV)
        /// </summary>
        public bool IsVisibleXL
        {
            get
            {
                return this.isVisibleXL;
            }

            set
            {
                this.isVisibleXL = value;
                this.RaisePropertyChanged("IsVisibleXL");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on extra small sized windows or devices (i.e. smartphones).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PushXS
        {
            get
            {
                return this.pushXS;
            }

            set
            {
                this.pushXS = value;
                this.RaisePropertyChanged("PushXS");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on small sized windows or devices (i.e. portrait tablets).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PushSM
        {
            get
            {
                return this.pushSM;
            }

            set
            {
                this.pushSM = value;
                this.RaisePropertyChanged("PushSM");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on medium sized windows or devices (i.e. desktops).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PushMD
        {
            get
            {
                return this.pushMD;
            }

            set
            {
                this.pushMD = value;
                this.RaisePropertyChanged("PushMD");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on large sized windows or devices (i.e. TV screens).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PushLG
        {
            get
            {
                return this.pushLG;
            }

            set
            {
                this.pushLG = value;
                this.RaisePropertyChanged("PushLG");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on extra large sized windows or devices (i.e. TV screens).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PushXL
        {
            get
            {
                return this.pushXL;
            }

            set
            {
                this.pushXL = value;
                this.RaisePropertyChanged("PushXL");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on extra small sized windows or devices (i.e. smartphones).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PullXS
        {
            get
            {
                return this.pullXS;
            }

            set
            {
                this.pullXS = value;
                this.RaisePropertyChanged("PullXS");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on small sized windows or devices (i.e. portrait tablets).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PullSM
        {
            get
            {
                return this.pullSM;
            }

            set
            {
                this.pullSM = value;
                this.RaisePropertyChanged("PullSM");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on medium sized windows or devices (i.e. desktops).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PullMD
        {
            get
            {
                return this.pullMD;
            }

            set
            {
                this.pullMD = value;
                this.RaisePropertyChanged("PullMD");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on large sized windows or devices (i.e. TV screens).
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PullLG
        {
            get
            {
                return this.pullLG;
            }

            set
            {
                this.pullLG = value;
                this.RaisePropertyChanged("PullLG");
            }
        }

        /// <summary>
        /// Get/Set how many columns to 'push or pull' the pane for when in the 'main body' area and being viewed on extra large sized windows or devices (i.e. TV screens). 
        /// Positive values 'push' the column, negative values 'pull' the column.
        /// </summary>
        public int PullXL
        {
            get
            {
                return this.pullXL;
            }

            set
            {
                this.pullXL = value;
                this.RaisePropertyChanged("PullXL");
            }
        }
        #endregion

        #region Privates
        /// <inheritdoc />
        protected override FrameworkElement CreateViewCore()
        {
            // The view gets a copy of the current Padding when it is created.
            return new View.ResponsiveContentPaneView(this)
            {
                Padding = this.Padding
            };
        }

        /// <inheritdoc />
        protected override void SerializeCore(XElement element, IVisualElementReferenceList references)
        {
            // Every responsive attribute is always written, so DeserializeCore can read them
            // without defaults.
            base.SerializeCore(element, references);
            element.Add(new XAttribute("PaneRow", this.PaneRow));
            element.Add(new XAttribute("ColXS", this.ColXS));
            element.Add(new XAttribute("ColSM", this.ColSM));
            element.Add(new XAttribute("ColMD", this.ColMD));
            element.Add(new XAttribute("ColLG", this.ColLG));
            element.Add(new XAttribute("ColXL", this.ColXL));
            element.Add(new XAttribute("OffsetXS", this.OffsetXS));
            element.Add(new XAttribute("OffsetSM", this.OffsetSM));
            element.Add(new XAttribute("OffsetMD", this.OffsetMD));
            element.Add(new XAttribute("OffsetLG", this.OffsetLG));
            element.Add(new XAttribute("OffsetXL", this.OffsetXL));
            element.Add(new XAttribute("IsVisibleXS", this.IsVisibleXS));
            element.Add(new XAttribute("IsVisibleSM", this.IsVisibleSM));
            element.Add(new XAttribute("IsVisibleMD", this.IsVisibleMD));
            element.Add(new XAttribute("IsVisibleLG", this.IsVisibleLG));
            element.Add(new XAttribute("IsVisibleXL", this.IsVisibleXL));
            element.Add(new XAttribute("PushXS", this.PushXS));
            element.Add(new XAttribute("PushSM", this.PushSM));
            element.Add(new XAttribute("PushMD", this.PushMD));
            element.Add(new XAttribute("PushLG", this.PushLG));
            element.Add(new XAttribute("PushXL", this.PushXL));
            element.Add(new XAttribute("PullXS", this.PullXS));
            element.Add(new XAttribute("PullSM", this.PullSM));
            element.Add(new XAttribute("PullMD", this.PullMD));
            element.Add(new XAttribute("PullLG", this.PullLG));
            element.Add(new XAttribute("PullXL", this.PullXL));
        }

        /// <inheritdoc />
        protected override void DeserializeCore(XElement element, int version, IVisualElementReferenceList references)
        {
            base.DeserializeCore(element, version, references);
            // Each attribute is required: the explicit int and bool conversions throw when one is
            // missing or malformed, so older XML without these attributes cannot be loaded by this
            // class.
            this.PaneRow = (int)element.Attribute("PaneRow");
            this.ColXS = (int)element.Attribute("ColXS");
            this.ColSM = (int)element.Attribute("ColSM");
            this.ColMD = (int)element.Attribute("ColMD");
            this.ColLG = (int)element.Attribute("ColLG");
            this.ColXL = (int)element.Attribute("ColXL");
            this.OffsetXS = (int)element.Attribute("OffsetXS");
            this.OffsetSM = (int)element.Attribute("OffsetSM");
            this.OffsetMD = (int)element.Attribute("OffsetMD");
            this.OffsetLG = (int)element.Attribute("OffsetLG");
            this.OffsetXL = (int)element.Attribute("OffsetXL");
            // Bool attributes use XML boolean text, so "true", "false", "1" and "0" are accepted.
            this.IsVisibleXS = (bool)element.Attribute("IsVisibleXS");
            this.IsVisibleSM = (bool)element.Attribute("IsVisibleSM");
            this.IsVisibleMD = (bool)element.Attribute("IsVisibleMD");
            this.IsVisibleLG = (bool)element.Attribute("IsVisibleLG");
            this.IsVisibleXL = (bool)element.Attribute("IsVisibleXL");
            this.PushXS = (int)element.Attribute("PushXS");
            this.PushSM = (int)element.Attribute("PushSM");
            this.PushMD = (int)element.Attribute("PushMD");
            this.PushLG = (int)element.Attribute("PushLG");
            this.PushXL = (int)element.Attribute("PushXL");
            this.PullXS = (int)element.Attribute("PullXS");
            this.PullSM = (int)element.Attribute("PullSM");
            this.PullMD = (int)element.Attribute("PullMD");
            this.PullLG = (int)element.Attribute("PullLG");
            this.PullXL = (int)element.Attribute("PullXL");
        }
        #endregion
    }
}
