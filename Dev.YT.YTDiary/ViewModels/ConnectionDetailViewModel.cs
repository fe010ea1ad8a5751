/*
 * Shows the partner's name and avatar for a diary connection and lets the user end that
 * connection. Load fills the profile once per instance. CloseCommand asks for confirmation and
 * deletes the connection on the server. It then sends the "CloseDiariesConnection" message, which
 * DiariesConnectionViewModel uses to reset its state, and leaves the page.
 */
using Dev.Common.Android.Helpers;
using Dev.YT.Common.Api;
using Dev.YT.Common.Models;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.ViewModels
{
    public class ConnectionDetailViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _userName = string.Empty;
        /// <summary>
        /// 对方用户名
        /// </summary>
        public string UserName { get => _userName; set => Set(ref _userName, value); }

        private ImageSource _avatar = ImageSource.FromFile("logo.png");
        public ImageSource Avatar { get => _avatar; set => Set(ref _avatar, value); }

        public async void Load(int anotherID)
        {
            // A non-empty UserName means an earlier call already loaded the profile, so repeat
            // calls skip the network.
            if (!string.IsNullOrEmpty(UserName))
            {
                return;
            }

            try
            {
                User user = await UserApi.GetUserLite(anotherID);
                if (user == null)
                {
                    // A null user takes the same path as a network error: it is logged, a dialog
                    // is shown, and the default logo stays.
                    throw new Exception("user=null");
                }

                UserName = user.UserName;
                if (user.HeadImage != null && user.HeadImage.Length != 0)
                {
                    // The factory builds a new MemoryStream over the bytes each time the image
                    // source opens it; a missing or empty array keeps the logo.
                    Avatar = ImageSource.FromStream(() => new MemoryStream(user.HeadImage));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(ex, "ConnectionDetailViewModel.Load");
                PopupHelper.ShowDialog("网络连接错误", "获取失败", "确定");
            }
        }

        private RelayCommand _closeCommand;
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(async () =>
        {
            var conf = await PopupHelper.ShowDialog("关闭该选项后，除关闭“平行时空”入口外，还会关闭互相查看权限。如重新打开，需重新邀请。确认关闭？", "关闭平行时空", "取消", "确认");
            // Cancelling the confirmation leaves the connection untouched.
            if (!conf)
            {
                return;
            }

            try
            {
                var result = await Common.DiaryApi.DeleteDiaryConnection();
                if (!result.Success)
                {
                    throw new Exception(result.Message);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(ex, "CloseCommand");
                PopupHelper.ShowDialog("服务器连接错误", "关闭失败", "确定");
                // On failure the page stays open and no close message is sent.
                return;
            }

            // The message goes out before the page is left; the receiver clears its list and
            // returns to the unconnected state.
            Messenger.Default.Send<object>(null, "CloseDiariesConnection");
            await App.CurrentPage.Navigation.PopAsync();
        }));
    }
}
