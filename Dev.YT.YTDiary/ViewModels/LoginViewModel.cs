/*
 * Backs the login screen. The constructor picks the avatar from the saved head-image file, falling
 * back to the bundled logo, and follows "AvatarChanged" messages. LoginExecute runs these steps in
 * order: check the inputs, check for maintenance (errors ignored), check for a forced update, log
 * in, and confirm the account is active. It then persists the account, password and avatar and
 * swaps the application's MainPage to MainPage. IsLogin stays true for the whole attempt. The
 * other commands fill in the test credentials or open SignupPage, with true from SignCommand and
 * false from ForgetCommand.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Dev.Common.Android.Helpers;
using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.Views;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        public LoginViewModel()
        {
            // Field initializers run before the constructor body, so this choice replaces the logo
            // default set on _avatar.
            if (System.IO.File.Exists(SettingHelper.Instance.HeadImagePath))
            {
                Avatar = ImageSource.FromFile(SettingHelper.Instance.HeadImagePath);
            }
            else
            {
                Avatar = ImageSource.FromFile(@"logo.png");
            }

            Messenger.Default.Register<ImageSource>(this, "AvatarChanged", (ImageSource newAvatar) =>
            {
                Avatar = newAvatar;
            });
        }

        private ImageSource _avatar = ImageSource.FromFile(@"logo.png");
        public ImageSource Avatar
        {
            get => _avatar;
            set => Set(ref _avatar, value);
        }

        /// <summary>
        /// Prefilled from the saved account. Null becomes empty, so the later Account.Trim() does
        /// not throw on a fresh install.
        /// </summary>
        private string _account = string.IsNullOrEmpty(SettingHelper.Instance.Account) ? string.Empty : SettingHelper.Instance.Account;
        public string Account
        {
            get => _account;
            set => Set(ref _account, value);
        }

        private string _password = "";
        public string Password
        {
            get => _password;
            set => Set(ref _password, value);
        }

        private bool _isLogin;
        public bool IsLogin
        {
            get => _isLogin;
            set => Set(ref _isLogin, value);
        }

        private RelayCommand _login;
        public ICommand Login
        {
            get
            {
                return _login ?? (_login = new RelayCommand(async () =>
                {
                    await LoginExecute();
                }));
            }
        }

        private async Task LoginExecute()
        {
            try
            {
                // IsLogin is set before validation; the early returns below still reset it in
                // finally.
                IsLogin = true;
                //检查页面输入
                if (string.IsNullOrEmpty(Account.Trim()))
                {
                    PopupHelper.ShowError("请输入账号");
                    return;
                }

                if (string.IsNullOrEmpty(Password))
                {
                    PopupHelper.ShowError("请输入密码");
                    return;
                }

                //检查更新
                var appUpdate = CommonApi.IsUpdating(AppName.Diary);
                // Failures of the maintenance check are swallowed, so login continues if that call
                // fails. Login stops here only when the result is both successful and true, and a
                // missing message gets default text.
                try
                {
                    var updateResult = await appUpdate;
                    if (updateResult.Success && updateResult.Value)
                    {
                        if (string.IsNullOrEmpty(updateResult.Message))
                        {
                            updateResult.Message = @"详细情况请浏览 https://diary-service.example";
                        }
                        await PopupHelper.ShowDialogAsync(updateResult.Message, "服务器维护", "确定");
                        return;
                    }
                }
                catch (Exception)
                {
                }

                // A failed forced-update check is thrown to the outer catch, which shows the
                // connection-error dialog.
                var mustUpdateResult = await DiaryApi.MustUpdate("Android");
                if (!mustUpdateResult.Success)
                {
                    throw new Exception(mustUpdateResult.Message);
                }

                if (mustUpdateResult.Value)
                {
                    // The store link is the first StoreLinks entry matching the Diary app on
                    // Android. The method returns whichever button the user chooses, so login
                    // never proceeds while an update is required.
                    if (await PopupHelper.ShowDialog("为了保证您的数据安全，请更新客户端", "更新软件", "退出", "更新"))
                    {
                        await Launcher.OpenAsync(Constant.StoreLinks.Where(item => 
                        item.Item1 == AppName.Diary 
                        && item.Item2 == Dev.YT.Common.Platform.Android).First().Item3);
                    }
                    return;
                }

                // The account is trimmed but the password is sent exactly as typed.
                var result = await UserApi.LogIn(Account.Trim(), Password);
                if (!result.Success)
                {
                    LogHelper.Instance.Log($@"LoginViewModel.LoginExecute() : {result.Message}");
                    PopupHelper.ShowDialog("用户名或密码错误，请检查后重试", "登录失败", "确定");
                    return;
                }

                // LogInUser is assigned before the active check, so it remains set even when the
                // account is rejected below.
                UserHelper.LogInUser = result.Value;
                
                if(!UserHelper.LogInUser.IsActive)
                {
                    PopupHelper.ShowDialog("您的账号已被限制登录，如有疑问请联系我们", "登录失败", "确定");
                    return;
                }
                // Credentials are persisted only after a successful login of an active account.
                // MainPageViewModel.InitMainPage reads these values for automatic login.
                SettingHelper.Instance.Account = Account.Trim();
                SettingHelper.Instance.Password = Password;
                SettingHelper.Instance.SetAvatar(UserHelper.LogInUser.HeadImage);

                // The factory creates a new MemoryStream over the head-image bytes each time it is
                // called, so the image can be loaded more than once.
                Avatar = ImageSource.FromStream(() =>
                    {
                        return new System.IO.MemoryStream(UserHelper.LogInUser.HeadImage);
                    });

                // LogInUser is already set at this point, so MainPageViewModel.InitMainPage skips
                // its own login checks.
                Xamarin.Forms.Application.Current.MainPage = new MainPage();

            }
            catch (Exception)
            {
                PopupHelper.ShowDialog("服务器连接错误", "登录失败", "确定");
            }
            finally
            {
                IsLogin = false;
            }
        }

        private RelayCommand _useTestUser;
        public ICommand UseTestUser
        {
            get
            {
                return _useTestUser ?? (_useTestUser = new RelayCommand(() =>
                {
                    // The test user's Email field fills the Account box, and the password is also
                    // shown in a toast.
                    Account = UserHelper.TestUser.Email;
                    Password = UserHelper.TestUser.Password;
                    PopupHelper.ShowToast("密码：" + UserHelper.TestUser.Password);
                }));
            }
        }

        private RelayCommand _signCommand;
        public ICommand SignCommand
        {
            get
            {
                return _signCommand ?? (_signCommand = new RelayCommand(() =>
                    {
                       App.CurrentPage.Navigation.PushModalAsync(new SignupPage(true));
                    }));
            }
        }

        private RelayCommand _forgetCommand;
        public ICommand ForgetCommand
        {
            get
            {
                return _forgetCommand ?? (_forgetCommand = new RelayCommand(() =>
                    {
                        // A non-empty account is handed to the shared Signup view model from
                        // App.Locator before SignupPage opens with false.
                        if (!string.IsNullOrEmpty(Account))
                        {
                            App.Locator.Signup.Account = Account;
                        }
                        App.CurrentPage.Navigation.PushModalAsync(new SignupPage(false));
                    }));
            }
        }
    }
}
