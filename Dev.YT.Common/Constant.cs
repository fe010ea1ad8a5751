/*
 * Holds the two service base addresses and a table of store links keyed by app and platform. Both
 * addresses end with "/", which BaseApi.Request relies on when it appends "api/".
 */
using Dev.YT.Common;
using System;
using System.Collections.Generic;

namespace Dev.YT.Common
{
    public static class Constant
    {
        public const string ApiBaseUrl = "https://service.example/";
        public const string ApiExtendedUrl = "https://www.extended.example/";
        /// <summary>
        /// Each tuple holds the app, the platform and the link. The list has no entries for the All
        /// values.
        /// </summary>
        public static IReadOnlyList<Tuple<AppName, Platform, string>> StoreLinks = new List<Tuple<AppName, Platform, string>>()
        {
            new Tuple<AppName, Platform, string>(AppName.Diary, Platform.UWP, "ms-windows-store://pdp/?productid=YOUR_STORE_PRODUCT_ID"),
            new Tuple<AppName, Platform, string>(AppName.Diary, Platform.Android, "http://app.mi.com/details?id=com.example.diary"),
            new Tuple<AppName, Platform, string>(AppName.Password, Platform.UWP, string.Empty),
            new Tuple<AppName, Platform, string>(AppName.Password, Platform.Android, string.Empty)
        };
    }
}
