namespace ElleLix.Visualization.Layout.View
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using JaldeMex.Common.Util;

    /// <summary>
    /// Shows a part of the zoom control when the options hold the flag given as the parameter.
    /// </summary>
    [ValueConversion(typeof(ZoomControlOptions), typeof(Visibility))]
    internal sealed class ZoomControlOptionToVisibilityConverter : ValueConverterBase<ZoomControlOptionToVisibilityConverter>
    {
        protected override object ConvertCore(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((ZoomControlOptions)value).HasFlag((ZoomControlOptions)parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override object ConvertBackCore(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
