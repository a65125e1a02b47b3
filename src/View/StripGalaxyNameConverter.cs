namespace ElleLix.Visualization.Layout.View
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using JaldeMex.Common.Util;

    /// <summary>
    /// Converts galaxy names to only show the part behind the first colon.
    /// </summary>
    /// <remarks>
    /// Galaxy names have the form of "<c>provider:galaxy</c>"; names without a colon are returned unchanged.
    /// </remarks>
    [ValueConversion(typeof(string), typeof(string))]
    internal sealed class StripGalaxyNameConverter : ValueConverterBase<StripGalaxyNameConverter>
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        protected override object ConvertCore(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value is passed through unchanged.
            if (value != null)
            {
                string name = value.ToString();
                // Only the first colon splits the name. For example, "a:b:c" becomes "b:c", ":x"
                // becomes "x", and "a:" becomes an empty string.
                if (name.Contains(":"))
                {
                    return name.Substring(name.IndexOf(":", StringComparison.Ordinal) + 1);
                }
            }

            // Values without a colon are returned as the original object, not as the string from
            // ToString, so non-string inputs keep their type.
            return value;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        protected override object ConvertBackCore(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way. The provider prefix is lost, so the full name cannot be
            // rebuilt.
            throw new NotSupportedException();
        }
    }
}
