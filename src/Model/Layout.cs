/*
 * Models a screen layout as the root of a tree of content panes, with optional slide-in panes on
 * up to four edges and window options such as title, background, target and kiosk mode. Width and
 * Height pass through range and minimum checks, then UpdateDimension passes the change to the
 * child panes and resizes slide-ins along or across that axis. Load validates XML against one of
 * six schema versions and passes the Version attribute to DeserializeCore; Save writes the current
 * version through SerializeCore. TitleDisplay listens to the default pane's controller, so the
 * default pane setter moves that subscription whenever the pane changes. Dispose runs the script
 * event first, then releases containers, content and name maps.
 */
#pragma warning disable 1591

namespace ElleLix.Visualization.Layout.Model
{
    using ElleLix.Client.CommonTypes;
    using ElleLix.Client.ViewApp.CommonTypes;
    using ElleLix.Visualization.Client.Common;
    using ElleLix.Visualization.Layout.Resources;
    using ElleLix.Visualization.Layout.ViewModel;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;
    using System.Xml.Schema;

    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "The type is not in a namespace with the same name.")]
    public sealed class Layout : TopLevelPane, IContentPaneContent, IDisposable, IScriptAware
    {
        /// <summary>
        /// Lowest size accepted by the Width and Height setters; the check is inclusive, so 10
        /// itself is allowed. UpdateDimension also uses it as the floor for proportionally resized
        /// slide-ins.
        /// </summary>
        public const int MinDimension = 10;

        /// <summary>
        /// Highest size accepted by the Width and Height setters, inclusive; 10001 throws
        /// ArgumentOutOfRange.
        /// </summary>
        public const int MaxDimension = 10000;

        /// <summary>
        /// Written as the Version attribute by SerializeCore. Load reads that attribute back and
        /// passes it to DeserializeCore, which gives version 1 files rounding treatment.
        /// </summary>
        internal const int CurrentVersion = 6;

        /// <summary>
        /// Used by the constructor and as the fallback when a stored Background string fails to
        /// parse.
        /// </summary>
        internal static readonly Color DefaultBackground = Color.FromRgb(228, 228, 228);

        /// <summary>
        /// Built on first use of Value, which happens in Load. It holds one schema set per file
        /// version, v1 through v6, and the whole list goes to LoadAndValidateDocument.
        /// </summary>
        private static readonly Lazy<List<XmlSchemaSet>> Schemas = SchemaHelper.LoadSchema(
            Strings.LayoutSchema_v1,
            Strings.LayoutSchema_v2,
            Strings.LayoutSchema_v3,
            Strings.LayoutSchema_v4,
            Strings.LayoutSchema_v5,
            Strings.LayoutSchema_v6);

        /// <summary>
        /// Backing field for Width. DeserializeCore writes it directly, bypassing the range checks
        /// and UpdateDimension.
        /// </summary>
        private int width;

        private int height;

        /// <summary>
        /// Read through DefaultPane. Its setter also moves the PropertyChanged subscription from
        /// the old pane's controller to the new one's.
        /// </summary>
        private ContentPaneBase defaultPane;

        private bool hasTitleBar;

        private bool isResponsive;

        /// <summary>
        /// Mapping of Layout Name => ContentPaneView Name
        /// To be used in matching the correct ContentPane by Name
        /// </summary>
        private ConcurrentDictionary<string, string> namePaneMapper;

        /// <summary>
        /// Mapping of Layout Name => ContentPaneView Name
        /// To be used in matching the correct ContentPane by Name
        /// </summary>
        private ConcurrentDictionary<string, string> nameContentMapper;

        /// <summary>
        /// Full HD default. Both sizes go through the checked setters of the two-argument
        /// constructor.
        /// </summary>
        public Layout()
            : this(1920, 1080)
        {
        }

        public Layout(int width, int height)
        {
            // These go through the public setters, so a size outside 10..10000 throws from the
            // constructor. Width is set before Height.
            this.Width = width;
            this.Height = height;
            this.Title = string.Empty;
            this.TitleMode = TitleMode.IncludeDefaultPaneContent;
            this.ContentType = string.Empty;
            this.Target = LayoutTarget.Unassigned;
            this.ScreenProfile = string.Empty;
            this.Screen = string.Empty;
            this.Pane = string.Empty;
            this.TargetLayout = string.Empty;
            this.InitialState = LayoutState.Maximized;
            this.HasTitleBar = true;
            this.Background = Layout.DefaultBackground;
            this.BackgroundImageName = string.Empty;
            this.BackgroundImageStream = null;
            this.Sizing = ImageSizing.Stretch;
            this.KioskMode = false;
            this.CanClose = true;
            this.CanResize = true;
            this.CanToggleFullScreen = true;
            this.DisplayInTaskbar = true;
            this.AutoHideSlideInPanes = false;
            // A candidate name counts as free only when FindPane finds no pane with it. That
            // search covers multi-content children and slide-ins, so generated names stay unique
            // across the whole tree.
            this.NamingService = new NamingService(n => this.FindPane(n) == null);
        }

        /// <summary>
        /// Event handler for receiving layout size change notifications
        /// </summary>
        public event EventHandler ContentSizeChanged
        {
            add { }
            remove { }
        }

        public string Name { get; set; }

        /// <summary>
        /// Hosts that show this layout as pane content display its Name.
        /// </summary>
        string IContentPaneContent.DisplayName => this.Name;

        public string DefiningLayoutName { get; set; }

        public string Alias { get; set; }

        public override int Width
        {
            get
            {
                return this.width;
            }

            set
            {
                // Two checks run in order: first the absolute 10..10000 range, then the column
                // minimum from GetEffectiveMin. That minimum includes the limits imposed by
                // slide-in panes, so a width that would squeeze a side slide-in below its own
                // minimum is rejected.
                ThrowHelper.ThrowIfArgumentOutOfRange(value < Layout.MinDimension || value > Layout.MaxDimension, "value");
                ThrowHelper.ThrowIfArgumentOutOfRange((value < this.GetEffectiveMin(LayoutOrientation.Columns, false)), "value");
                // WidthInternal does nothing when the value is unchanged; otherwise it resizes the
                // panes through UpdateDimension.
                this.WidthInternal = value;
            }
        }

        public override int Height
        {
            get
            {
                return this.height;
            }

            set
            {
                // Same two checks as Width, against the row minimum: absolute range first, then
                // GetEffectiveMin for rows.
                ThrowHelper.ThrowIfArgumentOutOfRange(value < Layout.MinDimension || value > Layout.MaxDimension, "value");
                ThrowHelper.ThrowIfArgumentOutOfRange((value < this.GetEffectiveMin(LayoutOrientation.Rows, false)), "value");
                this.HeightInternal = value;
            }
        }

        public ContentPaneBase DefaultPane
        {
            get
            {
                return this.defaultPane;
            }

            set
            {
                // A valid default pane is non-null, belongs to this layout, and sits neither
                // inside a multi-content item nor inside a slide-in pane. Any other value throws
                // before any state changes.
                ThrowHelper.ThrowIfArgumentNull(value, "value");
                ThrowHelper.ThrowArgumentException(value.Layout != this, "value", "Pane does not belong to this layout");
                ThrowHelper.ThrowArgumentException(value.HasAncestor<MultiContentItem>(), "value", "Pane is in a multi-content pane");
                ThrowHelper.ThrowArgumentException(value.HasAncestor<SlideInPane>(), "value", "Pane is in a slide-in pane");

                // Assigning the current pane again raises no events and leaves subscriptions
                // untouched.
                if (this.defaultPane != value)
                {
                    // The old controller is unhooked before the field changes, so title changes
                    // from the previous default pane no longer refresh TitleDisplay.
                    var controller = this.GetDefaultPaneController();
                    if (controller != null)
                    {
                        controller.PropertyChanged -= this.OnContentPaneControllerPropertyChanged;
                    }

                    this.defaultPane = value;

                    controller = this.GetDefaultPaneController();
                    if (controller != null)
                    {
                        controller.PropertyChanged += this.OnContentPaneControllerPropertyChanged;
                    }

                    // TitleDisplay depends on the default pane's content name, so it is raised
                    // together with DefaultPane.
                    this.RaisePropertyChanged("DefaultPane");
                    this.RaisePropertyChanged(() => this.TitleDisplay);
                }
            }
        }

        public SlideInPane LeftSlideInPane { get; private set; }

        public SlideInPane RightSlideInPane { get; private set; }

        public SlideInPane TopSlideInPane { get; private set; }

        public SlideInPane BottomSlideInPane { get; private set; }

        /// <summary>
        /// True when at least one of the four edge slots is filled.
        /// </summary>
        public bool HasSlideInPane
        {
            get
            {
                return this.LeftSlideInPane != null || this.RightSlideInPane != null || this.TopSlideInPane != null || this.BottomSlideInPane != null;
            }
        }

        public string TitleDisplay
        {
            get
            {
                // For TitleOnly, the result is Title alone. For IncludeDefaultPaneContent, the
                // title and the default pane's content name are joined with " - " when both are
                // present: "Sales" and "Map" give "Sales - Map". If either is empty, the other is
                // returned. Any other mode yields an empty string.
                switch (this.TitleMode)
                {
                case TitleMode.TitleOnly:
                    return this.Title;

                case TitleMode.IncludeDefaultPaneContent:
                    var content = this.GetDefaultPaneContentTitle();
                    if (string.IsNullOrEmpty(this.Title))
                    {
                        return content;
                    }

                    if (string.IsNullOrEmpty(content))
                    {
                        return this.Title;
                    }

                    return this.Title + " - " + content;

                default:
                    return string.Empty;
                }
            }
        }

        public string Title { get; set; }

        public TitleMode TitleMode { get; set; }

        public string ContentType { get; set; }

        public LayoutTarget Target { get; set; }

        public string ScreenProfile { get; set; }

        public string Screen { get; set; }

        public string ActualScreen { get; set; }

        public string TargetLayout { get; set; }

        public string Pane { get; set; }

        public LayoutState InitialState { get; set; }

        public bool HasTitleBar
        {
            get
            {
                return this.hasTitleBar;
            }

            set
            {
                this.hasTitleBar = value;
                this.RaisePropertyChanged("HasTitleBar");
            }
        }

        public bool CanClose { get; set; }

        public bool CanResize { get; set; }

        public bool CanToggleFullScreen { get; set; }

        public bool DisplayInTaskbar { get; set; }

        public bool KioskMode { get; set; }

        public bool AutoHideSlideInPanes { get; set; }

        public Color Background { get; set; }

        public string BackgroundImageName { get; set; }

        public MemoryStream BackgroundImageStream { get; set; }

        public ImageSizing Sizing { get; set; }

        /// <summary>
        /// Recomputed on each read from GetSummary; DeserializeCore raises a change for it after
        /// loading.
        /// </summary>
        public string Summary
        {
            get
            {
                return this.GetSummary();
            }
        }

        /// <summary>
        /// Set by OnAddToPane when this layout becomes the content of another layout's pane, and
        /// cleared on Dispose.
        /// </summary>
        public ContentPane HostPane { get; private set; } // The content pane containing this layout (if any)

        /// <summary>
        /// Follows HostPane.Layout upward until it reaches a layout that is not hosted. If layout A
        /// sits in a pane of B, and B sits in a pane of C, then A.RootLayout is C. An unhosted
        /// layout returns itself.
        /// </summary>
        public Layout RootLayout
        {
            get
            {
                var layout = this;
                while (layout.HostPane != null)
                {
                    layout = layout.HostPane.Layout;
                }

                return layout;
            }
        }

        public bool IsResponsive
        {
            get
            {
                return this.isResponsive;
            }
            set
            {
                // Raises IsResponsive only when the value actually changes.
                if (this.isResponsive != value)
                {
                    this.isResponsive = value;
                    this.RaisePropertyChanged("IsResponsive");
                }
            }
        }

        ISupportPanZoom IContentPaneContent.PanZoom
        {
            // A layout offers no pan/zoom support as pane content.
            get { return null; }
        }

        /// <summary>
        /// The content size reported to a hosting pane is the layout's own pixel size.
        /// </summary>
        Size IContentPaneContent.ContentSize => new Size(this.Width, this.Height);

        /// <summary>
        /// Setter without the range and minimum checks of Width. When the value changes, it passes
        /// both old and new sizes to UpdateDimension for the column axis.
        /// </summary>
        internal int WidthInternal
        {
            set
            {
                if (this.width != value)
                {
                    int oldSize = this.width;
                    this.width = value;
                    this.UpdateDimension(LayoutOrientation.Columns, oldSize, this.width);
                }
            }
        }

        /// <summary>
        /// Height counterpart of WidthInternal, driving UpdateDimension for the row axis.
        /// </summary>
        internal int HeightInternal
        {
            set
            {
                if (this.height != value)
                {
                    int oldSize = this.height;
                    this.height = value;
                    this.UpdateDimension(LayoutOrientation.Rows, oldSize, this.height);
                }
            }
        }

        internal INamingService NamingService { get; }

        /// <summary>
        /// Counts every ContentPaneBase the visitor reaches, including panes inside multi-content
        /// items. VisitCore below adds the slide-in panes to the traversal.
        /// </summary>
        internal int PaneCount
        {
            get
            {
                int paneCount = 0;
                this.Visit<ContentPaneBase>(_ => paneCount++, VisitMode.RecurseMultiContent);
                return paneCount;
            }
        }

        internal IEnumerable<SlideInPane> SlideInPanes
        {
            get
            {
                // The order is left, right, top, bottom, and empty edges are dropped.
                // SerializeCore and VisitCore both follow this order.
                return new[] { this.LeftSlideInPane, this.RightSlideInPane, this.TopSlideInPane, this.BottomSlideInPane }
                    .Exclude(null);
            }
        }

        public IContentContainer ContentContainer { get; set; }

        public ILayoutContentInfo LayoutContentInfo { get; set; }

        public ConcurrentDictionary<string, string> NamePaneMapper
        {
            get
            {
                // Created on first access with case-insensitive ordinal keys. Dispose nulls the
                // field, so a later read starts a new empty map.
                if (this.namePaneMapper == null)
                {
                    this.namePaneMapper = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }

                return this.namePaneMapper;
            }
        }

        public ConcurrentDictionary<string, string> NameContentMapper
        {
            get
            {
                // Same lazy creation as NamePaneMapper: case-insensitive keys, and a fresh map
                // after Dispose.
                if (this.nameContentMapper == null)
                {
                    this.nameContentMapper = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }

                return this.nameContentMapper;
            }
        }

        #region IScriptAware

        /// <summary>
        /// Event is used to invoke script for a view
        /// </summary>
        public event EventHandler ScriptReady;

        #endregion

        /// <summary>
        /// Turns an empty layout into a single row. The root's Size and its MinSize and MaxSize are
        /// all pinned to Width. One content pane spans the full Height, gets a generated unique
        /// name, and becomes the default pane, which is also returned.
        /// </summary>
        public ContentPane Init()
        {
            this.Orientation = LayoutOrientation.Rows;
            this.Size = this.Width;
            this.MaxSize = this.MinSize = this.Size;

            var pane = new ContentPane { Size = this.Height, Name = this.NamingService.GenerateDefaultName(Strings.Layout_DefaultNewName) };
            this.Children.Add(pane);
            // Setting DefaultPane here subscribes to the new pane's controller; the pane must
            // already be in Children for its Layout check to pass.
            this.DefaultPane = pane;
            return pane;
        }

        /// <summary>
        /// Clears all children. Responsive mode stops after fixing the root size and leaves rows to
        /// be added through AddResponsiveLayoutRow. Otherwise it rebuilds the same single default
        /// pane that Init creates.
        /// </summary>
        public void Reinitialize(bool isResponsive)
        {
            this.Children.Clear();

            if (isResponsive)
            {
                this.Orientation = LayoutOrientation.Rows;
                this.Size = this.Width;
                this.MaxSize = this.MinSize = this.Size;
                return;
            }

            this.Orientation = LayoutOrientation.Rows;
            this.Size = this.Width;
            this.MaxSize = this.MinSize = this.Size;

            var pane = new ContentPane { Size = this.Height, Name = this.NamingService.GenerateDefaultName(Strings.Layout_DefaultNewName) };
            this.Children.Add(pane);
            this.DefaultPane = pane;
        }

        /// <summary>
        /// Rows are appended at the end of Children, so the index used by GetResponsiveLayoutRow is
        /// a row's position among all children.
        /// </summary>
        public void AddResponsiveLayoutRow(ResponsiveLayoutRow row)
        {
            this.Children.Add(row);
        }

        public void RemoveResponsiveLayoutRow(ResponsiveLayoutRow row)
        {
            this.Children.Remove(row);
        }

        public ResponsiveLayoutRow GetResponsiveLayoutRow(int index)
        {
            // Returns null when the child at that index is not a ResponsiveLayoutRow.
            return this.Children[index] as ResponsiveLayoutRow;
        }


        public ContentPane AddSlideInPane(PaneSplitDirection edge)
        {
            // Only the four edges, values 0 through 3, are accepted, matching the cases in
            // GetSlideInPane and SetSlideInPane.
            ThrowHelper.ThrowIfArgumentOutOfRange((int)edge < 0 || (int)edge > 3, "edge");
            if (this.GetSlideInPane(edge) != null)
            {
                ThrowHelper.ThrowInvalidOperation("Layout already has a slide-in pane on the specified edge");
            }

            // PaneCount is taken before the new pane exists, so this refuses the call once the
            // count has already reached MaxPaneCount.
            if (this.PaneCount >= MaxPaneCount)
            {
                ThrowHelper.ThrowInvalidOperation("Maximum number of panes reached");
            }

            var slideIn = new SlideInPane(this, edge);
            this.SetSlideInPane(edge, slideIn);
            // The returned pane is the first child of the new slide-in, cast to ContentPane.
            return (ContentPane)slideIn.Children[0];
        }

        public void RemoveSlideInPane(PaneSplitDirection edge)
        {
            ThrowHelper.ThrowIfArgumentOutOfRange((int)edge < 0 || (int)edge > 3, "edge");
            if (this.GetSlideInPane(edge) == null)
            {
                ThrowHelper.ThrowInvalidOperation("Layout does not have a slide-in pane on the specified edge");
            }

            // Clearing the slot removes the slide-in from SlideInPanes, from traversal and from
            // serialization.
            this.SetSlideInPane(edge, null);
        }

        public void Dispose()
        {
            // Only the disposing path exists; all cleanup is in Dispose(bool).
            this.Dispose(true);

        }

        public void Save(Stream stream)
        {
            // With no reference list, ScreenProfile and target Layout are written as plain names
            // rather than reference ids.
            this.Save(stream, null);
        }

        public void Save(Stream stream, IVisualElementReferenceList references)
        {
            var document = new XDocument();
            // Serialize builds the root element from the overridden SerializeCore; XDocument.Save
            // then writes it to the stream.
            var layoutElem = this.Serialize(references);
            document.Add(layoutElem);
            document.Save(stream);
        }

        public void Load(Stream stream)
        {
            this.Load(stream, null);
        }

        public void Load(Stream stream, IVisualElementReferenceList references)
        {
            // Validation runs against the lazily loaded schema list. A null document or one
            // without a root raises LayoutSerializationException.
            var document = SchemaHelper.LoadAndValidateDocument(stream, Layout.Schemas.Value);
            if (document == null || document.Root == null)
            {
                throw new LayoutSerializationException("Invalid layout definition.");
            }

            // The stored Version decides how DeserializeCore reads sizes and whether rounding
            // fixes run.
            int version = (int)document.Root.Attribute("Version");
            this.DeserializeCore(document.Root, version, references);
        }

        public Layout Clone()
        {
            // Only Name is assigned here; everything else on the copy comes from base.Clone.
            var clone = (Layout)base.Clone();
            clone.Name = this.Name;
            return clone;
        }

        public bool ContentEquals(LayoutBase layout)
        {
            // A null argument yields false before the base comparison runs.
            return layout != null && base.ContentEquals(layout);
        }

        public ContentPaneBase FindPane(string name)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(name, "name");

            // Names may be dotted paths. Only the part before the first dot is matched against
            // panes in the whole tree, case-insensitively under the current culture, and the rest
            // goes to FindNestedPane. For example, "Main.Chart.Legend" finds pane "Main" and then
            // asks it for "Chart.Legend".
            int separator = name.IndexOf('.');
            string paneName = separator != -1 ? name.Substring(0, separator) : name;

            ContentPaneBase found = null;
            this.Visit<ContentPaneBase>(p =>
                {
                    if (string.Equals(p.Name, paneName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Every match overwrites the previous one, so when several panes share a
                        // name, the last one visited is returned.
                        found = p;
                    }
                },
                VisitMode.RecurseMultiContent);

            // With no dot, or with no pane matching the first segment, the direct result is
            // returned, which may be null.
            if (found == null || separator == -1)
            {
                return found;
            }

            return found.FindNestedPane(name.Substring(separator + 1));
        }

        public IEnumerable<ContentPaneBase> GetPanes(Func<ContentPaneBase, bool> predicate, bool recurse)
        {
            // With recurse set, panes inside multi-content items are included as well. Results are
            // collected eagerly in visit order.
            var mode = recurse ? VisitMode.RecurseMultiContent : VisitMode.Normal;
            var found = new List<ContentPaneBase>();
            this.Visit<ContentPaneBase>(p =>
            {
                if (predicate(p))
                {
                    found.Add(p);
                }
            },
            mode);
            return found;
        }

        #region IScriptAware

        /// <summary>
        /// Triggers loading for script for the entire layout
        /// </summary>
        public void TriggerScriptReady()
        {
            // With no subscribers, nothing happens.
            this.ScriptReady?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        void IContentPaneContent.OnAddToPane(ContentPane hostPane)
        {
            ThrowHelper.ThrowIfArgumentNull(hostPane, "hostPane");
            // Refuses a host pane that belongs to this very layout.
            if (hostPane.Layout == this)
            {
                ThrowHelper.ThrowInvalidOperation("Can't add a layout to a pane of itself");
            }

            this.HostPane = hostPane;
        }

        void IContentPaneContent.Focus()
        {
            var pane = this.DefaultPane;
            // Focus goes to the default pane when it has content; otherwise to the first pane in
            // visit order that has content, multi-content included. If no pane has content,
            // nothing is focused.
            if (!pane.Controller.HasContent)
            {
                // if default pane has no content, focus the first pane that has content
                pane = this.GetPanes(p => p.Controller.HasContent, true).FirstOrDefault();
            }

            if (pane != null)
            {
                pane.Controller.FocusContent();
            }
        }

        internal void UpdateDefaultPane()
        {
            // The current default pane is kept while it still belongs to a layout; only a missing
            // or detached one is replaced.
            if (this.DefaultPane != null && this.DefaultPane.Layout != null)
            {
                return;
            }

            ContentPaneBase largest = null;
            this.Visit<ContentPaneBase>(
                p =>
                {
                    // Picks the pane with the largest area, skipping panes inside slide-ins. The
                    // comparison is strict, so on a tie the first one visited wins: areas 100,
                    // 300, 300 pick the first 300. Normal mode leaves panes inside multi-content
                    // items out.
                    if (largest == null || p.GetArea() > largest.GetArea())
                    {
                        if (!p.HasAncestor<SlideInPane>())
                        {
                            largest = p;
                        }
                    }
                },
                VisitMode.Normal);
            this.DefaultPane = largest;
        }

        internal override int GetEffectiveMin(LayoutOrientation orientation, bool ignorePaneMins)
        {
            int min = base.GetEffectiveMin(orientation, ignorePaneMins);

            // For width, top and bottom slide-ins span the whole layout, so their minimum applies
            // directly. Left and right ones occupy a fraction of the width, so their minimum is
            // divided by that fraction.
            if (orientation == LayoutOrientation.Columns)
            {
                if (this.TopSlideInPane != null)
                {
                    min = Math.Max(min, this.TopSlideInPane.GetEffectiveMin(orientation, ignorePaneMins));
                }

                if (this.BottomSlideInPane != null)
                {
                    min = Math.Max(min, this.BottomSlideInPane.GetEffectiveMin(orientation, ignorePaneMins));
                }

                if (this.LeftSlideInPane != null)
                {
                    double scale = (double)this.LeftSlideInPane.Width / this.Width;
                    // Example: a 480-wide left slide-in on a 1920 layout gives scale 0.25. With a
                    // slide-in minimum of 200, the layout needs at least ceil(200 / 0.25) = 800.
                    min = Math.Max(min, (int)Math.Ceiling(this.LeftSlideInPane.GetEffectiveMin(orientation, ignorePaneMins) / scale));
                }

                if (this.RightSlideInPane != null)
                {
                    double scale = (double)this.RightSlideInPane.Width / this.Width;
                    min = Math.Max(min, (int)Math.Ceiling(this.RightSlideInPane.GetEffectiveMin(orientation, ignorePaneMins) / scale));
                }
            }
            else
            {
                // Height mirrors the width rules: left and right slide-ins span the full height,
                // while top and bottom ones are scaled by their share of Height.
                if (this.LeftSlideInPane != null)
                {
                    min = Math.Max(min, this.LeftSlideInPane.GetEffectiveMin(orientation, ignorePaneMins));
                }

                if (this.RightSlideInPane != null)
                {
                    min = Math.Max(min, this.RightSlideInPane.GetEffectiveMin(orientation, ignorePaneMins));
                }

                if (this.TopSlideInPane != null)
                {
                    double scale = (double)this.TopSlideInPane.Height / this.Height;
                    min = Math.Max(min, (int)Math.Ceiling(this.TopSlideInPane.GetEffectiveMin(orientation, ignorePaneMins) / scale));
                }

                if (this.BottomSlideInPane != null)
                {
                    double scale = (double)this.BottomSlideInPane.Height / this.Height;
                    min = Math.Max(min, (int)Math.Ceiling(this.BottomSlideInPane.GetEffectiveMin(orientation, ignorePaneMins) / scale));
                }
            }

            return min;
        }

        internal override void ApplySizeScaling(double scale, LayoutOrientation orientation)
        {
            // The root layout's size is set only through Width and Height, so scaling requests
            // aimed at it always throw.
            ThrowHelper.ThrowInvalidOperation("Can't call ApplySizeScaling on root layout");
        }

        internal override string GetSummary()
        {
            // The slide-in order here is left, top, right, bottom, which differs from the order of
            // SlideInPanes.
            var slideIns = new SlideInPane[]
            {
                this.LeftSlideInPane,
                this.TopSlideInPane,
                this.RightSlideInPane,
                this.BottomSlideInPane
            };
            // The format is "W,H", then '|' for columns or '-' for rows, then the pane summaries
            // joined by commas, then ';' and the four slide-in summaries joined by ';', with empty
            // text for absent ones. A 1920 by 1080 row layout with panes summarised "a" and "b"
            // and no slide-ins gives "1920,1080-a,b;;;;".
            return
                this.Width.ToString(CultureInfo.InvariantCulture) + ',' +
                this.Height.ToString(CultureInfo.InvariantCulture) +
                (this.Orientation == LayoutOrientation.Columns ? '|' : '-') +
                string.Join(','.ToString(), this.Panes.Select(p => p.GetSummary())) + ';' +
                string.Join(';'.ToString(), slideIns.Select(p => (p != null) ? p.GetSummary() : string.Empty));
        }

        protected override void DeserializeCore(XElement element, int version, IVisualElementReferenceList references)
        {
            // The base reads shared pane content first; the size fields below are then written
            // directly, without range checks or UpdateDimension.
            base.DeserializeCore(element, version, references);

            // Version 1 stores sizes as decimals, rounded half away from zero: 1919.5 becomes 1920
            // and 1919.4 becomes 1919.
            if (version == 1)
            {
                // round layout size before children, because UpdatePanesForRounding depends on children
                this.width = (int)Math.Round((double)element.Attribute("Width"), MidpointRounding.AwayFromZero);
                this.height = (int)Math.Round((double)element.Attribute("Height"), MidpointRounding.AwayFromZero);
            }
            else
            {
                // Later versions store whole numbers and are read as int directly.
                this.width = (int)element.Attribute("Width");
                this.height = (int)element.Attribute("Height");
            }

            // Each slide-in gets this layout as Parent before its content is read. The Edge read
            // from the element picks its slot, so a second element for the same edge replaces the
            // first.
            foreach (var child in element.Elements("SlideInPane"))
            {
                var slideIn = new SlideInPane { Parent = this };
                slideIn.Deserialize(child, version, references);
                this.SetSlideInPane(slideIn.Edge, slideIn);
            }

            // A missing Title attribute produces null through the explicit string conversion of
            // XAttribute.
            this.Title = (string)element.Attribute("Title");
            this.TitleMode = (TitleMode)Enum.Parse(typeof(TitleMode), (string)element.Attribute("TitleMode"));
            this.ContentType = (string)element.Attribute("ContentType");
            this.Target = (LayoutTarget)Enum.Parse(typeof(LayoutTarget), (string)element.Attribute("Target"));
            // For the Screen and Pane targets, a reference id is used when both the Ref attribute
            // and a reference list are present; otherwise the plain name attribute is read. Other
            // targets leave ScreenProfile, Screen, TargetLayout and Pane as they were.
            switch (this.Target)
            {
            case LayoutTarget.Screen:
                XAttribute refAttr = element.Attribute("ScreenProfileRef");
                if (refAttr != null && references != null)
                {
                    // Item2 of the reference entry is the stored name, the counterpart of
                    // AddReference in SerializeCore.
                    this.ScreenProfile = references.GetReference((int)refAttr).Item2;
                }
                else
                {
                    this.ScreenProfile = (string)element.Attribute("ScreenProfile");
                }

                this.Screen = (string)element.Attribute("Screen");
                break;

            case LayoutTarget.Pane:
                refAttr = element.Attribute("LayoutRef");
                if (refAttr != null && references != null)
                {
                    this.TargetLayout = references.GetReference((int)refAttr).Item2;
                }
                else
                {
                    this.TargetLayout = (string)element.Attribute("Layout");
                }

                this.Pane = (string)element.Attribute("Pane");
                break;
            }

            this.KioskMode = (bool)element.Attribute("KioskMode");
            // Kiosk mode forces full screen with no title bar, close, resize or full-screen
            // toggle. SerializeCore omits these attributes for kiosk layouts, so the stored values
            // are never read.
            if (this.KioskMode)
            {
                this.InitialState = LayoutState.FullScreen;
                this.HasTitleBar = false;
                this.CanClose = false;
                this.CanResize = false;
                this.CanToggleFullScreen = false;
            }
            else
            {
                this.InitialState = (LayoutState)Enum.Parse(typeof(LayoutState), (string)element.Attribute("InitialState"));
                this.HasTitleBar = (bool)element.Attribute("HasTitleBar");
                this.CanClose = (bool)element.Attribute("CanClose");
                this.CanResize = (bool)element.Attribute("CanResize");
                this.CanToggleFullScreen = (bool)element.Attribute("CanToggleFullScreen");
            }

            try
            {
                // An unparseable colour string falls back to the default grey instead of failing
                // the load.
                this.Background = (Color)ColorConverter.ConvertFromString((string)element.Attribute("Background"));
            }
            catch (FormatException)
            {
                this.Background = Layout.DefaultBackground;
            }

            try
            {
                // The name is replaced only when the attribute exists; otherwise the current value
                // is kept.
                if (element.Attribute("BackgroundImageName") != null)
                {
                    this.BackgroundImageName = (string)element.Attribute("BackgroundImageName");
                }
            }
            catch (Exception)
            {
                this.BackgroundImageName = string.Empty;
            }

            try
            {
                if (element.Attribute("BackgroundImageStream") != null)
                {
                    // The image bytes are stored as base64. A malformed string raises
                    // FormatException and leaves no background stream.
                    var imageBytes = Convert.FromBase64String(element.Attribute("BackgroundImageStream").Value);
                    if (imageBytes != null)
                    {
                        this.BackgroundImageStream = new MemoryStream(imageBytes, 0, imageBytes.Length);
                    }
                }
            }
            catch (FormatException)
            {
                this.BackgroundImageStream = null;
            }

            // Sizing is read only when an image name exists, matching SerializeCore, which writes
            // it only in that case.
            if (!string.IsNullOrEmpty(this.BackgroundImageName) && element.Attribute("Sizing") != null)
            {
                this.Sizing = (ImageSizing)Enum.Parse(typeof(ImageSizing), (string)element.Attribute("Sizing"));
            }

            this.DisplayInTaskbar = (bool)element.Attribute("DisplayInTaskbar");
            this.AutoHideSlideInPanes = (bool)element.Attribute("AutoHideSlideInPanes");

            // Files without the attribute load as non-responsive.
            this.IsResponsive = element.Attribute("IsResponsive") != null && (bool)element.Attribute("IsResponsive");

            // A missing or empty name, or one that matches no pane, falls through to
            // UpdateDefaultPane; the setter would throw on null.
            var name = (string)element.Attribute("DefaultPane");
            // The lookup runs after the panes and slide-ins are loaded, so any loaded pane can be
            // found, including dotted nested names.
            var pane = string.IsNullOrEmpty(name) ? null : this.FindPane(name);
            if (pane != null)
            {
                this.DefaultPane = pane;
            }

            // UpdateDefaultPane keeps a default pane that is still attached, so it acts only when
            // nothing was restored above.
            if (this.DefaultPane == null)
            {
                this.UpdateDefaultPane();
            }

            // Rounding of child panes runs last, once the rounded layout size and every child are
            // in place.
            if (version == 1)
            {
                this.UpdatePanesForRounding();
            }

            // Loading changes everything that GetSummary reads, so Summary is refreshed once at
            // the end.
            this.RaisePropertyChanged(() => this.Summary);
        }

        protected override void SerializeCore(XElement element, IVisualElementReferenceList references)
        {
            // Version
            element.Add(new XAttribute("Version", Layout.CurrentVersion));

            // LayoutBase
            base.SerializeCore(element, references);

            // Slide-ins become child elements in left, right, top, bottom order. Loading routes
            // each one by its own Edge, so the order has no effect on the result.
            element.Add(this.SlideInPanes.Select(p => p.Serialize(references)));

            // Layout
            element.Add(new XAttribute("Width", this.Width));
            element.Add(new XAttribute("Height", this.Height));
            // An empty Title is omitted and loads back as null.
            if (!string.IsNullOrEmpty(this.Title))
            {
                element.Add(new XAttribute("Title", this.Title));
            }

            // Enums are written by name, the form that Enum.Parse reads back on load.
            element.Add(new XAttribute("TitleMode", this.TitleMode));
            
            element.Add(new XAttribute("ContentType", this.ContentType));
            element.Add(new XAttribute("Target", this.Target));
            switch (this.Target)
            {
            case LayoutTarget.Screen:
                // Blank or whitespace-only target values are left out entirely.
                if (!string.IsNullOrWhiteSpace(this.ScreenProfile))
                {
                    if (references != null)
                    {
                        // AddReference returns the id stored in ScreenProfileRef; on load,
                        // GetReference with that id gives the name back in Item2.
                        element.Add(new XAttribute("ScreenProfileRef", references.AddReference(this.ScreenProfile, "ScreenProfile")));
                    }
                    else
                    {
                        element.Add(new XAttribute("ScreenProfile", this.ScreenProfile));
                    }
                }

                if (!string.IsNullOrWhiteSpace(this.Screen))
                {
                    element.Add(new XAttribute("Screen", this.Screen));
                }

                break;

            case LayoutTarget.Pane:
                if (!string.IsNullOrWhiteSpace(this.TargetLayout))
                {
                    if (references != null)
                    {
                        // The same reference scheme applies to the target layout name, stored as
                        // LayoutRef.
                        element.Add(new XAttribute("LayoutRef", references.AddReference(this.TargetLayout, "Layout")));
                    }
                    else
                    {
                        element.Add(new XAttribute("Layout", this.TargetLayout));
                    }
                }

                if (!string.IsNullOrWhiteSpace(this.Pane))
                {
                    element.Add(new XAttribute("Pane", this.Pane));
                }

                break;
            }

            element.Add(new XAttribute("KioskMode", this.KioskMode));
            // Window options are written only outside kiosk mode; loading a kiosk layout restores
            // their fixed values.
            if (!this.KioskMode)
            {
                element.Add(new XAttribute("InitialState", this.InitialState));
                element.Add(new XAttribute("HasTitleBar", this.HasTitleBar));
                element.Add(new XAttribute("CanClose", this.CanClose));
                element.Add(new XAttribute("CanResize", this.CanResize));
                element.Add(new XAttribute("CanToggleFullScreen", this.CanToggleFullScreen));
            }

            // The colour is written in invariant form, which ColorConverter parses on load.
            element.Add(new XAttribute("Background", this.Background.ToString(CultureInfo.InvariantCulture)));
            if (!string.IsNullOrEmpty(this.BackgroundImageName))
            {
                element.Add(new XAttribute("BackgroundImageName", this.BackgroundImageName));
            }

            if (this.BackgroundImageStream != null)
            {
                // convert stream to byte[] is to save base-64 encoded string to layout xaml, the data won't be encoded when saved to file
                // here, byte[] will be converted to base-64 encoded string
                element.Add(new XAttribute("BackgroundImageStream", Convert.ToBase64String(this.BackgroundImageStream.ToArray())));
            }

            if (!string.IsNullOrEmpty(this.BackgroundImageName))
            {
                element.Add(new XAttribute("Sizing", this.Sizing));
            }

            element.Add(new XAttribute("DisplayInTaskbar", this.DisplayInTaskbar));
            element.Add(new XAttribute("AutoHideSlideInPanes", this.AutoHideSlideInPanes));

            // Saving can itself choose a default pane, because the name below must not come from a
            // null pane.
            if (this.DefaultPane == null)
            {
                this.UpdateDefaultPane();
            }

            element.Add(new XAttribute("DefaultPane", this.DefaultPane.Name));
            element.Add(new XAttribute("IsResponsive", this.IsResponsive));
        }

        protected override void VisitCore<T>(Action<T> visitor, VisitMode mode)
        {
            // Slide-ins are visited after the main tree with the same mode, which is why
            // PaneCount, FindPane and GetPanes all reach panes in slide-ins.
            base.VisitCore(visitor, mode);
            foreach (var slideIn in this.SlideInPanes)
            {
                slideIn.Visit(visitor, mode);
            }
        }

        private SlideInPane GetSlideInPane(PaneSplitDirection edge)
        {
            // Above and Below map to the top and bottom slots. Any other value throws, which the
            // public callers prevent with their 0..3 check.
            switch (edge)
            {
                case PaneSplitDirection.Left: return this.LeftSlideInPane;
                case PaneSplitDirection.Right: return this.RightSlideInPane;
                case PaneSplitDirection.Above: return this.TopSlideInPane;
                case PaneSplitDirection.Below: return this.BottomSlideInPane;
                default: throw new NotImplementedException();
            }
        }

        private void SetSlideInPane(PaneSplitDirection edge, SlideInPane pane)
        {
            switch (edge)
            {
                case PaneSplitDirection.Left: this.LeftSlideInPane = pane; break;
                case PaneSplitDirection.Right: this.RightSlideInPane = pane; break;
                case PaneSplitDirection.Above: this.TopSlideInPane = pane; break;
                case PaneSplitDirection.Below: this.BottomSlideInPane = pane; break;
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Any property change on the default pane's controller refreshes TitleDisplay, not only a
        /// change of its content name.
        /// </summary>
        private void OnContentPaneControllerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(() => this.TitleDisplay);
        }

        private IContentPaneController GetDefaultPaneController()
        {
            return this.DefaultPane?.Controller;
        }

        private string GetDefaultPaneContentTitle()
        {
            // With no default pane or no controller, the content title is empty, so TitleDisplay
            // shows Title alone.
            var controller = this.GetDefaultPaneController();
            if (controller == null)
            {
                return string.Empty;
            }

            return controller.ContentDisplayName;
        }

        private void UpdateDimension(LayoutOrientation orientation, int oldSize, int newSize)
        {
            // Growth goes to IncreaseSize and shrinkage to DecreaseSize, each with the positive
            // difference. The Internal setters call this only when the size changed.
            if (oldSize < newSize)
            {
                this.IncreaseSize(orientation, newSize - oldSize);
            }
            else
            {
                this.DecreaseSize(orientation, oldSize - newSize);
            }

            // Slide-ins that span the changed axis get the same old and new sizes passed down.
            // Those lying across it are rescaled proportionally below.
            if (orientation == LayoutOrientation.Columns)
            {
                if (this.TopSlideInPane != null)
                {
                    this.TopSlideInPane.UpdateDimension(orientation, oldSize, newSize);
                }

                if (this.BottomSlideInPane != null)
                {
                    this.BottomSlideInPane.UpdateDimension(orientation, oldSize, newSize);
                }

                // Left and right slide-ins keep their share of the layout width, rounded up.
                // Example: 300 of 1920 resized to 960 gives ceil(300 / 1920 * 960) = 150. The
                // result is capped at newSize - MaxSizeMargin and floored at MinDimension, so a
                // slide-in never covers the whole width and never falls below 10.
                if (this.LeftSlideInPane != null)
                {
                    // `oldSize` is the size of the layout container in pixels before the update
                    // `newSize` is the size of the layout container in pixels after the update
                    int newWidth = (int)Math.Ceiling((double)this.LeftSlideInPane.Width / oldSize * newSize);
                    this.LeftSlideInPane.WidthInternal = Math.Max(Math.Min(newWidth, (newSize - SlideInPane.MaxSizeMargin)), Layout.MinDimension);
                }

                if (this.RightSlideInPane != null)
                {
                    // Same proportional rule and limits as the left slide-in.
                    int newWidth = (int)Math.Ceiling((double)this.RightSlideInPane.Width / oldSize * newSize);
                    this.RightSlideInPane.WidthInternal = Math.Max(Math.Min(newWidth, (newSize - SlideInPane.MaxSizeMargin)), Layout.MinDimension);
                }
            }
            else
            {
                if (this.LeftSlideInPane != null)
                {
                    // For height, left and right slide-ins span the axis and take the same old and
                    // new sizes.
                    this.LeftSlideInPane.UpdateDimension(orientation, oldSize, newSize);
                }

                if (this.RightSlideInPane != null)
                {
                    this.RightSlideInPane.UpdateDimension(orientation, oldSize, newSize);
                }

                // Same proportional rule as the side panes, applied to height. Example: 200 of
                // 1080 resized to 540 gives 100, capped at newSize - MaxSizeMargin and floored at
                // MinDimension.
                if (this.TopSlideInPane != null)
                {
                    int newHeight = (int)Math.Ceiling((double)this.TopSlideInPane.Height / oldSize * newSize);
                    this.TopSlideInPane.HeightInternal = Math.Max(Math.Min(newHeight, (newSize - SlideInPane.MaxSizeMargin)), Layout.MinDimension);
                }

                if (this.BottomSlideInPane != null)
                {
                    // Same proportional rule and limits as the top slide-in.
                    int newHeight = (int)Math.Ceiling((double)this.BottomSlideInPane.Height / oldSize * newSize);
                    this.BottomSlideInPane.HeightInternal = Math.Max(Math.Min(newHeight, (newSize - SlideInPane.MaxSizeMargin)), Layout.MinDimension);
                }
            }
        }

        private void Dispose(bool disposing)
        {
            // Cleanup order matters: the script event fires while the layout is still whole,
            // containers are disposed before content is cleared, and the host link goes after
            // that.
            if (disposing)
            {
                // trigger script before it's broken off from layout
                this.TriggerScriptReady();

                ((IDisposable)this.ContentContainer)?.Dispose();
                (this.LayoutContentInfo?.LayoutNavigationModel as IDisposable)?.Dispose();

                // Content is cleared only after the container and navigation model have been
                // disposed.
                this.ClearAllContent();
                this.HostPane = null;

                // Both maps are emptied and dropped; reading either property later creates a new
                // empty map.
                this.namePaneMapper?.Clear();
                this.namePaneMapper = null;
                this.nameContentMapper?.Clear();
                this.nameContentMapper = null;

                // Only the reference to the background image is dropped here.
                this.BackgroundImageStream = null;
            }
        }
    }
}
