/*
 * Turns a bound bool into one of two colors named in the converter parameter, so a binding can
 * switch a color on a flag; only the one-way direction is supported.
 */
using System;
using System.Drawing;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class BooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ColorConverter converter = new ColorConverter();
            // The parameter must be "trueColor:falseColor". Both sides are parsed by
            // System.Drawing.ColorConverter, so a System.Drawing.Color is returned.
            var colors = (parameter as string).Split(':');
            // The unboxing cast needs a real bool: null or any other type throws before any color
            // is parsed.
            if ((bool)value)
                return converter.ConvertFromString(colors[0]);
            else
                return converter.ConvertFromString(colors[1]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
