/*
 * Turns a countdown int into button text: 42 becomes "42秒", and zero or any negative number gives
 * "发送". A non-int value throws on the cast, and ConvertBack throws, so use it one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class NumToSendTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The countdown in seconds: 0 means a code may be sent again.
            int seconds = (int)value;
            return seconds > 0 ? seconds + "秒" : "发送";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
