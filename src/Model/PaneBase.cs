using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Windows.Media;
using System.Linq;
using ElleLix.Client.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Resources;

namespace ElleLix.Visualization.Layout.Model
{
    /// <summary>
    /// Base class that represents a panes.
    /// </summary>
    public abstract class PaneBase : LayoutBase
    {
        /// <summary>
        /// The default minimum limit for panes.
        /// </summary>
        protected const int DefaultMinPaneSize = 2;

        /// <summary>
        /// The default maximum limit for panes.
        /// </summary>
        protected const int DefaultMaxPaneSize = Int32.MaxValue;

        /// <summary>
        /// The total number of panes that can exist in a layout.
        /// </summary>
        public const int MaxPaneCount = 50;

        /// <summary>
        /// The minimum size that the pane can be.
        /// </summary>
        public const int MinPaneSize = 1;

        /// <summary>
        /// The maximum size that the pane can be.
        /// </summary>
        public const int MaxPaneSize = 10000;

        /// <summary>
        /// Internal variable for size property.
        /// </summary>
        private int size;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaneBase"/> class.
        /// </summary>
        internal PaneBase()
        {
            // Without explicit limits a pane is at least 2 pixels, and the maximum is unbounded;
            // DefaultMaxPaneSize marks "no limit" and is left out of the XML.
            this.MinSize = DefaultMinPaneSize;
            this.MaxSize = DefaultMaxPaneSize;
            this.HideWhenEmpty = true;
        }

        /// <summary>
        /// Gets the minimum size of this pane.
        /// </summary>
        /// <remarks>
        /// This property is bindable.
        /// </remarks>
        public int MinSize
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the maximum size of this pane.
        /// </summary>
        /// <remarks>
        /// This property is bindable.
        /// </remarks>
        /// <seealso cref="DefaultMaxPaneSize"/>
        public int MaxSize
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the current size of this pane.
        /// </summary>
        /// <remarks>
        /// This property is bindable.
        /// </remarks>
        public int Size
        {
            get
            {
                return this.size;
            }

            // Only Size raises a change notification here; setting MinSize, MaxSize, SizeType or
            // HideWhenEmpty notifies nothing.
            internal set
            {
                this.size = value;
                this.RaisePropertyChanged("Size");
            }
        }

        /// <summary>
        /// Gets the absolute minimum size this pane can be.
        /// </summary>
        internal virtual int AbsoluteMin
        {
            get
            {
                return MinPaneSize;
            }
        }

        /// <summary>
        /// Gets or sets the sizing mode of this pane.
        /// </summary>
        /// <remarks>
        /// This property is bindable.
        /// </remarks>
        public PaneSizeType SizeType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not this pane hides when it has no child content.
        /// </summary>
        /// <remarks>
        /// This property is bindable.
        /// </remarks>
        public bool HideWhenEmpty
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if a pane can be split to the specified side.
        /// </summary>
        /// <param name="direction">
        /// The direction to check.
        /// </param>
        public bool CanSplit(PaneSplitDirection direction)
        {
            // An undefined enum value throws, but None is allowed here, unlike in GetExtendTarget
            // and SplitPane.
            ThrowHelper.ThrowIfArgumentOutOfRange(!Enum.IsDefined(typeof(PaneSplitDirection), direction), "direction");

            if (this.IsTopLevel)
            {
                // The top-level layout cannot be split.
                return false;
            }

            // At the 50-pane cap no split is allowed, whatever the direction.
            if (this.Layout.PaneCount >= MaxPaneCount)
            {
                // A layout can hold at most 50 panes
                return false;
            }

            if (direction == PaneSplitDirection.None)
            {
                // Can always split to None.
                return true;
            }

            // The pane can only be split if the remaining space in the same distance as the split (width for Left/Right, height for Top/Bottom)
            // is no less than three pixels:
            //     - Each divider must be at least one pixel wide.
            //     - The remaining space must be divided into two parts, each part is then at least one pixel wide
            var orientation = (direction == PaneSplitDirection.Left || direction == PaneSplitDirection.Right) ? LayoutOrientation.Columns : LayoutOrientation.Rows;
            double availableSize;
            // When splitting along the parent's axis, the space available is this pane's size
            // beyond its own minimum. For example, Size 10 with MinSize 2 leaves 8, which is
            // enough.
            if (orientation == this.Parent.Orientation)
            {
                availableSize = this.Size - this.GetEffectiveMin(this.Parent.Orientation, false);
            }
            else
            {
                // The pane we are trying to split is only capable of sharing space with it's siblings.
                if (this is LayoutPane)
                {
                    // If a nested parent is denying the split, then we should force a split on the parent
                    // of the parent.
                    return false;
                }

                // We remove the pane's sizeable margin from the available space.
                availableSize = this.Parent.Size - (this.Parent.IsTopLevel ? DefaultMinPaneSize : this.Parent.MinSize);
            }

            // Check the available space after accounting for the target pane's margin.
            return availableSize >= 3;
        }

        /// <summary>
        /// Extends the pane to occupy the space of an adjacent pane or its parent.
        /// </summary>
        /// <param name="direction">
        /// The direction in which to extend.
        /// </param>
        public void Extend(PaneSplitDirection direction)
        {
            IList<string> dummyResetPanes;
            IList<string> dummyDeletedPanes;

            this.Extend(direction, out dummyResetPanes, out dummyDeletedPanes);
        }

        /// <summary>
        /// Extends the pane to occupy the space of an adjacent pane or its parent.
        /// </summary>
        /// <param name="direction">The direction in which to extend.</param>
        /// <param name="resetPanes">A collection of <see cref="ContentPane"/>s that need to be reset.</param>
        /// <param name="deletedPanes">A collection of <see cref="ContentPane"/>s that are expected to be deleted.</param>
        public void Extend(PaneSplitDirection direction, out IList<string> resetPanes, out IList<string> deletedPanes)
        {
            resetPanes = new List<string>();
            deletedPanes = new List<string>();

            // GetExtendTarget throws for None or an undefined direction before this null check
            // runs.
            var target = this.GetExtendTarget(direction);
            if (target == null)
            {
                // Invalid direction, so we do nothing.
                return;
            }

            var pane = this.Parent;
            var parentPane = pane.Parent;
            // The grandparent's size and minimum are captured before any children move, because
            // the steps below change them.
            var paneSize = parentPane.Size;
            var paneMin = parentPane.MinSize;
            // Extending right or below puts the target after existing children of the new side
            // panes; left or above puts it in front.
            var newTargetResizeMode = (direction == PaneSplitDirection.Right || direction == PaneSplitDirection.Below) ? PaneResizeMode.AdjustNext : PaneResizeMode.AdjustPrevious;

            // Get the divider closest to the target since we're migrating both the target and this.
            var divider = parentPane.GetDivider(target, pane);

            // Since we have to split panes into two (a pane between the divider and one before or after and the parent, or child of the parent) we generate
            // a new ContentPane in some situations so we don't end up with panes sharing the same default name.
            //  - If there are multiple panes in the parent we need to generate a new ContentPane in every situation, since they will inherit from this.
            //  - If there is only one pane we may not generate.
            var paneIndex = pane.Children.IndexOf(this);
            PaneBase sizingTarget = target;
            PaneBase newTarget = target;
            string[] extraNames = new string[0];
            // Only a middle child needs a second content pane: the target is placed on both sides,
            // and each copy needs its own default name.
            if (paneIndex > 0 && paneIndex < pane.Children.Count - 1)
            {
                newTarget = this.GenerateNewContentPane(sizingTarget, extraNames);

                // Now if we generate a new pane we have to also make sure we take into account the new content pane in our
                // extra names parameter.
                extraNames = new[] { ((ContentPane)newTarget).Name };
            }

            LayoutPane precedingPane = null;
            LayoutPane followingPane = null;
            LayoutPane paneToReset = null;

            // Left or above the pane/target pair.
            if (paneIndex > 0)
            {
                // Everything before this pane except its adjacent divider moves into a new side
                // pane. Take(paneIndex - 1) leaves out that divider, which is removed separately.
                paneToReset = precedingPane = MoveLayoutElements(pane.Children.Take(paneIndex - 1).ToArray(), pane, /* move before */ true);

                // Offset subsequent size/divider accessors since we removed two items.
                paneIndex = 2;
            }

            // Right or below the pane/target pair.
            if (paneIndex < pane.Children.Count - 1)
            {
                // Skip(paneIndex + 2) leaves out this pane and the divider after it.
                paneToReset = followingPane = MoveLayoutElements(pane.Children.Skip(paneIndex + 2).ToArray(), pane, /* move after */ false);
            }

            // If they did both sides, then we take the bigger one.
            if (precedingPane != null && followingPane != null)
            {
                // When both sides exist, the bigger side keeps the original target and the smaller
                // side gets the generated copy, so the swap follows the larger pane.
                paneToReset = precedingPane;
                if (followingPane.Size > precedingPane.Size)
                {
                    var swap = newTarget;
                    newTarget = sizingTarget;
                    sizingTarget = swap;
                    paneToReset = followingPane;
                }
            }

            // We track the state of the pane before any changes are made so that we may reset them after the extend operation is complete.
            // This is important since extending very rarely needs to change these values, but reset to their saved state when panes are
            // repositioned.
            if (paneToReset != null && !parentPane.IsTopLevel && paneMin > paneToReset.MinSize)
            {
                var contentPane = target as ContentPane;
                if (contentPane != null)
                {
                    resetPanes.Add(contentPane.Name);
                }
            }

            // Make sure if the previous move moved our default provided parent layout that we then stretch the target appropriately.
            if (precedingPane != null && sizingTarget.Parent != null)
            {
                sizingTarget = this.CheckMinSize(precedingPane.Size, pane.Orientation, sizingTarget, extraNames, resetPanes, deletedPanes);
            }

            if (followingPane != null && newTarget.Parent != null)
            {
                newTarget = this.CheckMinSize(followingPane.Size, pane.Orientation, newTarget, extraNames, resetPanes, deletedPanes);
            }

            // Remove the divider and the target from the current pane (includes their parent panes if they were automatically moved)
            parentPane.Children.Remove(target);
            parentPane.Children.Remove(divider);
            parentPane.Balance(false);

            pane.Size += target.Size + divider.Thickness;

            if (precedingPane != null)
            {
                // Insert the divider closest the target to the side we're filling
                if (newTargetResizeMode == PaneResizeMode.AdjustPrevious)
                {
                    // Each side receives its own clone of the divider, because the original
                    // divider has been removed from the grandparent.
                    precedingPane.Children.Insert(0, (Divider)divider.Clone());
                    precedingPane.Children.Insert(0, sizingTarget);
                }
                else
                {
                    precedingPane.Children.Add((Divider)divider.Clone());
                    precedingPane.Children.Add(sizingTarget);
                }

                // The target on this side shrinks from the grandparent's old size down to the size
                // of the side pane.
                sizingTarget.DecreaseSize(pane.Orientation, paneSize - precedingPane.Size);
            }

            if (followingPane != null)
            {
                // Insert the divider closest the target to the side we're filling
                if (newTargetResizeMode == PaneResizeMode.AdjustPrevious)
                {
                    followingPane.Children.Insert(0, (Divider)divider.Clone());
                    followingPane.Children.Insert(0, newTarget);
                }
                else
                {
                    followingPane.Children.Add((Divider)divider.Clone());
                    followingPane.Children.Add(newTarget);
                }

                newTarget.DecreaseSize(pane.Orientation, paneSize - followingPane.Size);
            }

            // The default pane is recomputed because panes may have been replaced or removed.
            this.Layout.UpdateDefaultPane();
        }

        /// <summary>
        /// Determines if the pane can be extended in the specified direction.
        /// </summary>
        /// <param name="direction">
        /// The direction to check.
        /// </param>
        public bool CanExtend(PaneSplitDirection direction)
        {
            if (this.GetExtendTarget(direction) == null)
            {
                return false;
            }

            var paneIndex = this.Parent.Children.IndexOf(this);
            // Extending from an end child creates no new pane, so only a middle child is held to
            // the pane cap.
            if (paneIndex == 0 || paneIndex == this.Parent.Children.Count - 1)
            {
                // No new pane has to be generated at either end.
                return true;
            }

            return this.Layout.PaneCount < MaxPaneCount;
        }

        /// <summary>
        /// Gets the pane that would be taken over when extending this pane in the specified direction.
        /// </summary>
        /// <param name="direction">
        /// The direction in which to extend.
        /// </param>
        /// <returns>
        /// The target pane, or <c>null</c> if the pane cannot be extended in that direction.
        /// </returns>
        public PaneBase GetExtendTarget(PaneSplitDirection direction)
        {
            ThrowHelper.ThrowIfArgumentOutOfRange(!Enum.IsDefined(typeof(PaneSplitDirection), direction) || direction == PaneSplitDirection.None, "direction");

            // Extending needs a grandparent that holds sibling panes, so a top-level pane or a
            // direct child of the top level has no target.
            if (this.IsTopLevel || this.Parent.IsTopLevel)
            {
                return null;
            }

            var grandParent = this.Parent.Parent;
            // The axis mapping is the reverse of CanSplit: extending left or right needs the
            // parent to stack in Rows and the grandparent not in Rows.
            var orientation = (direction == PaneSplitDirection.Left || direction == PaneSplitDirection.Right) ? LayoutOrientation.Rows : LayoutOrientation.Columns;
            if (orientation != this.Parent.Orientation)
            {
                return null;
            }

            if (orientation == grandParent.Orientation)
            {
                return null;
            }

            var isBefore = direction == PaneSplitDirection.Left || direction == PaneSplitDirection.Above;
            LayoutBase target = null;
            var parentIndex = grandParent.Children.IndexOf(this.Parent);
            // Children alternate pane, divider, pane, so the neighbouring pane sits two positions
            // away. The result is null when that slot is a divider or is missing.
            if (isBefore && parentIndex > 1)
            {
                target = grandParent.Children[parentIndex - 2];
            }

            if (!isBefore && parentIndex < grandParent.Children.Count - 2)
            {
                target = grandParent.Children[parentIndex + 2];
            }

            return target as PaneBase;
        }

        /// <summary>
        /// Splits this pane in the specified direction.
        /// </summary>
        /// <param name="direction">
        /// The side on which the new pane is placed.
        /// </param>
        /// <returns>
        /// The newly created pane.
        /// </returns>
        public ContentPane SplitPane(PaneSplitDirection direction)
        {
            Divider divider;
            return this.SplitPane(direction, out divider);
        }

        /// <summary>
        /// Splits this pane in the specified direction.
        /// </summary>
        /// <param name="direction">
        /// The side on which the new pane is placed.
        /// </param>
        /// <param name="divider">
        /// The divider created between this pane and the new pane.
        /// </param>
        /// <returns>
        /// The newly created pane.
        /// </returns>
        public ContentPane SplitPane(PaneSplitDirection direction, out Divider divider)
        {
            ThrowHelper.ThrowIfArgumentOutOfRange(!Enum.IsDefined(typeof(PaneSplitDirection), direction) || direction == PaneSplitDirection.None, "direction");

            if (this.IsTopLevel)
            {
                ThrowHelper.ThrowInvalidOperation("Can't split the top-level layout.");
            }

            // CanSplit also enforces the 50-pane cap and the 3-pixel minimum for room to split.
            if (!this.CanSplit(direction))
            {
                ThrowHelper.ThrowInvalidOperation("Invalid split.");
            }

            // The new pane copies only the SizeType; its size is set by SplitChildPane. Panes
            // inside a SlideInPane get the default background and no hierarchy navigation.
            var newPane = new ContentPane()
            {
                SizeType = this.SizeType,
                Name = this.Layout.NamingService.GenerateDefaultName(Strings.Layout_DefaultNewName, new string[0]),
                Background = this.HasAncestor<SlideInPane>() ? Layout.DefaultBackground : Colors.Transparent,
                EnableHierarchyNavigation = !this.HasAncestor<SlideInPane>()
            };

            divider = new Divider();

            var orientation = (direction == PaneSplitDirection.Left || direction == PaneSplitDirection.Right) ? LayoutOrientation.Columns : LayoutOrientation.Rows;
            var insertBefore = direction == PaneSplitDirection.Left || direction == PaneSplitDirection.Above;
            this.Parent.SplitChildPane(orientation, this, newPane, insertBefore, divider);

            return newPane;
        }

        /// <summary>
        /// Adjusts the size of the pane.
        /// </summary>
        /// <param name="newSize">
        /// The new size.
        /// </param>
        /// <param name="mode">
        /// The sizing mode.
        /// </param>
        /// <remarks>
        /// One of two things happens when you call this:
        /// 1) <paramref name="mode"/> == AdjustPrevious or AdjustNext: Grows/shrinks this pane by <paramref name="newSize"/> - <see cref="Size"/>, stealing from its previous/next neighbor.
        /// 2) <paramref name="mode"/> == BestPane: Grows/shrinks this pane by <paramref name="newSize"/> - <see cref="Size"/> and decreases the size of all other non-pinned neighbors to fill the extra space.
        /// </remarks>
        public void AdjustSize(int newSize, PaneResizeMode mode)
        {
            // The allowed range grows with SizeScaling. For example, at 1.5 the valid sizes are
            // 1.5 to 15000.
            ThrowHelper.ThrowIfArgumentOutOfRange(newSize < MinPaneSize * this.SizeScaling || newSize > MaxPaneSize * this.SizeScaling, "size");
            ThrowHelper.ThrowIfArgumentOutOfRange(mode < PaneResizeMode.AdjustNext || mode > PaneResizeMode.BestPane, "mode");

            if (this.IsTopLevel || this.Parent.Children.Count == 1)
            {
                ThrowHelper.ThrowInvalidOperation("Can't adjust the size of the top-level layout");
            }

            // An unchanged size returns early without touching any neighbour.
            if (newSize == this.Size)
            {
                return;
            }

            this.AdjustSize(newSize, this.Parent.GetOtherPane(this, mode));
        }

        /// <summary>
        /// Sets the minimum and maximum size limits of this pane.
        /// </summary>
        /// <param name="minimum">
        /// The new minimum size of this pane.
        /// </param>
        /// <param name="maximum">
        /// The new maximum size of this pane.
        /// </param>
        public void SetLimits(int minimum, int maximum)
        {
            ThrowHelper.ThrowIfArgumentOutOfRange(minimum < MinPaneSize || minimum > MaxPaneSize, "minimum");
            // Precedence makes this read as maximum < 1 or (maximum > 10000 and not the unlimited
            // value), so Int32.MaxValue is still accepted to mean no limit.
            ThrowHelper.ThrowIfArgumentOutOfRange(maximum < MinPaneSize || maximum > MaxPaneSize && maximum != DefaultMaxPaneSize, "maximum");
            ThrowHelper.ThrowIfArgumentOutOfRange(minimum >= maximum, "minimum");
            // The minimum may not be larger than the current size, so a newly applied limit never
            // leaves the pane already too small.
            ThrowHelper.ThrowIfArgumentOutOfRange(minimum > this.Size, "minimum");

            if (this.IsTopLevel || this.Parent.Children.Count == 1)
            {
                ThrowHelper.ThrowInvalidOperation("Can't set limits on the top-level layout");
            }

            this.MinSize = minimum;
            this.MaxSize = maximum;
        }

        /// <summary>
        /// Gets the minimum size for a given orientation.
        /// </summary>
        internal override int GetEffectiveMin(LayoutOrientation orientation, bool ignorePaneMins)
        {
            // A minimum applies only along the parent's axis; across that axis it is 0.
            if (!this.IsTopLevel && orientation == this.Parent.Orientation)
            {
                return ignorePaneMins ? MinPaneSize : this.MinSize;
            }

            return 0;
        }

        /// <summary>
        /// Returns a string representation of this pane.
        /// </summary>
        /// <returns>
        /// The string form of this pane.
        /// </returns>
        internal virtual string GetSummary()
        {
            return this.Size.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Increases the size of this pane, if the given orientation matches the orientation of its parent
        /// </summary>
        /// <param name="orientation">
        /// The orientation of the parent.
        /// </param>
        /// <param name="delta">
        /// The number of pixels to increase this pane's size.
        /// </param>
        internal virtual void IncreaseSize(LayoutOrientation orientation, int delta)
        {
            if (this.Parent.Orientation == orientation)
            {
                this.Size += delta;
            }
        }

        /// <summary>
        /// Decreases the size of this pane, if the given orientation matches the orientation of its parent.
        /// </summary>
        /// <param name="orientation">
        /// The orientation of the parent.
        /// </param>
        /// <param name="delta">
        /// The number of pixels to decrease this pane's size.
        /// </param>
        internal virtual void DecreaseSize(LayoutOrientation orientation, int delta)
        {
            if (this.Parent.Orientation == orientation)
            {
                // Resizing can leave a pane briefly under its minimum, so MinSize is lowered to
                // match; otherwise later CanSplit checks would fail. Once lowered, the minimum
                // does not come back up here.
                this.Size -= delta;

                // PRQ93046: "Can't split... " error when dividers near end of the layout
                //
                // Because of all the resizing/stealing logic it is possible for a pane to temporailly
                // have a size < its set minimum size. This is fine we all clean up after ourselves,
                // but we also check this condition in our split/extend logic, so when thats hit, it
                // can really be a mess. Clamping the MinSize to the size resolves this, minimum size
                // isn't being imposed lower in the tree (so I think its safe).
                this.MinSize = Math.Min(this.MinSize, this.Size);
            }
        }

        /// <summary>
        /// Applies a size scaling to every item in the layout.
        /// </summary>
        /// <param name="scale">
        /// The amount to scale the size by.
        /// </param>
        /// <param name="orientation">
        /// The orientation of the layout to scale.
        /// </param>
        internal virtual void ApplySizeScaling(double scale, LayoutOrientation orientation)
        {
            this.Visit<LayoutBase>(
                item =>
                {
                    // SlideInPanes and items across the scaled axis keep their sizes. The root
                    // itself is visited first, so its Parent must not be null.
                    if (item is SlideInPane || item.Parent.Orientation != orientation)
                    {
                        // ignore those items
                        return;
                    }

                    // modifies its size scaling
                    item.SizeScaling *= scale;

                    var paneItem = item as PaneBase;
                    if (paneItem != null)
                    {
                        // Sizes round half away from zero. For example, 5 × 1.5 = 7.5, which gives
                        // 8.
                        paneItem.Size = (int)Math.Round((paneItem.Size) * scale, MidpointRounding.AwayFromZero);
                        paneItem.MinSize = (int)Math.Round((paneItem.MinSize) * scale, MidpointRounding.AwayFromZero);
                        if (paneItem.MaxSize != DefaultMaxPaneSize)
                        {
                            paneItem.MaxSize = (int)Math.Round((paneItem.MaxSize) * scale, MidpointRounding.AwayFromZero);
                        }
                    }
                    else
                    {
                        // it is a divider
                        var dividerItem = item as Divider;
                        // Divider thickness uses default banker's rounding, not the AwayFromZero
                        // rule used for panes. For example, 2.5 gives 2.
                        dividerItem.ThicknessInternal = (int)Math.Round(dividerItem.ThicknessInternal * scale);
                    }
                },
                VisitMode.Normal);

            // When shrinking, rounded sizes may no longer add up to the total, so the parent, or
            // the SlideInPane itself, corrects them.
            if (scale < 1)
            {
                // it is unreliable to use the sum of size scalings as size total, so needs to overwrite corresponding panes
                // if there are rounding differences
                var slideInLayout = this as SlideInPane;
                (slideInLayout ?? this.Parent).UpdatePanesForRounding();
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
            element.Add(new XAttribute("Size", this.Size));
            element.Add(new XAttribute("SizeType", this.SizeType));
            element.Add(new XAttribute("MinSize", this.MinSize));
            if (this.MaxSize != DefaultMaxPaneSize)
            {
                element.Add(new XAttribute("MaxSize", this.MaxSize));
            }

            element.Add(new XAttribute("HideWhenEmpty", this.HideWhenEmpty));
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
            // Version 1 stored sizes as doubles, and an unlimited maximum as infinity; newer
            // versions store integers and omit MaxSize when there is no limit.
            if (version == 1)
            {
                // Earlier versions stored sizes as doubles, this is unnecessarily precise.
                this.Size = (int)Math.Round((double)element.Attribute("Size"), MidpointRounding.AwayFromZero);
                this.MinSize = (int)Math.Round((double)element.Attribute("MinSize"), MidpointRounding.AwayFromZero);

                var maxSize = (double)element.Attribute("MaxSize");
                this.MaxSize = double.IsInfinity(maxSize) ? DefaultMaxPaneSize : (int)Math.Round(maxSize, MidpointRounding.AwayFromZero);
            }
            else
            {
                // A missing Size or MinSize attribute throws because of the non-nullable cast; a
                // missing MaxSize means no limit.
                this.Size = (int)element.Attribute("Size");
                this.MinSize = (int)element.Attribute("MinSize");
                this.MaxSize = (int?)element.Attribute("MaxSize") ?? DefaultMaxPaneSize;
            }

            // SizeType is read as an enum name, which matches how SerializeCore writes it as a
            // string.
            this.SizeType = (PaneSizeType)Enum.Parse(typeof(PaneSizeType), (string)element.Attribute("SizeType"));
            this.HideWhenEmpty = (bool)element.Attribute("HideWhenEmpty");
        }

        /// <summary>
        /// Moves the specified items to new pane in the same position as the current sibling layout items.
        /// </summary>
        /// <param name="items">
        /// One or more layout items to move.
        /// </param>
        /// <param name="newItemsAtFront">
        /// <c>True</c> to add the pane at the front of the parent, otherwise <c>false</c> to insert it at the end.
        /// </param>
        /// <returns>
        /// The split pane to migrate to the new target.
        /// </returns>
        /// <remarks>
        /// If the value of <paramref name="items"/> is greater than 1, this will automatically create a nested parent for all the items, otherwise
        /// it will change the location of the single item in a nested parent.
        /// </remarks>
        private static LayoutPane MoveLayoutElements(LayoutBase[] items, LayoutPane parent, bool newItemsAtFront)
        {
            var splitPane = new LayoutPane()
            {
                Orientation = parent.Parent.Orientation,

                // top-level splits can be as small as 2 pixels
                MinSize = parent.Parent.IsTopLevel ? DefaultMinPaneSize : parent.Parent.MinSize
            };

            var size = 0;
            Action<LayoutBase> insert;
            if (newItemsAtFront)
            {
                insert = i => parent.Children.Insert(0, i);
            }
            else
            {
                insert = i => parent.Children.Add(i);
            }

            if (items.Length == 1)
            {
                // If there is only one pane and it is not top-level then this means, we need to insert the pane into the parent layout,
                // moving the parent inside a new parent.
                var item = items[0] as PaneBase;
                if (item != null)
                {
                    var originalMin = item.MinSize;
                    size = item.Size;

                    // if it's a pane, inherit its size or move the items in it as children of this parent
                    var pane = item as LayoutPane;
                    // A single LayoutPane is emptied into the new pane rather than nested, which
                    // avoids adding a level.
                    if (pane != null)
                    {
                        while (pane.Children.Count > 0)
                        {
                            var child = pane.Children[0];
                            pane.Children.RemoveAt(0);
                            splitPane.Children.Add(child);
                        }

                        parent.Children.Remove(item);
                    }
                    else
                    {
                        parent.Children.Remove(item);
                        splitPane.Children.Add(item);
                        item.MinSize = parent.MinSize;
                        item.SizeType = parent.SizeType;
                    }

                    insert(splitPane);
                    // The moved item takes on the parent's size across the axis, while
                    // splitPane.Size below keeps its own size along the axis.
                    item.Size = parent.Size;

                    // In order to replicate as much of the user's intent to be as minimal about the extra panes this creates and these new panes will be greedy
                    // if they have a minimum that is smaller than the size of their new target "cell"
                    if (originalMin >= splitPane.MinSize)
                    {
                        splitPane.MinSize = originalMin;
                    }
                    else if (splitPane.MinSize > size)
                    {
                        splitPane.MinSize = size;
                    }
                }
            }
            else
            {
                // If there are multiple items, we create a new layout pane and insert that pane, exactly mimicking the sizing properties of the
                // original parent.
                var layoutPane = (LayoutPane)parent.Clone();

                // As a special-case, since this is treated as a factor of the width/height of a cell, in order
                // to mimic the "feel" of the original pane, we need to constrict it's size to be the combined size of
                // the contents, not the size of the container they will be going into.
                layoutPane.Children.Clear();
                
                foreach (var item in items)
                {
                    // Need to account for the divider thickness's being lost and calculate the size of the new pane
                    var divider = item as Divider;
                    if (divider != null)
                    {
                        // The size adds up pane sizes and divider thicknesses. For example, 100 +
                        // 1 + 80 = 181.
                        size += divider.Thickness;
                    }

                    var itemPane = item as PaneBase;
                    if (itemPane != null)
                    {
                        size += itemPane.Size;
                    }

                    parent.Children.Remove(item);
                    layoutPane.Children.Add(item);
                }

                splitPane.Children.Add(layoutPane);
                insert(splitPane);
            }

            // Resize it so that it will still occupy the same area on that side of the pane
            splitPane.Size = size;

            return splitPane;
        }

        /// <summary>
        /// Adjusts the size of the pane.
        /// </summary>
        /// <param name="newSize">
        /// The new size of this pane.
        /// </param>
        /// <param name="otherPane">
        /// The other pane to allow to resize.
        /// </param>
        /// <remarks>
        /// Note that sometimes, this can end up changing the size of more than one pane. In order for this to happen, you need a layout with at least
        /// 3 panes wide or tall. This makes this method rather complex.
        ///
        /// Take this example:
        ///  Orientation = Columns, columns: [PaneA (200px), Divider (1px), PaneB (600px), Divider(1px), PaneC (200px)]
        ///
        /// Here, calling PaneB.AdjustSize would have an effect on either PaneA or PaneC. However, if we adjust say PaneC, this
        /// also will shrink PaneA or PaneB.
        ///
        /// Both of the above examples assume that PaneA/PaneC all have minSize = DefaultMinPaneSize (2px)
        /// </remarks>
        private void AdjustSize(int newSize, PaneBase otherPane)
        {
            var delta = newSize - this.Size;
            int effectiveMin;
            if (delta > 0)
            {
                // Get the smallest the pane can become
                effectiveMin = otherPane.GetEffectiveMin(this.Parent.Orientation, false);

                // If the delta moves us below our effective min, clamp delta.
                if (otherPane.Size - delta < effectiveMin)
                {
                    delta = otherPane.Size - effectiveMin;
                }

                // Shrink the neighbor by the delta and expand this pane by the delta, stealing from the neighbor.
                otherPane.DecreaseSize(this.Parent.Orientation, delta);
                this.IncreaseSize(this.Parent.Orientation, delta);
            }
            else
            {
                // Make it positive before checking against the min
                delta = Math.Abs(delta);
                effectiveMin = this.GetEffectiveMin(this.Parent.Orientation, false);

                // Same as above but on the pane we are resizing side.
                if (this.Size - delta < effectiveMin)
                {
                    delta = this.Size - effectiveMin;
                }

                // Shrink this pane by the delta and increase the neighbor's size.
                otherPane.IncreaseSize(this.Parent.Orientation, delta);
                this.DecreaseSize(this.Parent.Orientation, delta);
            }
        }

        private ContentPane GenerateNewContentPane(PaneBase source, string[] extraNames)
        {
            return new ContentPane()
            {
                Size = source.Size,
                SizeType = source.SizeType,
                MinSize = source.MinSize,
                MaxSize = source.MaxSize,
                Name = this.Layout.NamingService.GenerateDefaultName(Strings.Layout_DefaultNewName, extraNames),
                Background = this.HasAncestor<SlideInPane>() ? Layout.DefaultBackground : Colors.Transparent,
                EnableHierarchyNavigation = !this.HasAncestor<SlideInPane>()
            };
        }

        private PaneBase CheckMinSize(double sizeToFit, LayoutOrientation orientation, PaneBase target, string[] extraNames, IList<string> resetPanes, IList<string> deletedPanes)
        {
            var affectedPanes = new List<string>();
            // When the target's minimum does not fit, its content panes are collected. If even a
            // 1-pixel minimum per pane does not fit, the target is replaced and those panes are
            // reported as deleted; otherwise they are reported for reset.
            if (target.GetEffectiveMin(orientation, false) > sizeToFit)
            {
                target.Visit<ContentPane>(
                    pane => affectedPanes.Add(pane.Name),
                    VisitMode.Normal);
            }

            if (target.GetEffectiveMin(orientation, true) > sizeToFit)
            {
                target = this.GenerateNewContentPane(target, extraNames);
                deletedPanes.AddRange(affectedPanes);
            }
            else
            {
                resetPanes.AddRange(affectedPanes);
            }

            return target;
        }
    }
}
