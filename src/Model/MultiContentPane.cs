/*
 * A content pane that holds a list of multi-content items, each a nested layout, and gets its
 * controller from a factory. It saves its items and presentation settings to XML and reads them
 * back, mapping an old presentation value for early layout versions. In tabbed mode it keeps room
 * for the tab strip as its minimum. Nested panes are found by dotted names through the
 * controller's items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.ViewModel;

namespace ElleLix.Visualization.Layout.Model
{
	/// <summary>
	/// Represents a constrained layout pane that can contain multiple child panes
	/// </summary>
	public sealed class MultiContentPane : ContentPaneBase
	{
		/// <summary>
		/// Height kept for the tab strip; used as the absolute and row minimum in tabbed mode.
		/// </summary>
		public const int TabsHeight = 30;
		/// <summary>
		/// Created on first access of Controller, so the factory gets the fully built pane and is
		/// called only when a controller is needed.
		/// </summary>
		private readonly Lazy<IContentPaneController> controller;
		private readonly IList<MultiContentItem> children;

		internal MultiContentPane()
		{
			controller = new Lazy<IContentPaneController>(() => ContentPaneControllerFactory.Instance.Create(this));
			children = new ChildCollection<MultiContentItem, MultiContentPane>(this);
			CanUserClose = true;
			// Defaults for a new pane; DeserializeCore overwrites all three when loading.
			MaxItems = 20;
			EnableContentNavigation = true;
		}

		#region public properties

		/// <summary>
		/// Gets content pane controller
		/// </summary>
		public override IContentPaneController Controller
		{
			get { return controller.Value; }
		}

		/// <summary>
		/// Gets or sets the multiple content presentation mode
		/// </summary>
		public MultiContentPresentationMode PresentationMode { get; set; }

		/// <summary>
		/// Gets or sets if the multiple content can be user closed
		/// </summary>
		public bool CanUserClose { get; set; }

		/// <summary>
		/// Gets or sets the maximum number of items supported in the content pane
		/// </summary>
		public int MaxItems { get; set; }
		public bool EnableContentNavigation { get; set; }

		#endregion

		#region internal properties
		internal override int AbsoluteMin
		{
			// In tabbed mode the tab strip stays visible even in LayoutPane's last shrink stage,
			// which reduces panes down to AbsoluteMin.
			get { return PresentationMode == MultiContentPresentationMode.Tabbed ? TabsHeight : base.AbsoluteMin; }
		}

		internal IList<MultiContentItem> Children
		{
			get { return children; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Convert multiple content pane to a single content pane
		/// </summary>
		public ContentPane ConvertToSingleContent()
		{
			var contentPane = new ContentPane();
			// The parent copies readable and writable value-type and string properties onto the
			// new pane, puts it in the same slot and moves the default-pane role if needed; the
			// item list is not copied.
			Parent.ReplacePane(this, contentPane);
			return contentPane;
		}

		#endregion

		#region Internal Methods

		internal override ContentPaneBase FindNestedPane(string name)
		{
			// Names have the form item.pane or item.pane.rest; for "A.B.C" the item is "A", the
			// pane "B", and "C" is searched inside pane B. A name with no dot yields null.
			var index = name.IndexOf('.');
			if (index == -1)
				return null;
			var nextIndex = name.IndexOf('.', index + 1);
			var itemName = name.Substring(0, index);
			var paneName = nextIndex == -1 ? name.Substring(index + 1) : name.Substring(index + 1, nextIndex - index - 1);
			var item = ((MultiContentPaneController)Controller).Items.FirstOrDefault(i => i.Name == itemName);
			if (item == null)
				return null;
			var pane = item.Children.OfType<ContentPaneBase>().FirstOrDefault(p => p.Name == paneName);
			if (nextIndex == -1 || pane == null)
				return pane;
			return pane.FindNestedPane(name.Substring(nextIndex + 1));
		}

		internal override string GetSummary()
		{
			// The suffixes match the MultipleContentPane and TabbedContentPane summary tokens.
			return base.GetSummary() + (PresentationMode == MultiContentPresentationMode.Multiple ? "/s" : "/t");
		}

		internal override int GetEffectiveMin(LayoutOrientation orientation, bool ignorePaneMins)
		{
			if (orientation == LayoutOrientation.Rows && PresentationMode == MultiContentPresentationMode.Tabbed)
			{
				// With ignorePaneMins the row minimum is only the tab height, otherwise the larger
				// of that and the base minimum.
				return Math.Max(TabsHeight, ignorePaneMins ? 0 : base.GetEffectiveMin(orientation, ignorePaneMins));
			}

			return base.GetEffectiveMin(orientation, ignorePaneMins);
		}

		#endregion

		#region PaneBase/Serialization/Misc overrides

		protected override FrameworkElement CreateViewCore()
		{
			return new View.MultiContentPaneView(this)
				   {
						Padding = Padding
				   };
		}

		protected override void VisitCore<T>(Action<T> visitor, VisitMode mode)
		{
			base.VisitCore(visitor, mode);

			// Normal mode stops here; other modes, such as RecurseMultiContent in
			// LayoutPane.ClearAllContent, also visit each item's sub-tree.
			if (mode == VisitMode.Normal)
				return;

			foreach (var child in Children)
			{
				child.Visit(visitor, mode);
			}
		}

		protected override void DeserializeCore(XElement element, int version, ElleLix.Client.CommonTypes.IVisualElementReferenceList references)
		{
			base.DeserializeCore(element, version, references);

			Children.AddRange(element.Elements("MultiContentItem").Select(e => MultiContentItem.Create(e, version, references)));

			// Layouts of version 2 or earlier may store Stacked, which is now Multiple.
			if (version <= 2)
			{
				// A stored Stacked becomes Multiple; any other value must parse as a current name,
				// or Enum.Parse throws.
				PresentationMode = ((string)element.Attribute("PresentationMode")) == "Stacked"
					? MultiContentPresentationMode.Multiple
					: (MultiContentPresentationMode)Enum.Parse(typeof(MultiContentPresentationMode), (string)element.Attribute("PresentationMode"));
			}
			else
			{
				PresentationMode = (MultiContentPresentationMode)Enum.Parse(typeof(MultiContentPresentationMode), (string)element.Attribute("PresentationMode"));
			}

			// The explicit conversions throw if CanUserClose or MaxItems is missing, while a
			// missing EnableContentNavigation defaults to true.
			CanUserClose = (bool)element.Attribute("CanUserClose");
			MaxItems = (int)element.Attribute("MaxItems");
			EnableContentNavigation = element.Attribute("EnableContentNavigation") != null ? (bool)element.Attribute("EnableContentNavigation") : true;
		}

		protected override void SerializeCore(XElement element, ElleLix.Client.CommonTypes.IVisualElementReferenceList references)
		{
			base.SerializeCore(element, references);

			element.Add(from c in Children select c.Serialize(references));
			element.Add(new XAttribute("PresentationMode", PresentationMode));
			element.Add(new XAttribute("CanUserClose", CanUserClose));
			element.Add(new XAttribute("MaxItems", MaxItems));
			element.Add(new XAttribute("EnableContentNavigation", EnableContentNavigation));
		}

		#endregion
	}
}
