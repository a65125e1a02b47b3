// Stand-in for the JaldeMex common utility library (JaldeMex.Common.Util), which is not available
// here: only the members that the layout library calls.
namespace JaldeMex.Common.Util
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// Base of value converters; calls <see cref="ConvertCore"/> and <see cref="ConvertBackCore"/>.
    /// </summary>
    public abstract class ValueConverterBase<T> : IValueConverter
        where T : ValueConverterBase<T>
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.ConvertCore(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.ConvertBackCore(value, targetType, parameter, culture);
        }

        protected abstract object ConvertCore(object value, Type targetType, object parameter, CultureInfo culture);

        protected abstract object ConvertBackCore(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// True when any of the values is true.
    /// </summary>
    public sealed class LogicalOrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Any(v => v is bool b && b);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True when all of the values are true.
    /// </summary>
    public sealed class LogicalAndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.All(v => v is bool b && b);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
