/*
 * Inverts a bool in both directions, so a TwoWay binding writes the inverse back. A null value
 * throws NullReferenceException, and a non-bool value throws InvalidCastException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class BooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negates the value, so IsBusy can drive IsEnabled.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
