/*
 * Keeps the side menu's account label and avatar current and opens pages from the menu. The
 * constructor subscribes to three messenger tokens. "LoginSuccess" reloads both values from the
 * logged-in user and saved settings, while "UserNameChanged" and "AvatarChanged" carry the new
 * value directly. Each menu command first sends "CloseMenu", then pushes its page only when that
 * page type is not already on top of the navigation stack. The user-info and diaries-connection
 * commands need a logged-in user; About does not.
 */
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
    public class MenuPageViewModel : ViewModelBase {
        /// <summary>
        /// Stays empty until a "LoginSuccess" or "UserNameChanged" message arrives.
        /// </summary>
        private string _account = "";
        private ImageSource _avatar = ImageSource.FromFile("logo.png");

        public MenuPageViewModel() {
            // The payload of "LoginSuccess" is ignored; everything is re-read from UserHelper and
            // SettingHelper.
            Messenger.Default.Register<object>(this, "LoginSuccess", LoginSuccess);
            Messenger.Default.Register<string>(this, "UserNameChanged", newUserName => Account = newUserName);
            Messenger.Default.Register<ImageSource>(this, "AvatarChanged", newAvatar => Avatar = newAvatar);
        }

        private void LoginSuccess(object obj) {
            // A user with no user name falls back to the saved account; for example, UserName ""
            // shows the stored email or phone number instead.
            Account = string.IsNullOrEmpty(UserHelper.LogInUser.UserName) ? SettingHelper.Instance.Account : UserHelper.LogInUser.UserName;
            // A head image path whose file is gone falls back to the bundled logo, so the avatar
            // is never left pointing at a missing file.
            if (File.Exists(SettingHelper.Instance.HeadImagePath)) {
                Avatar = ImageSource.FromFile(SettingHelper.Instance.HeadImagePath);
            }
            else {
                Avatar = ImageSource.FromFile("logo.png");
            }
        }

        public string Account {
            get { return _account; }
            set {
                Set(ref _account, value);
            }
        }

        public ImageSource Avatar {
            get { return _avatar; }
            set {
                Set(ref _avatar, value);
            }
        }

        private RelayCommand _userInfoCommand;
        public ICommand UserInfoCommand {
            get {
                // The command is created on the first get and the same instance is returned
                // afterwards.
                if (_userInfoCommand == null) {
                    _userInfoCommand = new RelayCommand(() => {
                        // Tapping does nothing while no user is logged in, and the menu stays
                        // open.
                        if (UserHelper.LogInUser == null) {
                            return;
                        }
                        Messenger.Default.Send<object>(null, "CloseMenu");
                        // The last element of the navigation stack is the page currently shown.
                        Page currentPage = App.CurrentPage.Navigation.NavigationStack[App.CurrentPage.Navigation.NavigationStack.Count - 1];
                        // Only the top page is compared, so a UserInfo deeper in the stack does
                        // not stop a new one being pushed.
                        if (currentPage.GetType() != typeof(UserInfo)) {
                            // PushAsync is not awaited, so the command returns before the
                            // navigation finishes.
                            App.CurrentPage.Navigation.PushAsync(new UserInfo());
                        }
                    });
                }
                return _userInfoCommand;
            }
        }

        private RelayCommand _diariesConnectionCommand;
        public ICommand DiariesConnectionCommand {
            get {
                if (_diariesConnectionCommand == null) {
                    _diariesConnectionCommand = new RelayCommand(() => {
                        if (UserHelper.LogInUser == null) {
                            return;
                        }
                        Messenger.Default.Send<object>(null, "CloseMenu");
                        Page currentPage = App.CurrentPage.Navigation.NavigationStack[App.CurrentPage.Navigation.NavigationStack.Count - 1];
                        if (currentPage.GetType() != typeof(DiariesConnection)) {
                            App.CurrentPage.Navigation.PushAsync(new DiariesConnection());
                        }
                    });
                }
                return _diariesConnectionCommand;
            }
        }

        private RelayCommand _aboutCommand;
        public ICommand AboutCommand {
            get {
                if (_aboutCommand == null) {
                    _aboutCommand = new RelayCommand(() => {
                        // There is no login check here, so About opens even before anyone has
                        // logged in.
                        Messenger.Default.Send<object>(null, "CloseMenu");
                        Page currentPage = App.CurrentPage.Navigation.NavigationStack[App.CurrentPage.Navigation.NavigationStack.Count - 1];
                        if (currentPage.GetType() != typeof(AboutPage)) {
                            App.CurrentPage.Navigation.PushAsync(new AboutPage());
                        }
                    });
                }
                return _aboutCommand;
            }
        }
    }
}
