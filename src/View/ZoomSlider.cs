/*
 * A range control for zoom levels with a Median value between Minimum and Maximum; the lower and
 * upper parts of the track can each be logarithmic. Its layout options are shared with ZoomTrack
 * as dependency properties, and the template's PART_Track turns clicks and thumb drags into
 * values. Clicks, drags and the Decrease and Increase commands all set the value through
 * UpdateValue, which clamps it to Minimum and Maximum. Median is coerced into the same range and
 * coerced again whenever either bound changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ElleLix.Visualization.Layout.View
{
	[ExcludeFromCodeCoverage]
	internal class ZoomSlider : RangeBase
	{
		/// <summary>
		/// Reports the control to UI automation as a standard slider.
		/// </summary>
		private sealed class ZoomSliderAutomationPeer : RangeBaseAutomationPeer
		{
			public ZoomSliderAutomationPeer(ZoomSlider owner)
				: base(owner)
			{
			}

			protected override string GetClassNameCore()
			{
				return "Slider";
			}

			protected override AutomationControlType GetAutomationControlTypeCore()
			{
				return AutomationControlType.Slider;
			}

			/// <summary>
			/// NaN coordinates report that the control offers no clickable point.
			/// </summary>
			protected override Point GetClickablePointCore()
			{
				return new Point(double.NaN, double.NaN);
			}
		}

		public static readonly DependencyProperty MedianProperty;

		public static readonly DependencyProperty IsLowerLogarithmicProperty;

		public static readonly DependencyProperty IsUpperLogarithmicProperty;

		public static readonly DependencyProperty LogarithmBaseProperty;

		public static readonly DependencyProperty NotchOffsetProperty;

		public static readonly DependencyProperty NotchSizeProperty;

		private static readonly RoutedCommand DecreaseCommand;

		private static readonly RoutedCommand IncreaseCommand;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Overriding default behaviour.")]
		static ZoomSlider()
		{
			// Median defaults to 1, is rejected when NaN or infinite, and is coerced into the
			// Minimum-to-Maximum range.
			MedianProperty = DependencyProperty.Register(
				@"Median",
				typeof(double),
				typeof(ZoomSlider),
				new FrameworkPropertyMetadata(1.0) { CoerceValueCallback = OnCoerceMedian },
				OnValidateMedian);

			// The standard Slider does not give you access to it's Track so you can only set
			// these properties on the track itself.  To make our life easier we add these
			// properties to the slider.
			IsLowerLogarithmicProperty = ZoomTrack.IsLowerLogarithmicProperty.AddOwner(typeof(ZoomSlider));
			IsUpperLogarithmicProperty = ZoomTrack.IsUpperLogarithmicProperty.AddOwner(typeof(ZoomSlider));
			LogarithmBaseProperty = ZoomTrack.LogarithmBaseProperty.AddOwner(typeof(ZoomSlider));
			NotchOffsetProperty = ZoomTrack.NotchOffsetProperty.AddOwner(typeof(ZoomSlider));
			NotchSizeProperty = ZoomTrack.NotchSizeProperty.AddOwner(typeof(ZoomSlider));

			DecreaseCommand = new RoutedCommand(@"Decrease", typeof(ZoomSlider));
			IncreaseCommand = new RoutedCommand(@"Increase", typeof(ZoomSlider));

			// Override metadata
			RangeBase.MinimumProperty.OverrideMetadata(typeof(ZoomSlider), new FrameworkPropertyMetadata(0.1, FrameworkPropertyMetadataOptions.AffectsMeasure));
			// The defaults give a range of 0.1 to 50 with the value at 1, and a change to any of
			// these affects measure, so the control is laid out again.
			RangeBase.MaximumProperty.OverrideMetadata(typeof(ZoomSlider), new FrameworkPropertyMetadata(50.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
			RangeBase.ValueProperty.OverrideMetadata(typeof(ZoomSlider), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

			// Register command bindings.
			CommandManager.RegisterClassCommandBinding(
				typeof(ZoomSlider), new CommandBinding(Decrease, OnDecreaseCommand, null));
			CommandManager.RegisterClassCommandBinding(
				typeof(ZoomSlider), new CommandBinding(Increase, OnIncreaseCommand, null));

			// Register class event handlers
			EventManager.RegisterClassHandler(typeof( ZoomSlider ), Thumb.DragDeltaEvent,
			                                  new DragDeltaEventHandler( OnThumbDragDelta ) );

			// Use our style instead of the standard style.
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(ZoomSlider), new FrameworkPropertyMetadata(typeof(ZoomSlider)));
		}

		public static RoutedCommand Decrease
		{
			get { return DecreaseCommand; }
		}

		public static RoutedCommand Increase
		{
			get { return IncreaseCommand; }
		}

        public double Median
        {
			get { return (double)GetValue(MedianProperty); }
			set { SetValue(MedianProperty, value); }
        }

		public bool IsLowerLogarithmic
		{
			get { return (bool)GetValue(IsLowerLogarithmicProperty); }
			set { SetValue(IsLowerLogarithmicProperty, value); }
		}

		public bool IsUpperLogarithmic
		{
			get { return (bool)GetValue(IsUpperLogarithmicProperty); }
			set { SetValue(IsUpperLogarithmicProperty, value); }
		}

		public double LogarithmBase
		{
			get { return (double)GetValue(LogarithmBaseProperty); }
			set { SetValue(LogarithmBaseProperty, value); }
		}

		public double NotchOffset
		{
			get { return (double)GetValue(NotchOffsetProperty); }
			set { SetValue(NotchOffsetProperty, value); }
		}

		public double NotchSize
		{
			get { return (double)GetValue(NotchSizeProperty); }
			set { SetValue(NotchSizeProperty, value); }
		}

		private ZoomTrack Track
		{
			get; set;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Track stays null when the template has no ZoomTrack named PART_Track; the click and
			// drag handling then does nothing.
			this.Track = this.GetTemplateChild("PART_Track") as ZoomTrack;
		}

		protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
		{
			// Coercion runs OnCoerceMedian again against the new bound, so a Median below the new
			// Minimum is raised to it.
			this.CoerceValue(MedianProperty);
			base.OnMinimumChanged(oldMinimum, newMinimum);
		}

		protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
		{
			this.CoerceValue(MedianProperty);
			base.OnMaximumChanged(oldMaximum, newMaximum);
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// A press on the track outside the thumb jumps to the value under the pointer and is
			// marked handled. A press on the thumb is left for the thumb's drag.
			if ((Track != null) && (Track.Thumb != null) && (!Track.Thumb.IsMouseOver))
			{
				double newValue = Track.ValueFromPoint(e.MouseDevice.GetPosition(this.Track));

				if (IsFiniteDouble(newValue))
				{
					this.UpdateValue(newValue);
				}
				e.Handled = true;
			}
			base.OnPreviewMouseLeftButtonDown(e);
		}

		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new ZoomSliderAutomationPeer(this);
		}

		/// <summary>
		/// With RangeBase's default SmallChange of 0.1 and LargeChange of 1 and Median 1, Decrease
		/// from 1 gives 0.9 and Increase from 1 gives 2.
		/// </summary>
		private static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
		{
			ZoomSlider slider = sender as ZoomSlider;
			if (slider != null)
			{
				// Each command steps by the change of the section it moves into: at Median,
				// Decrease uses SmallChange and Increase uses LargeChange.
				slider.UpdateValue(slider.Value - ((slider.Value > slider.Median) ? slider.LargeChange : slider.SmallChange));
			}
		}

		private static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
		{
			ZoomSlider slider = sender as ZoomSlider;
			if (slider != null)
			{
				slider.UpdateValue(slider.Value + ((slider.Value >= slider.Median) ? slider.LargeChange : slider.SmallChange));
			}
		}

		/// <summary>
		/// A class handler for drag deltas from any Thumb inside a ZoomSlider; the instance method
		/// acts only on the track's own thumb.
		/// </summary>
		private static void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			( ( ZoomSlider ) sender ).OnThumbDragDelta( e );
		}

		/// <summary>
		/// With the default range, 60 becomes 50 and 0.05 becomes 0.1; a value already in range is
		/// returned unchanged.
		/// </summary>
		private static object OnCoerceMedian(DependencyObject d, object value)
		{
			ZoomSlider slider = (ZoomSlider)d;
			double median = (double)value;

			double minimum = slider.Minimum;
			if (median < minimum)
			{
				return minimum;
			}

			double maximum = slider.Maximum;
			if (median > maximum)
			{
				return maximum;
			}

			return value;
		}

		private static bool OnValidateMedian(object value)
		{
			// Because this validation callback returns false, setting NaN or infinity throws
			// instead of storing the value.
			return IsFiniteDouble((double)value);
		}

		private static bool IsFiniteDouble(double doubleValue)
		{
			return (!double.IsNaN(doubleValue) && !double.IsInfinity(doubleValue));
		}

		private void OnThumbDragDelta(DragDeltaEventArgs e)
		{
			Thumb originalThumb = (e.OriginalSource as Thumb);

			if ((Track != null) && (originalThumb == Track.Thumb))
			{
				// The track turns the drag distance into a new value; a value that is not finite
				// is dropped.
				double newValue = Track.ValueFromDistance(e.HorizontalChange, e.VerticalChange);

				if (IsFiniteDouble(newValue))
				{
					this.UpdateValue(newValue);
				}
			}
		}

		private void UpdateValue(double value)
		{
			// The clamp means a requested 60 with Maximum 50 stores 50.
			if (this.Value != value)
			{
				this.Value = Math.Max(this.Minimum, Math.Min(value, this.Maximum));
			}
		}
	}
}
