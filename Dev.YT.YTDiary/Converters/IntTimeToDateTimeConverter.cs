using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Converters
{
    class IntTimeToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A yyMMdd int, such as 240315, as its date; zero means no date is set yet, and today is shown.
            return (int)value == 0 ? DateTime.Today : TimeFormateHelper.GetDateTime((int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A picked day is not written back: WritePageViewModel.DateChanged checks it, then loads
            // it or puts the old day back, and it skips days equal to Time as changes of its own.
            return Binding.DoNothing;
        }
    }
}
