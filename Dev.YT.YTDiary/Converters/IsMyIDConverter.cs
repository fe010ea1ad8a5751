/*
 * Only one-way binding works, because ConvertBack throws. The null check on UserHelper.LogInUser
 * gives false before anyone has logged in. A value that is not a boxed int throws
 * InvalidCastException.
 */
using System;
using System.Globalization;
using Dev.YT.Common;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class IsMyIDConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True when the bound user ID is the logged-in user's.
            return UserHelper.LogInUser != null && (int)value == UserHelper.LogInUser.ID;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
