/*
 * Shows the items of a MultiContentPane as tabs. When built from a pane, the control uses the
 * pane's controller as data context and takes the pane's background and an automation id derived
 * from its name. HasContent tracks the item count. Each tab's content is created from the item's
 * own view, and the container of a newly selected item is brought into view. UI automation sees
 * the selected content host under the whole pane's automation id.
 */
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleLix.Visualization.Layout.View
{
	using Model;
	using ViewModel;

	[ExcludeFromCodeCoverage]
	public sealed class MultiContentPaneView : TabControl
	{
		/// <summary>
		/// Wraps one element but reports the automation id set on another, so the selected content
		/// host is found under the pane's id.
		/// </summary>
		private sealed class MultiContentPaneAutomationPeer : FrameworkElementAutomationPeer
		{
			private readonly MultiContentPaneView pane;

			public MultiContentPaneAutomationPeer(FrameworkElement owner, MultiContentPaneView pane)
				: base(owner)
			{
				this.pane = pane;
			}

			protected override string GetAutomationIdCore()
			{
				return pane.GetValue(AutomationProperties.AutomationIdProperty) as string;
			}
		}

		public static readonly DependencyProperty HasContentProperty;

		public static readonly DependencyProperty ContentOpacityProperty;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Static ctor needed for DP metadata overrides")]
		static MultiContentPaneView()
		{
			HasContentProperty = DependencyProperty.Register("HasContent", typeof(bool), typeof(MultiContentPaneView), new FrameworkPropertyMetadata(false));
			ContentOpacityProperty = DependencyProperty.Register("ContentOpacity", typeof(double), typeof(MultiContentPaneView), new FrameworkPropertyMetadata(1.0));
			// Points the default style key at this type, so the template comes from a style keyed
			// by MultiContentPaneView and not the TabControl one.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiContentPaneView), new FrameworkPropertyMetadata(typeof(MultiContentPaneView)));
		}

		public MultiContentPaneView()
		{
		}

		internal MultiContentPaneView(MultiContentPane pane)
		{
			DataContext = pane.Controller;
			Background = new SolidColorBrush(pane.Background);
			Background.Freeze();
			SetValue(AutomationProperties.AutomationIdProperty, ("AID_" + pane.Name));
		}

		public bool HasContent
		{
			get
			{
				return (bool)GetValue(HasContentProperty);
			}
			set
			{
				SetValue(HasContentProperty, value);
			}
		}

		public double ContentOpacity
		{
			get
			{
				return (double)GetValue(ContentOpacityProperty);
			}
			set
			{
				SetValue(ContentOpacityProperty, value);
			}
		}

		/// <summary>
		/// When the controller disables change notifications, the base handling is skipped, but
		/// HasContent is still refreshed from the item count.
		/// </summary>
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			bool disableNotifications = (this.DataContext as IMultiContentPaneController).DisableChangeNotifications;
			if (!disableNotifications)
			{
				base.OnItemsChanged(e);
			}
			this.HasContent = this.Items.Count != 0;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			// The header keeps the item; the tab shows the item's view.
			((TabItem)element).Content = ((MultiContentItem)item).CreateView();
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);

			// Only the first added item is brought into view; if its container has not been
			// generated, nothing scrolls.
			if (e.AddedItems.Count > 0)
			{
				FrameworkElement container =
					ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) as FrameworkElement;
				if (container != null)
				{
					container.BringIntoView();
				}
			}
		}

		/// <summary>
		/// PART_SelectedContentHost exists only once the template is applied; before that, the
		/// default TabControl peer is used.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
            FrameworkElement selectedHost = this.GetTemplateChild("PART_SelectedContentHost") as FrameworkElement;
			if (selectedHost == null)
			{
                return base.OnCreateAutomationPeer();
			}

            return new MultiContentPaneAutomationPeer(selectedHost, this);
		}
	}
}
