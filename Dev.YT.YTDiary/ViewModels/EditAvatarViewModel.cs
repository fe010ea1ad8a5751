/*
 * Lets the user pick and crop a new avatar, uploads it, and updates the local copies once the
 * server accepts it. ChangeAvatar opens a square oval cropper, and its success callback hands the
 * cropped file to EditAvatarSuccess. That method reads the file, converts it with
 * ImageHelper.GetHeadImage and uploads it. It then updates the logged-in user, the stored avatar
 * and the shown image, and broadcasts "AvatarChanged" to other view models.
 */
using Dev.Common.Android.Helpers;
using Dev.YT.Common;
using Dev.YT.YTDiary.Helpers;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Stormlion.ImageCropper;
using Dev.YT.Common.Api;

namespace Dev.YT.YTDiary.ViewModels
{
    /// <summary>
    /// 更换头像，但不要原来的了，不担心oom
    /// </summary>
    public class EditAvatarViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private bool _isBusy;
        public bool IsBusy { get => _isBusy; set => Set(ref _isBusy, value); }

        private ImageSource _avatar = ImageSource.FromFile("logo.png");
        public ImageSource Avatar { get => _avatar; set => Set(ref _avatar, value); }

        public EditAvatarViewModel()
        {
            // Shows the avatar saved on disk when that file exists, and the bundled logo
            // otherwise.
            if (File.Exists(SettingHelper.Instance.HeadImagePath))
            {
                Avatar = ImageSource.FromFile(SettingHelper.Instance.HeadImagePath);
            }
            else
            {
                Avatar = ImageSource.FromFile("logo.png");
            }
        }

        private RelayCommand _changeAvatar;

        public ICommand ChangeAvatar => _changeAvatar ?? (_changeAvatar = new RelayCommand(() =>
        {
            new ImageCropper()
            {
                AspectRatioX = 1,
                AspectRatioY = 1,
                CropShape = ImageCropper.CropShapeType.Oval,
                PageTitle = "裁剪头像",
                PhotoLibraryTitle = "从相册获取",
                TakePhotoTitle = "拍照",
                SelectSourceTitle = "选择照片",
                Success = async (file) =>
                {
                    await EditAvatarSuccess(file);
                },
                Faiure = () =>
                {

                },
            }.Show(App.CurrentPage);
        }));

        /// <summary>
        /// 返回的是一个缓存路径，保持使用完后，或重启应用后不再使用
        /// </summary>
        private async Task EditAvatarSuccess(string imageFile)
        {
            PopupHelper.ShowToast("正在上传");

            try
            {
                byte[] bytes = null;

                // Reads the whole cropped file into memory before converting it.
                using (var fs = File.OpenRead(imageFile))
                {
                    bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                }

                bytes = await ImageHelper.GetHeadImage(bytes);
                // A null or empty conversion result counts as a bad or oversized image, and
                // nothing is uploaded.
                if (bytes == null || bytes.Length == 0)
                {
                    await App.CurrentPage.DisplayAlert("更换失败", "图片格式错误或图片过大。", "关闭");
                    return;
                }


                var changed = await UserApi.ChangeHeadImage(bytes);
                if (!changed)
                {
                    // A rejected upload goes to the catch, so the user sees a server error and no
                    // local state changes.
                    throw new Exception();
                }

                // Local copies change only after the upload has succeeded.
                UserHelper.LogInUser.HeadImage = bytes;
                SettingHelper.Instance.SetAvatar(bytes);
                // Shows the cropped file itself, not the converted bytes that were uploaded.
                Avatar = ImageSource.FromFile(imageFile);
                Messenger.Default.Send<ImageSource>(Avatar, "AvatarChanged");
                PopupHelper.ShowSuccess("完成");
            }
            catch
            {
                // Any exception, including a file read error, ends here without being logged.
                await App.CurrentPage.DisplayAlert("上传失败", "服务器连接错误", "关闭");
            }
        }
    }
}
