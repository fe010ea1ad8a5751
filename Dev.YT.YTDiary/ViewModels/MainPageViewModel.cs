/*
 * Handles startup for the main page and tracks whether its menu is open. When no user is cached,
 * InitMainPage repeats the login checks using saved credentials: maintenance, forced update, login
 * and active status. On each of these failures it replaces the MainPage with LoginPage. Every
 * successful path sends "LoginSuccess". The constructor subscribes CloseMenu to "CloseMenu"
 * messages so other code can close the menu.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Dev.Common.Android.Helpers;
using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.Common.Models;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.Views;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

using Xamarin.Essentials;

namespace Dev.YT.YTDiary.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        private bool _isMenuOpened;
        public MainPageViewModel()
        {
            Messenger.Default.Register<object>(this, "CloseMenu", CloseMenu);
        }

        /// <summary>
        /// The method is async void, so callers cannot await it or observe its exceptions; its body
        /// is therefore wrapped in a try/catch.
        /// </summary>
        public async void InitMainPage()
        {
            try
            {
                // The checks are skipped when a user is already cached, as after LoginViewModel
                // succeeds; "LoginSuccess" is still sent in that case.
                if (UserHelper.LogInUser == null)
                {
                    //检查更新
                    var appUpdate = CommonApi.IsUpdating(AppName.Diary);
                    // Maintenance-check failures are ignored, as in LoginViewModel, but
                    // maintenance itself sends the user to LoginPage.
                    try
                    {
                        var updateResult = await appUpdate;
                        if (updateResult.Success && updateResult.Value)
                        {
                            if (string.IsNullOrEmpty(updateResult.Message))
                            {
                                updateResult.Message = @"详细情况请浏览 https://diary-service.example";
                            }
                            await Dev.Common.Android.Helpers.PopupHelper.ShowDialogAsync(updateResult.Message, "服务器维护", "确定");
                            Xamarin.Forms.Application.Current.MainPage = new LoginPage();
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    var mustUpdateResult = await DiaryApi.MustUpdate("Android");
                    if (!mustUpdateResult.Success)
                    {
                        throw new Exception(mustUpdateResult.Message);
                    }

                    if (mustUpdateResult.Value)
                    {
                        if (await PopupHelper.ShowDialog("为了保证您的数据安全，请更新客户端", "更新软件", "退出", "更新"))
                        {
                            await Launcher.OpenAsync(Constant.StoreLinks.Where(item =>
                        item.Item1 == AppName.Diary
                        && item.Item2 == Dev.YT.Common.Platform.Android).First().Item3);
                        }
                        // The user lands on LoginPage whether or not the store was opened.
                        Xamarin.Forms.Application.Current.MainPage = new LoginPage();
                        return;
                    }

                    // Uses the credentials persisted by LoginViewModel and kept current by
                    // EditPasswordViewModel.
                    var result = await UserApi.LogIn(SettingHelper.Instance.Account, SettingHelper.Instance.Password);
                    if (!result.Success)
                    {
                        LogHelper.Instance.Log($@"LoginViewModel.InitMainPage() : {result.Message}");
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("登录失败", "用户名或密码错误，请检查后重试。", "确认");
                        Xamarin.Forms.Application.Current.MainPage = new LoginPage();
                        return;
                    }

                    UserHelper.LogInUser = result.Value;
                    
                    if(!UserHelper.LogInUser.IsActive)
                    {
                        PopupHelper.ShowDialog("您的账号已被限制登录，如有疑问请联系我们", "登录失败", "确定");
                        Xamarin.Forms.Application.Current.MainPage = new LoginPage();
                        return;
                    }
                }

                // Sent with a null payload; only the "LoginSuccess" token carries meaning here.
                Messenger.Default.Send<object>(null, "LoginSuccess");
            }
            catch (Exception)
            {
                // Any failure, including a thrown forced-update error, shows the connection error
                // and falls back to LoginPage.
                await PopupHelper.ShowDialogAsync("服务器连接错误", "登录失败", "确定");
                Xamarin.Forms.Application.Current.MainPage = new LoginPage();
            }
        }

        /// <summary>
        /// Throws when the API call fails. When an update is required, it offers to open a fixed
        /// store page and then quits the application whatever the choice. It returns the API's
        /// Value.
        /// </summary>
        private async Task<bool> MustUpdate()
        {
            var apiResult = await DiaryApi.MustUpdate("Android");
            if (!apiResult.Success)
            {
                throw new Exception(apiResult.Message);
            }

            if (apiResult.Value)
            {
                if (await PopupHelper.ShowDialog("为了保证您的数据安全，请更新客户端", "更新软件", "退出", "更新"))
                {
                    await Launcher.OpenAsync(@"http://app.mi.com/details?id=com.example.diary");
                }
                Xamarin.Forms.Application.Current.Quit();
            }
            return apiResult.Value;
        }

        #region 属性
        public bool IsMenuOpened
        {
            get => _isMenuOpened;
            set => Set(ref _isMenuOpened, value);
        }
        #endregion

        #region 响应命令
        /// <summary>
        /// Closing a menu that is already closed is a no-op.
        /// </summary>
        private void CloseMenu(object obj)
        {
            if (IsMenuOpened)
            {
                IsMenuOpened = false;
            }
        }
        #endregion
    }
}
