using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
    
namespace ElleLix.Visualization.Layout.View
{
    // <summary>
    // Represents the track used in the Zoom slider, similar to the System.Windows.Controls.Primitives.Track
    // object.
    // Just like the Track object, the values of this track are separated by a "notch", splitting the 
    // track into two sections. But unlike the Track object, instead of the Median being in the center,
    // the notch may appear anywhere on the track.
    // <para />The values of the two sections of the track are divided linearly or logarithmically.
    // In vertical orientation the larger values are at the top, like most graphs and not how
    // Windows naturally shows vertical scrollbars (with larger values at the bottom).
    // </summary>
    [ExcludeFromCodeCoverage]
    internal class ZoomTrack : FrameworkElement
    {
        // The minimum value of the track
        public static readonly DependencyProperty MinimumProperty =
            Track.MinimumProperty.AddOwner(
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        // The median value of the track.
        // This will be the value that corresponds with the notch.
        public static readonly DependencyProperty MedianProperty =
            DependencyProperty.Register("Median",
            typeof(double),
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.AffectsArrange));

        // The maximum value of the track.
        public static readonly DependencyProperty MaximumProperty =
            Track.MaximumProperty.AddOwner(
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        // The current value of the track, which will also appear where the thumb should be positioned.
        public static readonly DependencyProperty ValueProperty =
            Track.ValueProperty.AddOwner(
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        // True to indicate that the values of the lower section of the track should be logarithmic.
        // <para />False means that they will be linear like the Track object.
        public static readonly DependencyProperty IsLowerLogarithmicProperty =
            DependencyProperty.Register("IsLowerLogarithmic",
            typeof(bool),
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        // True to indicate that the values of the upper section of the track should be logarithmic.
        // <para />False means that they will be linear like the Track object.
        public static readonly DependencyProperty IsUpperLogarithmicProperty =
            DependencyProperty.Register("IsUpperLogarithmic",
            typeof(bool),
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        // The base for the logarithms on the lower and upper section of the track.
        public static readonly DependencyProperty LogarithmBaseProperty =
            DependencyProperty.Register("LogarithmBase",
            typeof(double),
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(2.0, FrameworkPropertyMetadataOptions.AffectsArrange),
            value => ValidateLogarithmBase(value));

        // A number between 0 and 1 that represents where along the track the notch should appear.
        public static readonly DependencyProperty NotchOffsetProperty =
            DependencyProperty.Register("NotchOffset",
            typeof(double),
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.AffectsArrange, null, CoerceNotchOffset));

        // The size of the notch.
        // The function will snap to the median (in either direction)
        // if the position of the thumb is within this distance from the notch.
        public static readonly DependencyProperty NotchSizeProperty =
            DependencyProperty.Register("NotchSize",
            typeof(double),
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(7.5));


        // The direction of the track
        public static readonly DependencyProperty OrientationProperty =
            Track.OrientationProperty.AddOwner(
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsArrange));

        // A read-only value representing the position of the thumb as a percent along the track
        private static readonly DependencyPropertyKey ThumbRelativePositionKey =
            DependencyProperty.RegisterReadOnly("ThumbRelativePosition",
            typeof(double),
            typeof(ZoomTrack),
            new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty ThumbRelativePositionProperty =
            ThumbRelativePositionKey.DependencyProperty;

        private Thumb thumb;


        // The current value
        public double
        Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Specifies the value of the median
        public double
        Median
        {
            get { return (double)GetValue(MedianProperty); }
            set { SetValue(MedianProperty, value); }
        }

        // Specifies the value at the minimum end of the track
        public double
        Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        // Specifies the value at the maximum end of the track
        public double
        Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        // Gets/Sets whether the values for the lower section should be logarithmic or not
        public bool
        IsLowerLogarithmic
        {
            get { return (bool)GetValue(IsLowerLogarithmicProperty); }
            set { SetValue(IsLowerLogarithmicProperty, value); }
        }

        // Gets/Sets whether the values for the upper section should be logarithmic or not
        public bool
        IsUpperLogarithmic
        {
            get { return (bool)GetValue(IsUpperLogarithmicProperty); }
            set { SetValue(IsUpperLogarithmicProperty, value); }
        }

        // Gets/Sets the logarithm base for the logarithms
        public double
        LogarithmBase
        {
            get { return (double)GetValue(LogarithmBaseProperty); }
            set { SetValue(LogarithmBaseProperty, value); }
        }

        // Gets/Sets the relative location of the notch of the track,
        // where values between 0 and 1 will move it along the track and everything else just uses the 0-to-1 range
        public double
        NotchOffset
        {
            get { return (double)GetValue(NotchOffsetProperty); }
            set { SetValue(NotchOffsetProperty, value); }
        }

        // Gets/Sets the size of the notch.
        // Set to 0 to disable snapping to the notch.
        public double
        NotchSize
        {
            get { return (double)GetValue(NotchSizeProperty); }
            set { SetValue(NotchSizeProperty, value); }
        }

        // Gets how far along the thumb currently is, where 0 is the minimum and 1 is the maximum.
        public double
        ThumbRelativePosition
        {
            get { return (double)GetValue(ThumbRelativePositionProperty); }
            private set { SetValue(ThumbRelativePositionKey, value); }
        }

        // Specifies the direction to draw the track
        public Orientation
        Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        // Specifies the Thumb for the slider. If Thumb is null, nothing will be drawn.
        public Thumb
        Thumb
        {
            get
            {
                return thumb;
            }

            set
            {
                if (thumb != value)
                {
                    // The old thumb must leave the visual tree before a new one is added, or it
                    // would stay parented to this element.
                    if (thumb != null)
                        RemoveVisualChild(thumb);

                    thumb = value;

                    // A null value is also passed here when the thumb is cleared.
                    AddVisualChild(thumb);
                    InvalidateMeasure();
                    InvalidateArrange();
                }
            }
        }

        protected override int
        VisualChildrenCount
        {
            get
            {
                // At most one visual child exists, so GetVisualChild ignores the index.
                if (thumb != null)
                    return 1;
                else
                    return 0;
            }
        }


        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline",
            Justification = "Static ctor needed for read-only DP")]
        static ZoomTrack()
        {
        }

        // The length of the track used for the lower (median to minimum) half
        private double LowerTrackLength { get; set; }

        // The length of the track used for the upper (median to maximum) half
        private double UpperTrackLength { get; set; }

        // The position of the middle of the thumb relative to the start of the track
        // (to account for the fact that the thumb may be rendered partially beyond the min and max range).
        private double ThumbCenterOffset { get; set; }



        // Returns the value that would be found given the specified distance from the thumb
        public double
        ValueFromDistance(double horizontal, double vertical)
        {
            // The distance is taken from the thumb centre; both coordinates get the same offset
            // because only the one matching Orientation is read.
            return ValueFromPoint(
                new Point(
                ThumbCenterOffset + horizontal,
                ThumbCenterOffset + vertical));
        }

        // Returns the value that would be found given the specified position in relation to this track
        public double
        ValueFromPoint(Point pt)
        {
            double result = (Orientation == Orientation.Horizontal) ?
                ValueFromPointHorizontal(pt.X) :
                ValueFromPointVertical(pt.Y);

            // The offset formulas run past Minimum and Maximum when the point lies beyond the
            // track ends, so the result is clamped back into range.
            return Math.Max(Minimum, Math.Min(result, Maximum));
        }



        // See the UIElement documentation for an explanation of this override
        protected override Size
        MeasureOverride(Size availableSize)
        {
            if (Thumb == null)
                return new Size(0, 0);

            Thumb.Measure(availableSize);
            return Thumb.DesiredSize;
        }

        // See the UIElement documentation for an explanation of this override
        protected override Size
        ArrangeOverride(Size arrangeSize)
        {
            if (Thumb == null)
                return arrangeSize;

            return (Orientation == Orientation.Horizontal) ?
                ArrangeHorizontal(arrangeSize) :
                ArrangeVertical(arrangeSize);
        }

        // See the Visual documentation for an explanation of this override
        protected override Visual
        GetVisualChild(int index)
        {
            return thumb;
        }

        // Returns true if the value the logarithm base is valid (aka > 0 && != 1)
        private static bool
        ValidateLogarithmBase(Object value)
        {
            double result = (double)value;
            // Base 1 would make every logarithm divide by zero, and non-positive bases have no
            // real logarithm, so those values are rejected.
            return (result > 0 && result < 1) ||
                (result > 1 && !Double.IsPositiveInfinity(result));
        }

        // Coerces the current value to be between 0 and 1 only
        private static Object
        CoerceNotchOffset(DependencyObject d, Object basevalue)
        {
            // Clamping keeps both track sections non-negative; 1.5 becomes 1 and -0.2 becomes 0.
            return Math.Max(0, Math.Min((double)basevalue, 1));
        }



        // Returns the value of the track according to the horizontal position 
        private double
        ValueFromPointHorizontal(double point)
        {
            double mid = RenderSize.Width * NotchOffset;
            // Inside the notch band the Median is returned exactly; with NotchSize 7.5 and the
            // notch at x = 100, any point from 92.6 to 107.4 snaps. A NotchSize of 0 or less never
            // snaps, since Abs cannot be negative.
            if (Math.Abs(point - mid) < NotchSize)
                return Median;
            else if (point < mid)
                return ValueFromOffsetLower(mid - point);
            else
                return ValueFromOffsetUpper(point - mid);
        }

        // Returns the value of the track according to the vertical position
        private double
        ValueFromPointVertical(double point)
        {
            // The vertical notch is measured from the top because larger values sit at the top, so
            // a NotchOffset of 0.25 on a 200-high track puts the notch at y = 150.
            double mid = RenderSize.Height * (1 - NotchOffset);
            if (Math.Abs(point - mid) < NotchSize)
                return Median;
            else if (point > mid)
                return ValueFromOffsetLower(point - mid);
            else
                return ValueFromOffsetUpper(mid - point);
        }

        // Converts an offset from the notch to a value (for the lower region)
        private double
        ValueFromOffsetLower(double offset)
        {
            // If the logarithmic form is used, the equation is:
            // Log2(v) = Log2(med) - offset * (Log2(med) - Log2(min)) / LowerTrackLength,
            // where the log may be any other base
            if (IsLowerLogarithmic)
            {
                double min = Math.Log(Minimum, LogarithmBase);
                double med = Math.Log(Median, LogarithmBase);
                // Interpolates in log space: with base 2, Minimum 0.25, Median 1 and
                // LowerTrackLength 100, an offset of 50 gives log -1 and a value of 0.5. Minimum
                // and Median must be positive or Math.Log yields NaN or negative infinity.
                double log = med - offset * (med - min) / LowerTrackLength;
                return Math.Pow(LogarithmBase, log);
            }
            // Otherwise, the value can be cleanly computed as follows:
            // v = med - offset * (med - min) / LowerTrackLength
            else
            {
                // A LowerTrackLength of 0, as with NotchOffset 0 or a thumb as wide as the track,
                // divides by zero here.
                return Median - offset * (Median - Minimum) / LowerTrackLength;
            }
        }

        // Converts an offset from the notch to a value (for the upper region)  
        private double
        ValueFromOffsetUpper(double offset)
        {
            // Log2(v) = Log2(med) + offset * (Log2(max) - Log2(med)) / UpperTrackLength
            if (IsUpperLogarithmic)
            {
                double max = Math.Log(Maximum, LogarithmBase);
                double med = Math.Log(Median, LogarithmBase);
                // Mirrors the lower formula toward Maximum; Maximum and Median must be positive
                // when this section is logarithmic.
                double log = med + offset * (max - med) / UpperTrackLength;
                return Math.Pow(LogarithmBase, log);
            }
            // v = med + offset * (max - med) / UpperTrackLength
            else
            {
                return Median + offset * (Maximum - Median) / UpperTrackLength;
            }
        }



        // Implements the logic behind the layout logic for horizontal orientation
        private Size
        ArrangeHorizontal(Size arrangeSize)
        {
            double thumbWidth = Thumb.DesiredSize.Width;

            // A NaN or oversized desired size is clamped to the arranged size so the track lengths
            // below never go negative.
            if (thumbWidth < 0)
                thumbWidth = 0;
            else if (thumbWidth > arrangeSize.Width || Double.IsNaN(thumbWidth))
                thumbWidth = arrangeSize.Width;

            // the usable space for the value on the track not including the space the thumb takes
            // on the lower half of the track
            LowerTrackLength = (arrangeSize.Width - thumbWidth) * NotchOffset;

            // the usable space for the value on the track not including the space the thumb takes
            // on the upper half of the track
            UpperTrackLength = (arrangeSize.Width - thumbWidth) * (1 - NotchOffset);

            // X distance from the beginning of the track where the thumb should start
            double offset;
            // A Value equal to Median uses the lower branch, where the offset works out to 1 and
            // the thumb lands exactly on the notch.
            if (Value <= Median)
            {
                offset = LowerTrackLength * CalcLowerOffset();
            }
            else
            {
                // Upper values are placed after the whole lower section, so the notch sits at
                // LowerTrackLength pixels from the start.
                offset = LowerTrackLength + UpperTrackLength * CalcUpperOffset();
            }



            Thumb.Arrange(new Rect(offset, 0, thumbWidth, arrangeSize.Height));

            ThumbCenterOffset = offset + thumbWidth * 0.5;
            // Relative position is the thumb's start over the usable length; a zero usable length
            // gives NaN.
            ThumbRelativePosition = offset / (LowerTrackLength + UpperTrackLength);
            return arrangeSize;
        }

        // Implements the logic behind the layout logic for vertical orientation
        private Size
        ArrangeVertical(Size arrangeSize)
        {
            double thumbHeight = Thumb.DesiredSize.Height;

            if (thumbHeight < 0)
                thumbHeight = 0;
            else if (thumbHeight > arrangeSize.Height || Double.IsNaN(thumbHeight))
                thumbHeight = arrangeSize.Height;

            // the usable space for the value on the track not including the space the thumb takes
            // for the lower half of the track
            LowerTrackLength = (arrangeSize.Height - thumbHeight) * NotchOffset;

            // the usable space for the value on the track not including the space the thumb takes
            // for the upper half of the track
            UpperTrackLength = (arrangeSize.Height - thumbHeight) * (1 - NotchOffset);


            // Y (note that the 0 is at the top in vertical orientation) distance from the beginning of the track where the thumb should start
            double offset;
            if (Value <= Median)
            {
                // Vertical origin is at the top, so the lower section sits below the upper one and
                // its offset is inverted: Value at Minimum yields UpperTrackLength +
                // LowerTrackLength, the bottom.
                offset = UpperTrackLength + LowerTrackLength * (1 - CalcLowerOffset());
            }
            else
            {
                // Value at Maximum gives offset 0, the top of the track.
                offset = UpperTrackLength * (1 - CalcUpperOffset());
            }



            Thumb.Arrange(new Rect(0, offset, arrangeSize.Width, thumbHeight));

            ThumbCenterOffset = offset + thumbHeight * 0.5;
            // The offset runs from the top, the maximum, so it is turned round to give 0 at the
            // minimum and 1 at the maximum.
            ThumbRelativePosition = 1 - offset / (LowerTrackLength + UpperTrackLength);

            return arrangeSize;
        }


        // Converts from the value to the offset in the lower region
        private double
        CalcLowerOffset()
        {
            // If the logarithmic form is used, the equation is:
            // offset = (Log2(v) - Log2(min)) / (Log2(med) - Log2(min)),
            // where the log may be any other base
            if (IsLowerLogarithmic)
            {
                double min = Math.Log(Minimum, LogarithmBase);
                double med = Math.Log(Median, LogarithmBase);

                return (Math.Log(Value, LogarithmBase) - min) / (med - min);
            }
            // Otherwise, the value can be cleanly computed as follows:
            // offset = (v - min) / (med - min);
            else
            {
                // Median equal to Minimum divides by zero; the ratio is 0 at Minimum and 1 at
                // Median.
                return (Value - Minimum) / (Median - Minimum);
            }
        }

        // Converts from the value to the offset in the upper region
        private double
        CalcUpperOffset()
        {
            // offset = (Log2(v) - Log2(med)) / (Log2(max) - Log2(med))
            if (IsUpperLogarithmic)
            {
                double max = Math.Log(Maximum, LogarithmBase);
                double med = Math.Log(Median, LogarithmBase);

                // Ratio in log space, 0 at Median and 1 at Maximum; Value must stay positive.
                return (Math.Log(Value, LogarithmBase) - med) / (max - med);
            }
            // offset = (v - med) / (max - med)
            else
            {
                return (Value - Median) / (Maximum - Median);
            }
        }
    }
}
