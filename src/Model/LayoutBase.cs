using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ElleLix.Client.CommonTypes;
using ElleLix.Visualization.Client.Common;

namespace ElleLix.Visualization.Layout.Model
{
    /// <summary>
    /// Base class representing an item (divider or pane) in a layout.
    /// </summary>
    public abstract class LayoutBase : NotificationObject, IHasParent<LayoutPane>
    {
        /// <summary>
        /// Every element starts unscaled; ApplySizeScaling multiplies this factor, so a factor of
        /// zero would keep it at zero for good.
        /// </summary>
        internal LayoutBase()
        {
            this.SizeScaling = 1;
        }

        /// <summary>
        /// Gets or sets the pane that contains this element.
        /// </summary>
        public LayoutPane Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the layout that contains this item.
        /// </summary>
        public Layout Layout
        {
            get
            {
                // A Layout is its own layout; any other element walks its ancestors, and this is
                // null when the element is not yet attached to a layout.
                return (this as Layout) ?? GetAncestor<Layout>();
            }
        }

        /// <summary>
        /// Gets the view instance, if any, that was created for this element.
        /// </summary>
        /// <remarks>
        /// A value exists only if <see cref="CreateView"/> was called.
        /// </remarks>
        public FrameworkElement View
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not this element is the top-level.
        /// </summary>
        internal virtual bool IsTopLevel
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the size scaling value.
        /// </summary>
        internal double SizeScaling
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the first parent of the specified type, if such a parent exists.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the parent to get.
        /// </typeparam>
        public T GetAncestor<T>() where T : PaneBase
        {
            // The walk starts at this element but never tests it against T, so an element is never
            // its own ancestor.
            LayoutBase item = this;
            do
            {
                if (item.Parent != null)
                {
                    item = item.Parent;
                }
                else if (item is Layout && (item as Layout).HostPane != null && typeof(T) == typeof(MultiContentPane))
                {
                    // The top level pane is the content region and you are
                    // searching for a MultiContentPane.
                    item = (item as Layout).HostPane;
                }
                else if (item is IHasParent<MultiContentPane>)
                {
                    // Elements with no LayoutPane parent can still climb out through a
                    // MultiContentPane parent; when that is unset too, the walk ends with null.
                    item = (item as IHasParent<MultiContentPane>).Parent;
                }
                else
                {
                    // No further parent can be reached, so no ancestor of type T exists.
                    return null;
                }
            } while (item != null && !(item is T));

            return item as T;
        }

        /// <summary>
        /// Creates a view for this element.
        /// </summary>
        /// <remarks>
        /// Views are created for each element only once, and then re-used throughout the lifetime of the element.
        /// </remarks>
        internal FrameworkElement CreateView()
        {
            // The view is built once and cached; later calls return the same instance even if the
            // model has changed since.
            if (this.View == null)
            {
                this.View = this.CreateViewCore();
            }

            return this.View;
        }

        /// <summary>
        /// Visits each nested pane recursively.
        /// </summary>
        /// <param name="visitor">
        /// The action to take for each visited pane.
        /// </param>
        internal void Visit<T>(Action<T> visitor, VisitMode mode) where T : LayoutBase
        {
            // The element itself is visited before its nested items, so visitors see parents ahead
            // of children.
            var item = this as T;
            if (item != null)
            {
                visitor(item);
            }

            this.VisitCore(visitor, mode);
        }

        /// <summary>
        /// Gets the minimum size for a given orientation.
        /// </summary>
        internal abstract int GetEffectiveMin(LayoutOrientation orientation, bool ignorePaneMins);

        /// <summary>
        /// Gets the minimum size for a given orientation, with the panes' own minimums.
        /// </summary>
        internal int GetEffectiveMin(LayoutOrientation orientation)
        {
            return this.GetEffectiveMin(orientation, false);
        }

        /// <summary>
        /// Returns a value indicating whether or not the element has a specific ancestor type.
        /// </summary>
        internal bool HasAncestor<T>() where T : PaneBase
        {
            return GetAncestor<T>() != null;
        }

        /// <summary>
        /// Creates a clone of this element.
        /// </summary>
        /// <returns>
        /// The clone.
        /// </returns>
        internal LayoutBase Clone()
        {
            // The nonpublic flag lets Activator call the internal parameterless constructors these
            // types declare.
            var clone = (LayoutBase)Activator.CreateInstance(this.GetType(), true);
            // The copy goes through XML, so only what SerializeCore writes survives; the view,
            // parent and SizeScaling are not copied. Version 6 selects the integer-size reading
            // path in PaneBase.
            clone.Deserialize(this.Serialize(null), Layout.CurrentVersion, null);

            return clone;
        }

        /// <summary>
        /// Compares the contents of this layout element with another.
        /// </summary>
        /// <param name="layoutBase">
        /// The other layout element to compare.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if both elements have the same content; otherwise, <see langword="false"/>.
        /// </returns>
        internal bool ContentEquals(LayoutBase layoutBase)
        {
            // Equality is structural over the serialized XML, so fields that are not serialized
            // never affect the result.
            return XNode.DeepEquals(this.Serialize(null), layoutBase.Serialize(null));
        }

        /// <summary>
        /// Creates an instance of this type.
        /// </summary>
        protected abstract FrameworkElement CreateViewCore();

        /// <summary>
        /// Serializes this instance to XML.
        /// </summary>
        /// <param name="references">
        /// A reference list of elements that are used by the hosting application.
        /// </param>
        /// <returns>
        /// The XML representing this instance.
        /// </returns>
        internal XElement Serialize(IVisualElementReferenceList references)
        {
            // The element name is the runtime type name; Create maps it back through ElementTypes,
            // so a renamed or new type must match an entry there.
            var element = new XElement(GetType().Name);
            this.SerializeCore(element, references);
            return element;
        }

        /// <summary>
        /// Converts XML into an instance.
        /// </summary>
        /// <param name="element">
        /// The XML to deserialize.
        /// </param>
        /// <param name="version">
        /// The schema version of the XML document.
        /// </param>
        /// <param name="references">
        /// A reference list of elements that will be used by the hosting application.
        /// </param>
        internal void Deserialize(XElement element, int version, IVisualElementReferenceList references)
        {
            this.DeserializeCore(element, version, references);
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
        protected abstract void SerializeCore(XElement element, IVisualElementReferenceList references);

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
        protected abstract void DeserializeCore(XElement element, int version, IVisualElementReferenceList references);

        /// <summary>
        /// Visits each nested pane recursively.
        /// </summary>
        /// <param name="visitor">
        /// The action to take for each visited pane.
        /// </param>
        /// <param name="mode">
        /// The recursion mode to use when visiting nested panes.
        /// </param>
        protected virtual void VisitCore<T>(Action<T> visitor, VisitMode mode) where T : LayoutBase
        {
        }

        /// <summary>
        /// Creates a new layout object from the given XML element.
        /// </summary>
        /// <param name="element">
        /// The XML element used for deserialization.
        /// </param>
        /// <param name="version">
        /// The schema version of the XML document.
        /// </param>
        /// <param name="references">
        /// A reference list of elements that will be used by the hosting application.
        /// </param>
        /// <returns>
        /// The deserialized layout object.
        /// </returns>
        internal static LayoutBase Create(XElement element, int version, IVisualElementReferenceList references)
        {
            // Matching is on the local name only. An unknown name gives null rather than an
            // exception, so callers must handle a null result.
            var type = ElementTypes.FirstOrDefault(t => t.Name == element.Name.LocalName);
            if (type == null)
            {
                return null;
            }

            // The nonpublic flag lets Activator reach the internal constructors.
            var layoutBase = (LayoutBase)Activator.CreateInstance(type, true);

            layoutBase.Deserialize(element, version, references);
            return layoutBase;
        }

        /// <summary>
        /// Contains known type that can be created from XML.
        /// </summary>
        private static readonly Type[] ElementTypes =
        {
            typeof(Divider),
            typeof(ContentPane),
            typeof(LayoutPane),
            typeof(MultiContentPane),
            typeof(ResponsiveLayoutRow),
            typeof(ResponsiveLayoutPane),
        };

        /// <summary>
        /// Enumerates the possible visitor recursion methods.
        /// </summary>
        internal protected enum VisitMode
        {
            /// <summary>
            /// Only visit the explicit member of a parent.
            /// </summary>
            Normal = 0,

            /// <summary>
            /// Also visits nested <see cref="MultiContentPane"/>.
            /// </summary>
            RecurseMultiContent = 1,

            /// <summary>
            /// Visit every non-divider object.
            /// </summary>
            RecurseAll = 2
        }
    }
}
