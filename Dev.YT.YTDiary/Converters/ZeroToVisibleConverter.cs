/*
 * Turns a value whose text parses as the integer 0 into false, and anything else into true. A
 * parameter that parses as true reverses this, so that only zero gives true.
 */
using System;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class ZeroToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null && bool.TryParse(parameter.ToString(), out bool isReversal) && isReversal)
            {
                if (int.TryParse(value.ToString(), out int res) && res == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                // Non-numeric text counts as nonzero, so it returns true unless the result is
                // reversed. A null value throws on ToString before either check.
                if (int.TryParse(value.ToString(), out int res) && res == 0)
                    return false;
                else
                    return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
