/*
 * WPF binding converter that upper-cases strings with the current culture, turns null into an
 * empty string and passes other values through. ConvertBack returns the value unchanged, so the
 * original casing is not restored.
 */
using System;
using System.Windows.Data;

namespace Discover.Ui.Helpers
{
    public class StringToUpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) value = string.Empty;
            if (value is string) return ((string)value).ToUpper();
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
