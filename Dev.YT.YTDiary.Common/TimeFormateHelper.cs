/*
 * Converts between yyMMdd day keys, as int or string, and DateTime; -1 means no time and maps to
 * DateTime(0).
 */
using System;
using System.Globalization;

namespace Dev.YT.YTDiary
{
    public static class TimeFormateHelper
    {
        public static DateTime GetDateTime(int time)
        {
            // D6 restores a dropped leading zero. Negatives skip it, so -1 stays "-1", while other
            // negatives reach ParseExact and throw.
            return GetDateTime(time < 0 ? time.ToString() : time.ToString("D6"));
        }


        public static DateTime GetDateTime(string time)
        {
            if (time == "-1") return new DateTime(0);
            return DateTime.ParseExact(time, "yyMMdd", CultureInfo.InvariantCulture);
        }

        public static int GetTime(DateTime dateTime)
        {
            return int.Parse(dateTime.ToString("yyMMdd", CultureInfo.InvariantCulture));
        }

    }
}
