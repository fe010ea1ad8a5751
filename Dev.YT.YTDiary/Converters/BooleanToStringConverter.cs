/*
 * Picks one of two texts from the converter parameter by a bound bool, for one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class BooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is "textIfTrue:textIfFalse". Any text after a second colon is dropped.
            var texts = (parameter as string).Split(':');
            // With no colon in the parameter, true returns the whole text but false throws on
            // texts[1].
            return (bool)value ? texts[0] : texts[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
