/*
 * Backs the rename screen. Finish rejects blank names and calls UserApi.ChangeUserName only when
 * the trimmed name differs from the current one. After a successful change it updates LogInUser
 * and OldUserName and broadcasts "UserNameChanged", the message that EditPasswordViewModel and
 * EditPhoneNumberViewModel subscribe to.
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
    public class EditUserNameViewModel : ViewModelBase
    {
        #region 编辑用户名
        /// <summary>
        /// Field initializers read UserHelper.LogInUser.UserName when the view model is
        /// constructed, so LogInUser must already be set at that point. A null or empty name
        /// becomes "".
        /// </summary>
        private string _newUserName = string.IsNullOrEmpty(UserHelper.LogInUser.UserName) ? "" : UserHelper.LogInUser.UserName;
        public string NewUserName
        {
            get => _newUserName;
            set => Set(ref _newUserName, value);
        }

        private string _oldUserName = string.IsNullOrEmpty(UserHelper.LogInUser.UserName) ? "" : UserHelper.LogInUser.UserName;

        public string OldUserName
        {
            get => _oldUserName;
            set => Set(ref _oldUserName, value);
        }


        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }
        #endregion
        #region 完成
        private RelayCommand _finish;
        public ICommand Finish
        {
            get
            {
                return _finish ?? (_finish = new RelayCommand(async () =>
                {
                    // Whitespace-only input counts as blank. This check runs before the busy
                    // guard.
                    if (string.IsNullOrWhiteSpace(NewUserName))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "没有输入昵称，请重新填写", "确定");
                        return;
                    }

                    if (IsBusy)
                        return;

                    IsBusy = true;
                    try
                    {
                        // An unchanged name, compared after trimming, skips the API call and just
                        // closes the page.
                        if (NewUserName.Trim() != UserHelper.LogInUser.UserName)
                        {
                            bool result = await UserApi.ChangeUserName(NewUserName.Trim());
                            if (!result)
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "如果反复出现该提醒，请联系我们以改进。", "关闭");
                                return;
                            }
                            // The chained assignment stores the same trimmed name in the cached
                            // user and in OldUserName.
                            UserHelper.LogInUser.UserName = OldUserName = NewUserName.Trim();

                            Messenger.Default.Send(NewUserName.Trim(), "UserNameChanged");
                        }
                        
                        await App.CurrentPage.Navigation.PopAsync();
                    }
                    catch (Exception ex)
                    {
                        // Failures are only logged: no alert is shown, and the page stays open
                        // because PopAsync is not reached.
                        LogHelper.Instance.Log(ex, "编辑用户名错误");
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }));
            }
        }
        #endregion
    }
}
