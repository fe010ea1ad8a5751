/*
 * Backs the user information page. Name, email and phone number are copied from
 * UserHelper.LogInUser when the view model is created, with placeholder text for empty values, and
 * the avatar comes from the saved head image or the bundled logo. Later edits arrive through
 * messenger tokens, including "UserNameChanged" and "AvatarChanged", which MenuPageViewModel also
 * handles, so one message updates both views. The commands open the edit pages and handle logout.
 */
using System;
using System.IO;
using System.Windows.Input;
using Dev.YT.Common;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.ViewModels {
    public class UserInfoViewModel : ViewModelBase{
        private ImageSource _avatar = ImageSource.FromFile("logo.png");
        /// <summary>
        /// These initializers run before the constructor and read UserHelper.LogInUser directly, so
        /// the view model can only be created while a user is logged in. An empty name shows "无";
        /// an empty email or phone number shows "未绑定".
        /// </summary>
        private string _userName = string.IsNullOrEmpty(UserHelper.LogInUser.UserName) ? "无" : UserHelper.LogInUser.UserName;
        private string _email = string.IsNullOrEmpty(UserHelper.LogInUser.Email) ? "未绑定" : UserHelper.LogInUser.Email;
        private string _phoneNumber = string.IsNullOrEmpty(UserHelper.LogInUser.PhoneNumber) ? "未绑定" : UserHelper.LogInUser.PhoneNumber;
        public UserInfoViewModel() {
            // Uses the same head-image-or-logo fallback as the menu.
            if (File.Exists(SettingHelper.Instance.HeadImagePath)) {
                Avatar = ImageSource.FromFile(SettingHelper.Instance.HeadImagePath);
            } else {
                Avatar = ImageSource.FromFile("logo.png");
            }

            // Values sent under these tokens replace the displayed text as is; the placeholders
            // are applied only at construction.
            Messenger.Default.Register<string>(this, "UserNameChanged", newUserName => UserName = newUserName);
            Messenger.Default.Register<string>(this, "EmailChanged", newEmail => Email = newEmail);
            Messenger.Default.Register<string>(this, "PhoneNumberChanged", newPhone => PhoneNumber = newPhone);
            Messenger.Default.Register<ImageSource>(this, "AvatarChanged", newAvatar => Avatar = newAvatar);
        }

        public ImageSource Avatar {
            get { return _avatar; }
            set {
                Set(ref _avatar, value);
            }
        }

        public string UserName {
            get { return _userName; }
            set {
                Set(ref _userName, value);
            }
        }

        public string Email {
            get { return _email; }
            set {
                Set(ref _email, value);
            }
        }

        public string PhoneNumber {
            get { return _phoneNumber; }
            set {
                Set(ref _phoneNumber, value);
            }
        }

        private RelayCommand _logout;
        public ICommand Logout {
            get {
                if (_logout == null) {
                    _logout = new RelayCommand(async () => {
                        // DisplayAlert returns true only when the confirm button is pressed;
                        // cancel leaves everything as it was.
                        bool result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                                "注销", "确认注销登录当前账号？",
                                "确认", "取消");
                        if (result) {
                            // The locator is reset before the user is cleared and the login page
                            // is shown.
                            ViewModelLocator.Unregister();
                            ViewModelLocator.Register();
                            UserHelper.LogInUser = null;
                            // Only the saved password is removed; the saved account setting is
                            // left in place.
                            SettingHelper.Instance.Password = null;

                            // Replacing the root page drops the whole current navigation stack.
                            Xamarin.Forms.Application.Current.MainPage = new LoginPage(null, null);
                        }
                    });
                }
                return _logout;
            }
        }

        private RelayCommand _editUserName;
        public ICommand EditUserName {
            get {
                if (_editUserName == null) {
                    _editUserName = new RelayCommand(() => {
                        // Unlike the menu commands, there is no check of the top page, so each tap
                        // pushes another page.
                        App.CurrentPage.Navigation.PushAsync(new EditUserName());
                    });
                }
                return _editUserName;
            }
        }

        private RelayCommand _editEmail;
        public ICommand EditEmail {
            get {
                if (_editEmail == null) {
                    _editEmail = new RelayCommand(() => {
                        App.CurrentPage.Navigation.PushAsync(new EditEmail());
                    });
                }
                return _editEmail;
            }
        }

        private RelayCommand _editPhoneNumber;
        public ICommand EditPhoneNumber {
            get {
                if (_editPhoneNumber == null) {
                    _editPhoneNumber = new RelayCommand(() => {
                        App.CurrentPage.Navigation.PushAsync(new EditPhoneNumber());
                    });
                }
                return _editPhoneNumber;
            }
        }

        private RelayCommand _editPassword;
        public ICommand EditPassword {
            get {
                if (_editPassword == null) {
                    _editPassword = new RelayCommand(() => {
                        App.CurrentPage.Navigation.PushAsync(new EditPassword());
                    });
                }
                return _editPassword;
            }
        }

        private RelayCommand _editAvatar;
        public ICommand EditAvatar {
            get {
                if (_editAvatar == null) {
                    _editAvatar = new RelayCommand(() => {
                        // The avatar editor is opened modally, while the other edit pages are
                        // pushed onto the stack.
                        App.CurrentPage.Navigation.PushModalAsync(new EditAvatar());
                    });
                }
                return _editAvatar;
            }
        }
    }
}
