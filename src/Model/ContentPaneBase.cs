/*
 * Base class for content panes. It holds display settings, a name checked by the layout's naming
 * service, and a comma-separated filter of accepted content types, and writes all of these to XML
 * and reads them back. Most setters raise PropertyChanged only when the value changes, but the
 * scroll bar and zoom setters raise it on every set. Opacity and padding are rounded when
 * assigned. TargetName builds a dotted path out through nested layouts and tab items.
 * DeserializeCore reads back the attributes SerializeCore writes, with fallbacks for an older
 * content-type attribute and for unreadable background or padding values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleLix.Client.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.ViewModel;

namespace ElleLix.Visualization.Layout.Model
{
   /// <summary>
   /// Base class for content panes.
   /// </summary>
   [DebuggerDisplay("{Name}")]
   public abstract class ContentPaneBase : PaneBase
   {
      /// <summary>
      /// A pane whose ContentTypes is "*" accepts any type. A request for "*" matches any pane
      /// whose filter is not blank.
      /// </summary>
      public const string ContentTypeAny = "*";
      /// <summary>
      /// A blank filter makes IsContentTypeAllowedInPane reject every specific type.
      /// </summary>
      public const string ContentTypeNone = "";

      string name;
      Thickness padding;
      PaneDisplayMode displayMode;
      PaneInteractionMode interactionMode;
      PaneContentAlignment contentAlignment;
      PaneScrollBarVisibility horizontalScrollBarVisibility;
      PaneScrollBarVisibility verticalScrollBarVisibility;
      bool showZoomControl;

      public abstract IContentPaneController Controller { get; }
      internal abstract ContentPaneBase FindNestedPane(string name);
      /// <summary>
      /// Starts fully opaque. The Opacity setter keeps it within 0 to 1.
      /// </summary>
      double opacity = 1;

      /// <summary>
      /// Defaults are assigned through the property setters, so those setters' PropertyChanged
      /// events fire during construction. ShowNavigationButtons is not set here, so it stays false
      /// unless a subclass sets it, as ContentPane does.
      /// </summary>
      protected ContentPaneBase()
      {
         Background = Colors.Transparent;
         ContentTypes = ContentTypeNone;
         CanAutoFill = false;


         DisplayMode = PaneDisplayMode.MaintainAspect;
         ContentAlignment = PaneContentAlignment.Center;
         InteractionMode = PaneInteractionMode.None;
         HorizontalScrollBarVisibility = PaneScrollBarVisibility.Auto;
         VerticalScrollBarVisibility = PaneScrollBarVisibility.Auto;
         ShowZoomControl = true;
         EnableHierarchyNavigation = true;
      }

      public bool CanAutoFill { get; set; }

      public string ContentTypes { get; set; }

      public Color Background { get; set; }

      public double Opacity
      {
         get
         {
            return opacity;
         }
         set
         {
            // Values outside 0..1 throw. Values in range are rounded to two decimals, so 0.456 is
            // stored as 0.46. No change notification is raised.
            ThrowHelper.ThrowIfArgumentOutOfRange(value < 0 || value > 1, "value");
            opacity = Math.Round(value, 2);
         }
      }

      public Thickness Padding
      {
         get
         {
            return padding;
         }
         set
         {
            // Each side is rounded to a whole number with Math.Round's default midpoint-to-even
            // rule, so 1.6 becomes 2 and 2.5 becomes 2.
            padding = new Thickness(
                Math.Round(value.Left),
                Math.Round(value.Top),
                Math.Round(value.Right),
                Math.Round(value.Bottom));
         }
      }

      public string Name
      {
         get
         {
            return name;
         }
         set
         {
            // An identical value returns early, with no validation and no notification.
            if (name == value)
            {
               return;
            }

            // The naming service is consulted only when the pane belongs to a layout and the name
            // changes by more than letter case. Renaming "chart" to "Chart" skips validation, and
            // a pane with no layout accepts any name.
            if (this.Layout != null && !String.Equals(name, value, StringComparison.CurrentCultureIgnoreCase))
            {
               switch (this.Layout.NamingService.ValidateName(value))
               {
                  case ValidateNameResult.Valid:
                     break;

                  case ValidateNameResult.EmptyName:
                     // The service's empty-name result is reported as ArgumentNullException; every
                     // other non-valid result becomes ArgumentException.
                     throw new ArgumentNullException("value");

                  default:
                     throw new ArgumentException("pane name naming rules broken", "value");
               }
            }

            name = value;
            RaisePropertyChanged("Name");
         }
      }

      public PaneDisplayMode DisplayMode
      {
         get
         {
            return displayMode;
         }
         set
         {
            if (this.DisplayMode != value)
            {
               displayMode = value;
               RaisePropertyChanged("DisplayMode");
            }
         }
      }

      public PaneContentAlignment ContentAlignment
      {
         get
         {
            return contentAlignment;
         }
         set
         {
            if (contentAlignment != value)
            {
               contentAlignment = value;
               RaisePropertyChanged("ContentAlignment");
            }
         }
      }

      public PaneInteractionMode InteractionMode
      {
         get
         {
            return interactionMode;
         }
         set
         {
            if (this.InteractionMode != value)
            {
               interactionMode = value;
               RaisePropertyChanged("InteractionMode");
            }
         }
      }

      public PaneScrollBarVisibility HorizontalScrollBarVisibility
      {
         get
         {
            return horizontalScrollBarVisibility;
         }
         set
         {
            // Unlike the setters above, this raises PropertyChanged even when the value is
            // unchanged, as do the vertical scroll bar and zoom setters.
            horizontalScrollBarVisibility = value;
            RaisePropertyChanged("HorizontalScrollBarVisibility");
         }
      }

      public PaneScrollBarVisibility VerticalScrollBarVisibility
      {
         get
         {
            return verticalScrollBarVisibility;
         }
         set
         {
            verticalScrollBarVisibility = value;
            RaisePropertyChanged("VerticalScrollBarVisibility");
         }
      }

      public bool ShowZoomControl
      {
         get
         {
            return showZoomControl;
         }
         set
         {
            showZoomControl = value;
            RaisePropertyChanged("ShowZoomControl");
         }
      }

      public bool EnableHierarchyNavigation { get; set; }

      public bool ShowNavigationButtons { get; set; }

      public string TargetName
      {
         get
         {
            IList<string> parts = new List<string>();

            // Walks out through host panes until a pane has no layout or no host; a pane inside a
            // tab also adds the tab's item name and then continues from the multi-content pane,
            // giving names like "Outer.Multi.Item1.Inner".
            for (ContentPaneBase pane = this; pane != null; pane = pane.Layout?.HostPane)
            {
               MultiContentItem item = pane.Parent as MultiContentItem;

               if (item != null)
               {
                  parts.Add(pane.Name);
                  parts.Add(item.Name);

                  // Jumps from the tab item to its multi-content pane. That pane's name is added
                  // next, and the walk continues from that pane's layout host.
                  pane = ((IHasParent<MultiContentPane>)item).Parent;
               }

               parts.Add(pane.Name);
            }

            // Parts are collected innermost first, so they are reversed to put the outermost pane
            // first.
            return string.Join(".", parts.Reverse());
         }
      }

      #region Content Type functions
      /// <summary>
      /// A "*" pane accepts anything, including a blank request. A "*" request is accepted by any
      /// pane with a non-blank filter. A blank on either side is rejected. Otherwise the lists are
      /// compared, so a pane with "Chart, Table" accepts "table".
      /// </summary>
      public bool IsContentTypeAllowedInPane(string contentType)
      {
         if (this.ContentTypes == ContentTypeAny)
         {

            return true;
         }

         if (contentType == ContentTypeAny && !String.IsNullOrWhiteSpace(ContentTypes))
         {
            return true;
         }

         if (string.IsNullOrWhiteSpace(contentType) || String.IsNullOrWhiteSpace(ContentTypes))
         {
            return false;
         }

         return MatchContentType(contentType);
      }

      /// <summary>
      /// Differs from IsContentTypeAllowedInPane: a "*" filter gets no automatic match here, and
      /// the literal request "None" matches a pane whose filter is blank.
      /// </summary>
      public bool ContainsContentType(string contentType, bool isTrueForNullorEmpty = false)
      {
         // An empty request is contained only when isTrueForNullorEmpty is true.
         if (string.IsNullOrWhiteSpace(contentType))
         {
            return isTrueForNullorEmpty;
         }

         if (contentType == ContentTypeAny && !String.IsNullOrWhiteSpace(ContentTypes))
         {
            return true;
         }

         if (String.IsNullOrWhiteSpace(ContentTypes) && contentType == "None")
         {
            return true;
         }

         return MatchContentType(contentType);


      }

      /// <summary>
      /// Splits the request on commas and trims each token, then succeeds on the first token found
      /// in the pane's own trimmed list. The comparison ignores case under the current culture, so
      /// "Map, Chart" against "chart" matches on the second token.
      /// </summary>
      private bool MatchContentType(string contentType)
      {
         var types = contentType.Split(',');

         var isMatched = false;
         for (int i = 0; i < types.Length; i++)
         {
            var typeToMatch = types[i].Trim();
            isMatched = ContentTypes.Split(',').Select(s => s.Trim()).Contains(typeToMatch, StringComparer.CurrentCultureIgnoreCase);

            if (isMatched)
            {
               isMatched = true;
               break;
            }
         }
         return isMatched;
      }

      /// <summary>
      /// An empty request returns isTrueForNullorEmpty. Otherwise the names are compared exactly,
      /// case-sensitively, unlike content types.
      /// </summary>
      public bool ContainsPaneName(string paneName, bool isTrueForNullorEmpty = false)
      {
         if (String.IsNullOrEmpty(paneName))
         {
            if (isTrueForNullorEmpty == false)
            {
               return false;
            }
            else
            {
               return true;
            }
         }

         return name == paneName;
      }
      #endregion

      /// <summary>
      /// The pane's share multiplied by its parent's share, so 0.5 inside a 0.4 parent gives 0.2. A
      /// pane with no parent gives 0.
      /// </summary>
      internal double GetArea()
      {
         if (this.Parent == null)
         {
            return 0;
         }
         return Size * this.Parent.Size;
      }

      internal override string GetSummary()
      {
         // Requires a Layout. Marks the layout's default pane with '!' and every other pane with
         // ':' before the name.
         return base.GetSummary() + (this.Layout.DefaultPane == this ? '!' : ':') + this.Name;
      }

      /// <summary>
      /// Name and ContentTypes are omitted when empty. Every other setting is always written, with
      /// Background formatted in the invariant culture.
      /// </summary>
      protected override void SerializeCore(XElement element, IVisualElementReferenceList references)
      {
         base.SerializeCore(element, references);

         if (!string.IsNullOrEmpty(this.Name))
         {
            element.Add(new XAttribute("Name", this.Name));
         }

         if (!string.IsNullOrEmpty(this.ContentTypes))
         {
            element.Add(new XAttribute("ContentTypes", this.ContentTypes));
         }

         element.Add(new XAttribute("Opacity", this.Opacity));
         element.Add(new XAttribute("Background", this.Background.ToString(CultureInfo.InvariantCulture)));
         element.Add(new XAttribute("Padding", this.Padding.ToString()));
         element.Add(new XAttribute("CanAutoFill", this.CanAutoFill));
         element.Add(new XAttribute("DisplayMode", this.DisplayMode));
         element.Add(new XAttribute("ContentAlignment", this.ContentAlignment));
         element.Add(new XAttribute("InteractionMode", this.InteractionMode));
         element.Add(new XAttribute("HorizontalScrollBarVisibility", this.HorizontalScrollBarVisibility));
         element.Add(new XAttribute("VerticalScrollBarVisibility", this.VerticalScrollBarVisibility));
         element.Add(new XAttribute("ShowZoomControl", this.ShowZoomControl));
         element.Add(new XAttribute("EnableHierarchyNavigation", this.EnableHierarchyNavigation));
         element.Add(new XAttribute("ShowNavigationButtons", this.ShowNavigationButtons));
      }

      /// <summary>
      /// Name goes through its setter, so the naming-service check runs if the pane is already
      /// attached to a layout.
      /// </summary>
      protected override void DeserializeCore(XElement element, int version, IVisualElementReferenceList references)
      {
         base.DeserializeCore(element, version, references);

         Name = (string)element.Attribute("Name");
         
         var value = element.Attribute("ContentTypes");

         if (value != null)
         {
            this.ContentTypes = (string)value;
         }
         else
         {
            // Without a ContentTypes attribute, the DisplayTypes attribute is used instead, with
            // "Default" mapped to "*". If both are missing, the filter is empty.
            this.ContentTypes = (string)element.Attribute("DisplayTypes") ?? ContentTypeNone;

            if (this.ContentTypes == "Default")
            {
               this.ContentTypes = ContentTypeAny;
            }
         }
         
         // The explicit XAttribute conversion throws if Opacity is missing. The setter then
         // range-checks and rounds the value.
         Opacity = (double)element.Attribute("Opacity");

         try
         {
            // Only FormatException falls back to Transparent; other failures propagate.
            Background = (Color)ColorConverter.ConvertFromString((string)element.Attribute("Background"));
         }
         catch (FormatException)
         {
            Background = Colors.Transparent;
         }

         try
         {
            // Parsed with the invariant culture. A null result, an unsupported value or a format
            // error each give zero padding, and the setter rounds whatever is kept.
            var padding = new ThicknessConverter().ConvertFromString(null, CultureInfo.InvariantCulture, (string)element.Attribute("Padding"));
            Padding = padding == null ? new Thickness(0) : (Thickness)padding;
         }
         catch (NotSupportedException)
         {
            Padding = new Thickness(0);
         }
         catch (FormatException)
         {
            Padding = new Thickness(0);
         }

         // These attributes are required: a missing bool throws from the XAttribute conversion,
         // and Enum.Parse is case-sensitive and accepts the names SerializeCore writes.
         CanAutoFill = (bool)element.Attribute("CanAutoFill");
         DisplayMode = (PaneDisplayMode)Enum.Parse(typeof(PaneDisplayMode), (string)element.Attribute("DisplayMode"));
         ContentAlignment = (PaneContentAlignment)Enum.Parse(typeof(PaneContentAlignment), (string)element.Attribute("ContentAlignment"));
         InteractionMode = (PaneInteractionMode)Enum.Parse(typeof(PaneInteractionMode), (string)element.Attribute("InteractionMode"));
         HorizontalScrollBarVisibility = (PaneScrollBarVisibility)Enum.Parse(typeof(PaneScrollBarVisibility), (string)element.Attribute("HorizontalScrollBarVisibility"));
         VerticalScrollBarVisibility = (PaneScrollBarVisibility)Enum.Parse(typeof(PaneScrollBarVisibility), (string)element.Attribute("VerticalScrollBarVisibility"));
         ShowZoomControl = (bool)element.Attribute("ShowZoomControl");
         EnableHierarchyNavigation = (bool)element.Attribute("EnableHierarchyNavigation");
         ShowNavigationButtons = (bool)element.Attribute("ShowNavigationButtons");
      }
   }
}
