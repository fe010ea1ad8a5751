/*
 * Chooses between two texts packed into the parameter as "mine:other". An int value equal to the
 * logged-in user's ID gives the part before the first colon, and any other ID gives the part after
 * it.
 */
using Dev.YT.Common;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class IsMyIDToTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tips = parameter as string;
            var colon = tips.IndexOf(':');
            if ((int)value == UserHelper.LogInUser.ID)
            {
                // An empty side, as in ":other" or "mine:", yields an empty string. The parameter
                // needs a colon for the matching branch to work.
                if (colon == 0) return string.Empty;
                else return tips.Substring(0, colon);
            }
            else
            {
                if (colon == tips.Length - 1)
                    return string.Empty;
                else return tips.Substring(colon + 1, tips.Length - colon - 1);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
