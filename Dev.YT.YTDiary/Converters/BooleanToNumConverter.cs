/*
 * Maps a bool to one of two numbers given in the parameter as "trueValue:falseValue". For example,
 * parameter "1:0.5" yields 1.0 for true and 0.5 for false. The numbers are parsed with the current
 * culture, and ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class BooleanToNumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            var values = (parameter as string).Split(':');
            if ((bool)value)
                return double.Parse(values[0]);
            else
                return double.Parse(values[1]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
