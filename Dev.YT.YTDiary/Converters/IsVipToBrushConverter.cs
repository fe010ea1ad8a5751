/*
 * Returns one fixed color only when a user is logged in, their VipDueTime is later than now, and a
 * "ThemeColor" key is found in a new ThemeColor dictionary. Otherwise it returns a second fixed
 * color. The bound value itself is never read.
 */
using Dev.YT.Common;
using Dev.YT.YTDiary.Resources;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class IsVipToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (UserHelper.LogInUser != null && UserHelper.LogInUser.VipDueTime > DateTime.Now
                && new ThemeColor().TryGetValue("ThemeColor", out object color))
            {
                return Color.FromRgb(217, 217, 25);
            }
            else
                return Color.FromRgb(119, 119, 119);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
