/*
 * Compares the installed package's version name with the current version the server reports for
 * this app on Android, and exposes the result as NewVersion for binding. The server value is kept
 * in a static field, so only the first instance that succeeds calls the server, and later
 * instances compare at once.
 */
using Dev.YT.Common;
using Dev.YT.Common.Api;

namespace Dev.YT.YTDiary.ViewModels
{
    public class AboutViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private static string _serverVersion = null;

        private string _version = App.MainActivity.PackageManager.GetPackageInfo(App.MainActivity.PackageName, 0).VersionName;
        public string Version
        {
            get { return _version; }
            set { Set(ref _version, value); }
        }

        private bool _newVersion = false;
        public bool NewVersion
        {
            get { return _newVersion; }
            set { Set(ref _newVersion, value); }
        }

        public AboutViewModel()
        {
            Init();
        }

        public async void Init()
        {
            if (!string.IsNullOrEmpty(_serverVersion))
            {
                CompareVersion();
                return;
            }

            var result = await CommonApi.GetVersion(AppName.Diary, Platform.Android);
            // On a failed call NewVersion keeps its false default, and the next instance tries the
            // server again.
            if (!result.Success)
            {
                return;
            }

            _serverVersion = result.Value.CurVersion;
            CompareVersion();
        }

        private void CompareVersion()
        {
            NewVersion = Dev.Common.Models.Version.Compare(_serverVersion, Version) > 0;
        }
    }

}
