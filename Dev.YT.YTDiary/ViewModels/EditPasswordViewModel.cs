/*
 * Backs the change-password screen. Finish checks the input against the logged-in user cached in
 * UserHelper and calls UserApi.ChangePassword only when the new password differs from the current
 * one. On success it updates both the in-memory user and the persisted setting, then pops the
 * page. The constructor subscribes to "UserNameChanged" messages so the displayed name follows
 * renames made elsewhere.
 */
using System;
using System.Windows.Input;

using Dev.Common.Android.Helpers;
using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.Views;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Messaging;


using Stormlion.ImageCropper;

using Xamarin.Forms;

namespace Dev.YT.YTDiary.ViewModels
{
    public class EditPasswordViewModel : ViewModelBase
    {
        //Common
        private bool _isBusy;
        /// <summary>
        /// Lets Finish refuse re-entry while an awaited call is still running; every exit path of
        /// Finish resets it in the finally block.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        //UserName ViewModel
        private string _userName = string.IsNullOrEmpty(UserHelper.LogInUser.UserName) ? "无" : UserHelper.LogInUser.UserName;
        public string UserName
        {
            get => _userName;
            set => Set(ref _userName, value);
        }

        private string _oldPassword = string.Empty;
        public string OldPassword
        {
            get => _oldPassword;
            set => Set(ref _oldPassword, value);
        }

        private string _newPassword = string.Empty;
        public string NewPassword
        {
            get => _newPassword;
            set => Set(ref _newPassword, value);
        }

        private bool _showPassword;
        /// <summary>
        /// Flipped by ShowPWCommand; nothing else in this class reads it.
        /// </summary>
        public bool ShowPassword
        {
            get => _showPassword;
            set => Set(ref _showPassword, value);
        }

        private RelayCommand _showPWCommand;
        public ICommand ShowPWCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _showPWCommand ?? (_showPWCommand = new RelayCommand(
                    () => { ShowPassword = !ShowPassword; }));
            }
        }

        private RelayCommand _finish;
        public ICommand Finish
        {
            get
            {
                return _finish ?? (_finish = new RelayCommand(async () =>
                {
                    // A second tap during an awaited dialog or API call sees IsBusy true and
                    // returns without doing anything.
                    if (IsBusy)
                    {
                        return;
                    }
                    IsBusy = true;
                    try
                    {
                        // The early returns here and below sit inside the try, so the finally
                        // block still clears IsBusy.
                        if (UserHelper.IsTestUser())
                        {
                            PopupHelper.ShowToast("不能修改测试账号的密码");
                            return;
                        }

                        // The old password is compared locally against the cached
                        // LogInUser.Password; the server is not called for this check.
                        if (OldPassword != UserHelper.LogInUser.Password)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "原密码错误，请检查后重试。", "关闭");
                            return;
                        }

                        // A five-character password such as "12345" is rejected, while a
                        // six-character one passes.
                        if (NewPassword.Length < 6)
                        {
                            PopupHelper.ShowToast("密码最小长度为6");
                            return;
                        }

                        // If the new password equals the current one, the API call is skipped and
                        // the page simply closes as if the change succeeded.
                        if (NewPassword != UserHelper.LogInUser.Password)
                        {
                            bool result = await UserApi.ChangePassword(NewPassword);
                            if (!result)
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "如果反复出现该提醒，请联系我们以改进。", "关闭");
                                return;
                            }
                            // Both copies must change. MainPageViewModel.InitMainPage logs in
                            // automatically with SettingHelper.Instance.Password, so a stale
                            // stored value would fail that login.
                            UserHelper.LogInUser.Password = NewPassword;
                            SettingHelper.Instance.Password = NewPassword;
                        }

                        await App.CurrentPage.Navigation.PopAsync();
                        // Clears the fields after navigation, so this instance holds no passwords
                        // afterwards.
                        OldPassword = NewPassword = string.Empty;
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including one from navigation, produces the same
                        // connection-error alert, and the exception is logged.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "服务器连接错误。", "关闭");
                        LogHelper.Instance.Log(ex, "编辑密码错误");
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }));
            }
        }

        public EditPasswordViewModel()
        {
            // EditUserNameViewModel sends this token after a successful rename.
            Messenger.Default.Register<string>(this, "UserNameChanged", (string newUserName) =>
            {
                UserName = newUserName;
            });
        }
    }
}
