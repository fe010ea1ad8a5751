/*
 * Formats a diary date stored as a yyMMdd integer for display as "yy/MM/dd  ddd", treating 0 as
 * today. The day name follows the current culture. ConvertBack turns a DateTime back into a yyMMdd
 * string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class TimeValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)(value) == 0)
            {
                return DateTime.Now.ToString("yy/MM/dd  ddd");
            }
            else
            {
                // The "D6" format restores the leading zero an int loses when the two-digit year
                // is below 10, so ParseExact always sees six digits.
                string time = ((int)value).ToString("D6");
                return DateTime.ParseExact(time, "yyMMdd", CultureInfo.InvariantCulture).ToString("yy/MM/dd  ddd");
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime time = (DateTime)value;
            return time.ToString("yyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
