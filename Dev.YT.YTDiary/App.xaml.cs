/*
 * Opens on a login page unless both a saved account and password exist, otherwise on the main
 * page. It also holds app-wide static state: a lazily created view-model locator, the current
 * page, and the Android activity.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Dev.YT.YTDiary.ViewModels;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.Views;
using Dev.YT.Common.Models;

namespace Dev.YT.YTDiary
{
    public partial class App : Application
    {
        /// <summary>
        /// Created on the first read of Locator and reused afterward, so all pages share the same
        /// view-model instances.
        /// </summary>
        private static ViewModelLocator _locator;
        public static Page CurrentPage { get; set; }

        public static global::Android.App.Activity MainActivity { get; set; }

        public App()
        {
            InitializeComponent();
            // If either value is null or empty, the user goes to login. Both must be set to skip
            // it.
            if (string.IsNullOrEmpty(SettingHelper.Instance.Account) || string.IsNullOrEmpty(SettingHelper.Instance.Password))
            {
                MainPage = new LoginPage(null, null);
            }
            else
            {
                MainPage = new MainPage();
            }
        }

        public static ViewModelLocator Locator
        {
           get
           {
                if (_locator == null)
                {
                    _locator = new ViewModelLocator();
                }
                return _locator;
           }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }


}
