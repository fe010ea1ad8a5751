/*
 * Compares the bound int with GetTime(DateTime.Now) at each conversion, so a shown result does not
 * change at midnight until the binding converts again. ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class IsTodayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True when the bound yyMMdd int is today.
            return (int)value == TimeFormateHelper.GetTime(DateTime.Now);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
