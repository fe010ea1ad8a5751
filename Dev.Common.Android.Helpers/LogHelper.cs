/*
 * Writes exception records to a per-app log file in the local application data folder and shares
 * that file on request. The single instance passes the file path to BaseLogHelper, and each Log
 * call builds an ExceptionType record with app version, device model, OS version and platform
 * before handing it to the base class.
 */
using Dev.Common.Models;
using Plugin.DeviceInfo;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Dev.Common.Android.Helpers
{
    public class LogHelper : BaseLogHelper
    {
        /// <summary>
        /// Export reads this same path, so sharing finds exactly the file the base class writes.
        /// </summary>
        static readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppInfo.Name + Constant.LogExtendName);
        public static LogHelper Instance = new LogHelper();
        private LogHelper() : base(_path)
        {
        }

        public void Log(Exception ex, [System.Runtime.CompilerServices.CallerMemberName] string detail = null)
        {
            try
            {
                // Any failure while building or writing the record is swallowed, so logging never
                // throws into the caller.
                base.Log(new ExceptionType
                {
                    Detail = detail,
                    Exception = ex.ToString(),
                    Time = DateTime.Now,
                    Version = $"{AppInfo.Version.Major}.{AppInfo.Version.Minor}.{AppInfo.Version.Build}",
                    OperatingSystemVersion = CrossDeviceInfo.Current.Version,
                    DeviceModel = CrossDeviceInfo.Current.Model,
                    Which = AppInfo.Name + ", " + CrossDeviceInfo.Current.Platform
                });
            }
            catch { }
        }

        public void Log([System.Runtime.CompilerServices.CallerMemberName] string detail = null)
        {
            Log(new Exception("空"), detail);
        }

        public async Task Export()
        {
            // Nothing is shared until at least one entry has created the file.
            if (!File.Exists(_path)) return;
            await Share.RequestAsync(new ShareFileRequest("映天日记日志", new ShareFile(_path, "application/octetstream")));
        }
    }
}
