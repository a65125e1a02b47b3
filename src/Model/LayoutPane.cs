using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ElleLix.Visualization.Client.Common;

namespace ElleLix.Visualization.Layout.Model
{
	/// <summary>
	/// Represents a layout pane that hosts panes or dividers
	/// </summary>
	public class LayoutPane : PaneBase
	{
		/// <summary>
		/// Children alternate pane, divider, pane, and so on, so panes sit at even indexes and each
		/// divider sits between two panes.
		/// </summary>
		private readonly IList<LayoutBase> children;
		private LayoutOrientation orientation;

		internal LayoutPane() 
		{
			children = new ChildCollection<LayoutBase, LayoutPane>(this);
		}

		#region Properties

		/// <summary>
		/// Gets an enumeration of child content panes
		/// </summary>
		public IEnumerable<PaneBase> Panes
		{
			get { return Children.OfType<PaneBase>(); }
		}

		/// <summary>
		/// Gets an enumeration of child dividers
		/// </summary>
		public IEnumerable<Divider> Dividers
		{
			get { return Children.OfType<Divider>(); }
		}

		/// <summary>
		/// Gets the pane layout orientation
		/// </summary>
		public LayoutOrientation Orientation
		{
			get { return orientation; }
			internal set
			{
				if (orientation != value)
				{
					orientation = value;
					RaisePropertyChanged("Orientation");
				}
			}
		}

		internal IList<LayoutBase> Children
		{
			get { return children; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets the divider that separates the specified pair of panes
		/// </summary>
		/// <param name="pane1">A layout pane</param>
		/// <param name="pane2">A layout pane</param>
		/// <returns>A divider or null</returns>
		public Divider GetDivider(PaneBase pane1, PaneBase pane2)
		{
			// Both panes are looked up in this layout's children; the divider is the child right
			// after whichever pane comes first.
			int index1 = Children.IndexOf(pane1);
			int index2 = Children.IndexOf(pane2);
			if (index1 < index2)
			{
				return (Divider)Children[index1 + 1];
			}
			else if (index2 < index1)
			{
				return (Divider)Children[index2 + 1];
			}

			// Returns null when both panes share an index, which includes both being absent from
			// this layout.
			return null;
		}

		/// <summary>
		/// Removes the specified pane from this sub-layout
		/// </summary>
		/// <param name="pane">Pane to remove</param>
		public void RemovePane(PaneBase pane, PaneResizeMode mode)
		{
			var layout = Layout;

			ThrowHelper.ThrowIfArgumentNull(pane, "pane");
			ThrowHelper.ThrowIfArgumentOutOfRange(mode < PaneResizeMode.AdjustNext || mode > PaneResizeMode.BestPane, "mode");
			if (IsTopLevel && Children.Count == 1)
			{
				ThrowHelper.ThrowInvalidOperation("Can't remove the top-level layout");
			}

			var index = Children.IndexOf(pane);
			if (index == -1)
			{
				ThrowHelper.ThrowInvalidOperation("Specified pane is not a child of this pane.");
			}

			// The pane that will absorb the freed space is chosen before removal, while the child
			// indexes still match the mode's arithmetic.
			var otherPane = GetOtherPane(pane, mode);

			// Remove the pane as well as the divider that precedes it.
			Children.RemoveAt(index);
			// Removing the first pane drops the divider that followed it, which has now moved to
			// index 0; otherwise the divider before it is dropped.
			var dividerIndex = index == 0 ? 0 : index - 1;
			var divider = (Divider)Children[dividerIndex];
			// A hidden divider took no space, so only a visible divider's thickness is given back
			// to the remaining pane.
			var removedSize = divider.IsVisible ? divider.Thickness : 0;
			Children.RemoveAt(dividerIndex);

			// This will rebalance the parent layout if needed		
			// otherwise adjust the remaining pane that precedes or follows the removed pane.
			if (Children.Count != 1 || !OnBalance(true))
			{
				otherPane.IncreaseSize(Orientation, pane.Size + removedSize);

				if (otherPane is ContentPaneBase)
					otherPane.SizeType = SizeType;	
			}
			layout.UpdateDefaultPane();
			OnSizeAffected();
		}

		#endregion

		#region Internal Methods

		internal override void IncreaseSize(LayoutOrientation orientation, int delta)
		{
			if (orientation == Orientation)
			{
				// Growth is spread over variable panes in proportion to their size; only when
				// there are none do fixed panes share it equally.
				var variablePanes = Panes.Where(p => p.SizeType == PaneSizeType.Variable).ToList();
				var hasVariablePanes = true;
				if (variablePanes.Count == 0)
				{
					hasVariablePanes = false;
					variablePanes = Panes.Where(p => p.SizeType == PaneSizeType.Fixed).ToList();
				}

				var totalSize = variablePanes.Sum(p => p.Size);
				var totalDelta = 0;
				foreach (var pane in variablePanes)
				{
					var scale = hasVariablePanes ? (double)pane.Size / totalSize : 1.0 / variablePanes.Count;
					// Truncation loses remainders; for example, 10 spread over sizes 100, 100, 100
					// gives 3 each, leaving 1 for the next loop.
					var paneDelta = (int)(delta * scale);
					pane.IncreaseSize(orientation, paneDelta);
					totalDelta += paneDelta;
				}

				// Increase some by 1 if rounding caused discrepancies
				foreach (var pane in variablePanes.Take(delta - totalDelta))
				{
					pane.IncreaseSize(orientation, 1);
				}
			}
			else
			{
				// Across the orientation every child spans the full extent, so each one takes the
				// whole delta.
				foreach (var pane in Panes)
				{
					pane.IncreaseSize(orientation, delta);
				}

				base.IncreaseSize(orientation, delta);
			}
		}

		internal override void DecreaseSize(LayoutOrientation orientation, int delta)
		{
			if (orientation == Orientation)
			{
				// Shrinking runs in three passes: variable panes down to their effective minimum,
				// then fixed panes, then every pane down to its absolute minimum.
				bool hasDecreased;

				// First, decrease the size of all variable-sized panes that aren't already at their minimum size.
				while (delta > 0)
				{
					// DecreasePanes returns false when no pane qualifies, which ends a pass even
					// if some delta is left.
					hasDecreased = DecreasePanes(ref delta, p => p.SizeType == PaneSizeType.Variable && p.Size != p.GetEffectiveMin(Orientation), true, false);
					if (!hasDecreased)
						break;
				}

				// Second, if we still need to decrease the size more, do the same to fixed-size panes.
				while (delta > 0)
				{
					hasDecreased = DecreasePanes(ref delta, p => p.SizeType == PaneSizeType.Fixed && p.Size != p.GetEffectiveMin(Orientation), false, false);
					if (!hasDecreased)
						break;
				}

				// Finally, if we still need to decrease the size, do it over the absolute minimum value.
				while (delta > 0)
				{
					hasDecreased = DecreasePanes(ref delta, p => p.Size != p.AbsoluteMin, true, true);
					if (!hasDecreased)
						break;
				}
			}
			else
			{
				foreach (var pane in Panes)
				{
					pane.DecreaseSize(orientation, delta);
				}

				base.DecreaseSize(orientation, delta);
			}
		}

		/// <summary>
		/// Along the orientation, children's minimums add up; across it, the largest child minimum
		/// wins. Dividers count through their own minimums.
		/// </summary>
		internal override int GetEffectiveMin(LayoutOrientation orientation, bool ignorePaneMins)
		{
			// Empty layouts don't have any minimum!
			if (Children.IsEmpty())
			{
				return 0;
			}

			int min;
			if (Orientation == orientation)
			{
				min = Children.Sum(c => c.GetEffectiveMin(orientation, ignorePaneMins));
			}
			else
			{
				min = Children.Max(c => c.GetEffectiveMin(orientation, ignorePaneMins));
			}

			return Math.Max(min, base.GetEffectiveMin(orientation, ignorePaneMins));
		}

		internal override string GetSummary()
		{
			// Example: a layout holding two panes gives its own summary followed by "(a,b)".
			return base.GetSummary() + '(' + string.Join(",", Panes.Select(p => p.GetSummary())) + ')';
		}

		/// <summary>
		/// Replaces the specified child pane with a new pane, resizing the parent pane if necessary
		/// </summary>
		/// <param name="orientation">Split direction</param>
		/// <param name="splitPane">Content pane to be split</param>
		/// <param name="newPane">New pane</param>
		/// <param name="insertBefore">Insert new pane before the existing pane</param>
		/// <param name="divider">Divider</param>
		internal virtual void SplitChildPane(LayoutOrientation orientation, PaneBase splitPane, ContentPane newPane, bool insertBefore, Divider divider)
		{
			// splitPane must already be a child; an index of -1 would insert at the wrong
			// position.
			int index = Children.IndexOf(splitPane);
			int parentSize;

			if (orientation == Orientation)
			{
				// Along the orientation, the divider and the new pane are inserted next to the
				// split pane so the pane/divider alternation still holds.
				if (insertBefore)
				{
					Children.Insert(index, divider);
					Children.Insert(index, newPane);
				}
				else
				{
					Children.Insert(index + 1, newPane);
					Children.Insert(index + 1, divider);
				}

				// Shrink the split pane to make room for the new pane
				parentSize = splitPane.Size;
				// Half of the space left after the divider, rounded up at .5, but never below the
				// split pane's minimum. Example: 201 with a 5-wide divider gives 98.
				var newSize = Math.Max((int)Math.Round((parentSize - divider.Thickness) / 2.0, MidpointRounding.AwayFromZero), splitPane.GetEffectiveMin(Orientation));
				splitPane.DecreaseSize(Orientation, splitPane.Size - newSize);
			}
			else
			{
				SplitReplacePane(splitPane, newPane, insertBefore, divider, splitPane.Parent.MinSize, splitPane.Parent.MaxSize);
				parentSize = Size;
			}

			// The new pane gets whatever the shrunk split pane and the divider leave, so the total
			// stays equal to the original size.
			newPane.Size = parentSize  - splitPane.Size - divider.Thickness;
		}

		internal PaneBase GetOtherPane(PaneBase pane, PaneResizeMode mode)
		{
			var index = Children.IndexOf(pane);
			switch (mode)
			{
				case PaneResizeMode.AdjustPrevious:
					if (index == 0)
					{
						ThrowHelper.ThrowInvalidOperation("Can't use AdjustPrevious with the first pane");
					}

					// index - 2 skips the divider that sits between the two panes.
					return (PaneBase)Children[index - 2];
				case PaneResizeMode.AdjustNext:
					if (index == Children.Count - 1)
					{
						ThrowHelper.ThrowInvalidOperation("Can't use AdjustNext with the last pane");
					}

					return (PaneBase)Children[index + 2];
				case PaneResizeMode.BestPane:
					// The best candidate is any pane that's not fixed right away.
					// Next best, is the content pane closest to the last hover position.
					// If none of the previous is found, just select the closest pane that's not fixed.
					// Use the 'next' pane if both are candidates.
					return GetImmediatePane(index, true) ?? GetFirstVariablePane(index / 2) ?? GetImmediatePane(index, false);
				default:
					// Unreachable through RemovePane, which range-checks the mode beforehand.
					throw new ArgumentException(string.Concat("Pane resize mode '", mode, "'is invalid"));
			}
		}

		/// <summary>
		/// Only a layout left with a single child can be collapsed into its parent.
		/// </summary>
		internal bool Balance(bool updateChildSizes)
		{
			if (Children.Count != 1)
			{
				return false;
			}

			return OnBalance(updateChildSizes);
		}

		internal void ClearAllContent()
		{
			this.Visit<ContentPaneBase>(delegate(ContentPaneBase p)
			{
				p.Controller.ClearAllContent();
			}, VisitMode.RecurseMultiContent);
		}

		internal void ReplacePane(ContentPaneBase oldPane, ContentPaneBase newPane)
		{
			// Every readable and writable value-type or string property is copied; reference-type
			// properties are left unset on the new pane.
			foreach (var property in typeof(ContentPaneBase).GetProperties().Where(p => p.CanRead && p.CanWrite && (p.PropertyType.IsValueType || p.PropertyType == typeof(string))))
			{
				property.SetValue(newPane, property.GetValue(oldPane));
			}

			var index = Children.IndexOf(oldPane);
			Children.RemoveAt(index);
			Children.Insert(index, newPane);
			// The default pane reference must follow the replacement, or it would point to a pane
			// that has been detached.
			if (oldPane == Layout.DefaultPane)
			{
				Layout.DefaultPane = newPane;
			}
		}

		/// <summary>
		/// index is a child index. The last pane looks backwards and any other pane looks forwards;
		/// the opposite side is tried only when the pane has neighbours on both sides.
		/// </summary>
		internal PaneBase GetImmediatePane(int index, bool excludingFixed)
		{
			// Determine whether the 'next' or 'previous' pane is the best candidate.
			var paneIsLast = index == Children.Count - 1;
			var immediatePane = paneIsLast ? (PaneBase)Children[index - 2] : (PaneBase)Children[index + 2];

			// Next or previous candidate must be suited for resizing.
			var canSwitchPanes = index != 0 && !paneIsLast;
			if (!excludingFixed || immediatePane.SizeType != PaneSizeType.Fixed)
				return immediatePane;
			if (!canSwitchPanes)
				return null;
			immediatePane = (PaneBase)Children[index - 2];
			if (excludingFixed && immediatePane.SizeType == PaneSizeType.Fixed)
				return null;

			return immediatePane;
		}

		internal PaneBase GetFirstVariablePane(int index)
		{
			// Use the first content pane that follows the selected pane
			var pane = Panes.Skip(index + 1).FirstOrDefault(p => p.SizeType == PaneSizeType.Variable);
			if (pane == null)
			{
				// Use the last content pane that precedes the selected pane
				pane = Panes.Take(index).LastOrDefault(p => p.SizeType == PaneSizeType.Variable);
			}

			return pane;
		}

		/// <summary>
		/// The last pane in each layout absorbs any gap between its children's total size (panes
		/// plus visible dividers) and the available extent, for example a 1-unit rounding loss.
		/// </summary>
		internal void UpdatePanesForRounding()
		{
			this.Visit<LayoutPane>(
				p =>
					{
						var top = p as TopLevelPane;
						var size = top != null
						           	? (top.Orientation == LayoutOrientation.Rows ? top.Height : top.Width)
						           	: p.Parent.Size;
						var totalSize = p.Panes.Sum(c => c.Size) + p.Dividers.Where(d => d.IsVisible).Sum(d => d.Thickness);
						if (totalSize != size)
						{
							p.Panes.Last().Size += (size - totalSize);
						}
					}, VisitMode.Normal);
		}

		#endregion

		#region PaneBase/Serialization/Misc overrides
		
		protected override FrameworkElement CreateViewCore()
		{
			// A layout with a single child renders that child directly, adding no container view.
			return Children.Count == 1 ? Children[0].CreateView() : new View.LayoutPaneView(this);
		}

		protected override void VisitCore<T>(Action<T> visitor, VisitMode mode)
		{
			// This layout is visited before its children, so visitors run top-down.
			base.VisitCore(visitor, mode);

			foreach (var child in Children)
			{
				child.Visit(visitor, mode);
			}
		}

		protected override void DeserializeCore(XElement element, int version, ElleLix.Client.CommonTypes.IVisualElementReferenceList references)
		{
			base.DeserializeCore(element, version, references);

			Orientation = (LayoutOrientation)Enum.Parse(typeof(LayoutOrientation), (string)element.Attribute("Orientation"));
			// Child elements for which Create returns null are skipped, not added.
			Children.AddRange(element.Elements().Select(e => Create(e, version, references)).Where(c => c != null));
		}

		protected override void SerializeCore(XElement element, ElleLix.Client.CommonTypes.IVisualElementReferenceList references)
		{
			base.SerializeCore(element, references);

			element.Add(new XAttribute("Orientation", Orientation));
			element.Add(
				from c in Children
				select c.Serialize(references));
		}

		#endregion

		#region Private/Protected Methods

		/// <summary>
		/// Collapses a single-child layout into its parent. A child layout's own children are
		/// spliced in at this layout's position; a single pane takes this layout's place and its
		/// size constraints.
		/// </summary>
		protected virtual bool OnBalance(bool updateChildSizes)
		{
			// The top level is never collapsed; callers fall back to resizing a neighbour.
			if (IsTopLevel)
			{
				return false;
			}

			PaneBase child = (PaneBase)Children[0];

			// Remove this layout from parent
			var index = Parent.Children.IndexOf(this);

			if (child is LayoutPane)
			{
				// Balance parent and child of same orientation
				var parent = Parent;
				var nestedChildren = ((LayoutPane)child).Children.ToList();

				if (updateChildSizes)
				{
					child.IncreaseSize(Orientation, parent.Size - child.Size);
				}

				((LayoutPane)child).Children.Clear();
				Children.Remove(child);
				Parent.Children.RemoveAt(index);
				foreach (LayoutBase c in nestedChildren)
				{
					parent.Children.Insert(index++, c);
				}
			}
			else
			{
				// Replace with child
				Children.Remove(child);
				Parent.Children[index] = child;

				child.Size = this.Size;
				child.MinSize = MinSize;
				child.MaxSize = MaxSize;
				child.SizeType = SizeType;
			}

			return true;
		}

		protected void OnSizeAffected()
		{
			// If this is an empty side-bar, reset size type and minimum so that it would be drawn the same as when empty.
			if (!Panes.Any(p => p is ContentPaneBase))
			{
				// DefaultMinPaneSize is the minimum used for an empty side bar; it makes an empty
				// layout look the same as one that has always been empty.
				MinSize = DefaultMinPaneSize;
				SizeType = PaneSizeType.Variable;
			}
		}

		protected void SplitReplacePane(PaneBase splitPane, ContentPane newPane, bool insertBefore, Divider divider, int minSize, int maxSize)
		{
			// Create a new layout container pane for both panes
			int index = Children.IndexOf(splitPane);
			var newLayout = new LayoutPane
							{
								Orientation = splitPane.Parent.Orientation == LayoutOrientation.Columns ? LayoutOrientation.Rows : LayoutOrientation.Columns,
								Size = splitPane.Size,
								SizeType = splitPane.SizeType,
								MinSize = splitPane.MinSize,
								MaxSize = splitPane.MaxSize
							};

			// Update constraints
			splitPane.SizeType = splitPane.Parent.SizeType;
			splitPane.MinSize = minSize;
			splitPane.MaxSize = maxSize;
			newPane.SizeType = splitPane.Parent.SizeType;

			// Insert sub-layout in place of the split pane
			Children[index] = newLayout;
			if (insertBefore)
			{
				newLayout.Children.Add(newPane);
				newLayout.Children.Add(divider);
				newLayout.Children.Add(splitPane);
			}
			else
			{
				newLayout.Children.Add(splitPane);
				newLayout.Children.Add(divider);
				newLayout.Children.Add(newPane);
			}

			// Shrink the split pane to make room for the new pane
			var newSize = Math.Max((int)Math.Round((Size - divider.Thickness) / 2.0, MidpointRounding.AwayFromZero), splitPane.GetEffectiveMin(newLayout.Orientation));
			splitPane.Size = newSize;

			OnSizeAffected();
		}

		private bool DecreasePanes(ref int delta, Func<PaneBase, bool> includePane, bool proportional, bool useAbsoluteMin)
		{
			var panes = Panes.Where(includePane).ToList();
			if (panes.Count == 0)
			{
				return false;
			}

			var totalSize = panes.Sum(p => p.Size);
			var totalDelta = 0;

			foreach (var pane in panes)
			{
				var scale = proportional ? (double)pane.Size / totalSize : 1.0 / panes.Count;
				var paneDelta = (int)Math.Round(delta * scale, MidpointRounding.AwayFromZero);
				if (paneDelta != 0)
				{
					// Each step is clamped to the delta still remaining and to how far the pane
					// can shrink before hitting its minimum.
					paneDelta = Math.Min(paneDelta, delta - totalDelta);
					paneDelta = Math.Min(paneDelta, pane.Size - (useAbsoluteMin ? pane.AbsoluteMin : pane.GetEffectiveMin(Orientation)));
					pane.DecreaseSize(Orientation, paneDelta);
					totalDelta += paneDelta;
					if (totalDelta == delta)
					{
						break;
					}
				}
			}

			// If no panes were resized, resize some by 1
			if (totalDelta == 0)
			{
				foreach (var pane in panes.Take(delta))
				{
					pane.DecreaseSize(Orientation, 1);
				}

				totalDelta = delta;
			}

			delta -= totalDelta;

			return true;
		}

		#endregion
	}
}
