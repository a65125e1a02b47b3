using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleLix.Client.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.View;

namespace ElleLix.Visualization.Layout.Model
{
    /// <summary>
    /// An element that separates two panes.
    /// </summary>
    public sealed class Divider : LayoutBase
    {
        internal const int MinThickness = 1;
        internal const int MaxThickness = 10;
        internal const int DefaultThickness = 1;

        private static readonly Color DefaultColor = Color.FromRgb(0x60, 0x62, 0x69);
        private int thickness = DefaultThickness;
        private bool isVisible = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Divider"/> class.
        /// </summary>
        internal Divider()
        {
            Color = DefaultColor;
        }

        /// <summary>
        /// Gets or sets the thickness in pixels.
        /// </summary>
        /// <value>
        /// The thickness in pixels, from 1 to 10, inclusive.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="value"/> is less than 1 or greater than 10.
        /// </exception>
        public int Thickness
        {
            get { return thickness; }
            set
            {
                ThrowHelper.ThrowIfArgumentOutOfRange(value < MinThickness || value > MaxThickness, "value");
                int deltaThickness = value - thickness;
                
                // if we are attached to a parent and visible, we need to update the parent's model to
                // compensate for the change in the divider size.  we do this by making a compensating change
                // in the best pane to compensate.
                if (Parent != null && IsVisible)
                {
                    PaneBase paneToCompensate = GetPaneForCompensatingThicknessChange();
                    deltaThickness = GetSizePaneCanCompensateFor(paneToCompensate, deltaThickness);
                    CompensateForThicknessChange(paneToCompensate, deltaThickness);
                }

                // The clamped delta is added to the current value rather than assigning the
                // requested value, so the divider and the pane always change by the same amount.
                thickness += deltaThickness;
                RaisePropertyChanged("Thickness");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the divider can be mouse-dragged by the user.
        /// </summary>
        /// <value>
        /// <c>true</c> if the divider can be mouse-dragged by the user; otherwise, <c>false</c>.
        /// </value>
        public bool IsInteractive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this divider is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the divider is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }

            set
            {
                if (isVisible != value)
                {
                    if (Parent != null)
                    {
                        // The stored thickness is kept while the divider is hidden. Hiding hands
                        // that many pixels back to a pane, and showing takes them again.
                        int deltaThickness = value ?
                            Thickness : Thickness * -1;

                        PaneBase paneToCompensate = GetPaneForCompensatingThicknessChange();
                        // Only a positive delta (showing) can be clamped. When hiding, the pane
                        // grows by the full thickness.
                        deltaThickness = GetSizePaneCanCompensateFor(paneToCompensate, deltaThickness);
                        if (value)
                        {
                            // When the pane cannot give up between 1 and 10 pixels, this throws
                            // before the pane or the thickness is touched. With the same MinSize,
                            // a pane with Size 96 and MinSize 95 can give only 1 pixel, so showing
                            // sets the thickness to 1. A pane already at its minimum gives 0, and
                            // showing throws.
                            ThrowHelper.ThrowArgumentException(
                                deltaThickness < MinThickness || deltaThickness > MaxThickness,
                                "value",
                                "The minimum size of the best pane to compensate for this thickness change should be reduced.");
                            // The field is written directly to skip the range check and the second
                            // compensation that the public setter would do.
                            thickness = deltaThickness;
                            RaisePropertyChanged(() => Thickness);
                        }

                        CompensateForThicknessChange(paneToCompensate, deltaThickness);
                    }

                    isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the thickness.
        /// </summary>
        /// <value>
        /// The thickness.
        /// </value>
        internal int ThicknessInternal
        {
            // Reads and writes the field without the range check or pane compensation. Callers
            // must keep the value consistent with the pane sizes themselves.
            get { return thickness; }
            set 
            {
                thickness = value;
                RaisePropertyChanged("ThicknessInternal");
            }
        }

        /// <summary>
        /// Gets the minimum size in pixels required for the element to display itself.
        /// </summary>
        /// <param name="orientation">
        /// The orientation in which to calculate <see cref="LayoutBase.EffectiveMin"/>.
        /// </param>
        /// <param name="ignorePaneMins">
        /// <c>true</c> to temporarily ignore any <see cref="PaneBase.MinSize"/> properties set in the model.
        /// </param>
        /// <returns>
        /// The minimum size in pixels as according to the specified orientation.
        /// </returns>
        internal override int GetEffectiveMin(LayoutOrientation orientation, bool ignorePaneMins)
        {
            // A divider takes up space only along its parent's orientation, and only while
            // visible.
            return orientation == Parent.Orientation && IsVisible ? Thickness : 0;
        }

        /// <summary>
        /// Gets the display for the element derived classes.
        /// </summary>
        /// <returns>
        /// The display for the element; <c>null</c> if the element is not visible.
        /// </returns>
        protected override FrameworkElement CreateViewCore()
        {
            // A hidden divider has no view at all, rather than a collapsed one.
            return IsVisible ? new DividerView(this) : null;
        }

        /// <summary>
        /// Serializes the derived-class-specific model properties to the specified element.
        /// </summary>
        /// <param name="element">
        /// The element to which properties will be serialized.
        /// </param>
        /// <param name="references">
        /// Contains <see cref="Page"/> objects referenced by 
        /// <see cref="PageFrameHost"/> objects in the layout.
        /// </param>
        protected override void SerializeCore(XElement element, IVisualElementReferenceList references)
        {
            element.Add(new XAttribute("IsVisible", IsVisible));
            element.Add(new XAttribute("Thickness", Thickness));
            element.Add(new XAttribute("IsInteractive", IsInteractive));
            // The color is written with the invariant culture so the saved text does not depend on
            // the machine's locale.
            element.Add(new XAttribute("Color", Color.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Deserializes derived-class-specific model properties from the specified element.
        /// </summary>
        /// <param name="element">
        /// Contains derived-class model properties.
        /// </param>
        /// <param name="version">
        /// The Visual Layout version to which the element conforms.
        /// </param>
        /// <param name="references">
        /// Contains <see cref="Page"/> objects referenced by 
        /// <see cref="PageFrameHost"/> objects in the layout.
        /// </param>
        protected override void DeserializeCore(XElement element, int version, IVisualElementReferenceList references)
        {
            // A thickness of 0 cannot go through the setter, which accepts 1 to 10. It is read as
            // a hidden divider with thickness 1 instead.
            int thickness = (int)element.Attribute("Thickness");
            if (thickness == 0)
            {
                Thickness = DefaultThickness;
                IsVisible = false;
            }
            else
            {
                // Thickness is set before IsVisible, so when the divider becomes visible, the
                // width it claims is the loaded value.
                Thickness = thickness;
                IsVisible = (bool)element.Attribute("IsVisible");
            }
            IsInteractive = (bool)element.Attribute("IsInteractive");
            try
            {
                // If the attribute cannot be converted to a color, the default is used.
                Color = (Color)(ColorConverter.ConvertFromString((string)element.Attribute("Color")) ?? DefaultColor);
            }
            catch (FormatException)
            {
                // older data may hold color names that cannot be converted; use the default in that case.
                Color = DefaultColor;
            }
        }

        /// <summary>
        /// Limits a growing delta to the space the pane has above its MinSize. For example, Size
        /// 50, MinSize 45 and delta 8 gives 5. A zero or negative delta is returned unchanged.
        /// </summary>
        private static int GetSizePaneCanCompensateFor(PaneBase pane, int delta)
        {
            // if the specified delta is positive and is large enough that the pane could no longer be rendered,
            // return the difference between current size and min. this ensures that:
            // - the minimum size of the pane is respected when compensating
            // - there is no blank space in the container when the divider is made larger (which would happen
            //   if the pane is not compensated for)
            if (delta > 0 && (pane.Size - delta) < pane.MinSize)
            {
                delta = pane.Size - pane.MinSize;
            }

            return delta;
        }

        private static void CompensateForThicknessChange(PaneBase pane, int delta)
        {
            // A delta of 0 takes the else branch, which calls IncreaseSize with 0.
            if (delta > 0)
            {
                // The pane is resized along the parent's orientation, the same axis along which
                // the divider takes up space.
                pane.DecreaseSize(pane.Parent.Orientation, delta);
            }
            else
            {
                pane.IncreaseSize(pane.Parent.Orientation, Math.Abs(delta));
            }
        }

        /// <summary>
        /// Chooses the pane that absorbs thickness changes. The divider must have a pane directly
        /// before it in its parent's children, since the child at index - 1 is cast to PaneBase.
        /// </summary>
        private PaneBase GetPaneForCompensatingThicknessChange()
        {
            // this divider's thickness must be compensated for by a pane
            int thisIndex = Parent.Children.IndexOf(this);

            // get the last pane before this divider
            int startIndex = thisIndex - 1;
            PaneBase paneBefore = (PaneBase)Parent.Children[startIndex];

            // use knowledge of the specific layout framework structures to locate the most appropriate
            // pane to compensate for changes in this divider
            PaneBase paneToCompensate =
                paneBefore.Parent.GetFirstVariablePane(startIndex / 2) ??
                paneBefore.Parent.GetImmediatePane(startIndex, false);

            int paneToCompensateIndex = Parent.Children.IndexOf(paneToCompensate);
            // A variable pane just before the divider is preferred over a fixed pane after it, or
            // over any pane farther away than the next child.
            if (paneToCompensateIndex > thisIndex)
            {
                // the pane to compensate is after this divider
                if (paneBefore.SizeType == PaneSizeType.Variable &&
                    (paneToCompensate.SizeType == PaneSizeType.Fixed ||
                    paneToCompensateIndex > thisIndex + 1))
                {
                    paneToCompensate = paneBefore;
                }
            }
            else
            {
                // the pane to compensate is not after this divider
                if (paneBefore.SizeType == PaneSizeType.Variable ||
                    paneToCompensate.SizeType == PaneSizeType.Fixed)
                {
                    paneToCompensate = paneBefore;
                }
            }

            return paneToCompensate;
        }
    }
}
