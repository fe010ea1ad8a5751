/*
 * Changes the logged-in user's email in two steps. SendCode checks the password and the new
 * address, makes sure no account already uses that address, asks the server to email a code, and
 * starts a 60-second resend countdown. It also records the address the code was sent to. Finish
 * accepts the change only if the address is unchanged since then and the code is six digits. It
 * then calls the server, updates the in-memory user and, when the saved login account is an email,
 * that account too, and broadcasts "EmailChanged". IsBusy keeps the two commands from running
 * requests at once.
 */
using Dev.YT.Common;
using Dev.YT.Common.Api;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;
using System.Timers;
using Dev.Common.Android.Helpers;
using Dev.YT.YTDiary.Views;
using Dev.YT.YTDiary.Helpers;

namespace Dev.YT.YTDiary.ViewModels
{
    public class EditEmailViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Falls back to a placeholder when the user has no name, and is kept current through the
        /// "UserNameChanged" message registered in the constructor.
        /// </summary>
        private string _userName = string.IsNullOrEmpty(UserHelper.LogInUser.UserName) ? "无" : UserHelper.LogInUser.UserName;
        public string UserName { get => _userName; set => Set(ref _userName, value); }

        private string _inputPassword = "";
        public string InputPassword { get => _inputPassword; set => Set(ref _inputPassword, value); }

        private string _newEmail = "";
        public string NewEmail { get => _newEmail; set => Set(ref _newEmail, value); }

        /// <summary>
        /// 报的验证码对应账号
        /// </summary>
        private string _acceptEmail;

        private string _inputCode = "";

        public string InputCode { get => _inputCode; set => Set(ref _inputCode, value); }

        private int _timeSecond;

        /// <summary>
        /// Seconds left before another code may be requested; 0 means sending is allowed.
        /// </summary>
        public int TimeSecond { get => _timeSecond; set => Set(ref _timeSecond, value); }

        private bool _isBusy;

        public bool IsBusy { get => _isBusy; set => Set(ref _isBusy, value); }

        public EditEmailViewModel()
        {
            Messenger.Default.Register<string>(this, "UserNameChanged", (newUserName) =>
            {
                UserName = newUserName;
            });
        }


        private RelayCommand _sendCode;
        public ICommand SendCode => _sendCode ?? (_sendCode = new RelayCommand(async () =>
        {
            // A running countdown blocks resending.
            if (TimeSecond > 0)
            {
                return;
            }

            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                if (UserHelper.IsTestUser(-1))
                {
                    await Application.Current.MainPage.DisplayAlert("发送失败", "不能修改测试账号的邮箱", "确定");
                    return;
                }

                if (NewEmail.Trim() == UserHelper.LogInUser.Email)
                {
                    await Application.Current.MainPage.DisplayAlert("发送失败", "新邮箱不能和原邮箱相同", "确定");
                    return;
                }

                // The password is checked locally against the logged-in user's stored password,
                // before any network call.
                if (InputPassword != UserHelper.LogInUser.Password)
                {
                    await Application.Current.MainPage.DisplayAlert("发送失败", "密码错误，请检查后重试", "确定");
                    return;
                }

                if (!UserHelper.IsEmail(NewEmail.Trim()))
                {
                    await Application.Current.MainPage.DisplayAlert("发送失败", "邮件地址格式不正确", "确定");
                    return;
                }

                // Recorded as typed and before the server checks run; Finish compares the
                // untrimmed field with this value.
                _acceptEmail = NewEmail;

                var existUser = await UserApi.ExistUser(NewEmail.Trim());
                if (!existUser.Success)
                {
                    throw new Exception(existUser.Message);
                }

                // An address that is already registered cannot be taken, but the user may switch
                // to the login page with that address filled in, which replaces the whole main
                // page.
                if (existUser.Value)
                {
                    var login = await Application.Current.MainPage.DisplayAlert("发送失败", "该邮箱已注册，是否登录该账号？", "确定", "取消");
                    if (login)
                    {
                        Application.Current.MainPage = new LoginPage(NewEmail.Trim());
                    }

                    return;
                }

                var result = await UserApi.SendCaptchaEmail(NewEmail.Trim());
                if (!result.Success)
                {
                    throw new Exception(result.Message);
                }

                await Application.Current.MainPage.DisplayAlert("发送成功", "如果没收到邮件，请检查垃圾箱", "确定");

                // The countdown starts only after the send succeeds. Each System.Timers tick hands
                // on to the main thread, which decrements TimeSecond once a second from 60 and
                // stops at 0.
                var timer = new Timer()
                {
                    Enabled = true,
                    Interval = 1000
                };
                timer.Elapsed += (sender, e) => Device.BeginInvokeOnMainThread(() =>
                {
                    if (TimeSecond <= 0)
                    {
                        timer.Stop();
                        return;
                    }

                    TimeSecond--;
                });
                TimeSecond = 60;
                timer.Start();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(ex, "SendCode");

                await Application.Current.MainPage.DisplayAlert("发送失败", "发送验证码失败，请检查网络设置", "确定");

                // Resets the countdown so the user can retry at once.
                TimeSecond = 0;
            }
            finally
            {
                IsBusy = false;
            }
        }));

        private RelayCommand _finish;
        public ICommand Finish => _finish ?? (_finish = new RelayCommand(async () =>
        {
            if (string.IsNullOrEmpty(NewEmail.Trim()))
            {
                await Application.Current.MainPage.DisplayAlert("修改失败", "请输入邮箱", "确定");
                return;
            }

            // No code has been requested by this instance yet.
            if (string.IsNullOrEmpty(_acceptEmail))
            {
                await Application.Current.MainPage.DisplayAlert("修改失败", "验证码错误", "确定");
                return;
            }

            // Editing the address after sending invalidates the code, because it was issued for
            // the earlier address.
            if (NewEmail != _acceptEmail)
            {
                await Application.Current.MainPage.DisplayAlert("修改失败", $"邮箱已从{_acceptEmail}改为{NewEmail.Trim()}，请重新发送验证码。", "确定");
                return;
            }

            if (string.IsNullOrEmpty(InputCode))
            {
                await Application.Current.MainPage.DisplayAlert("修改失败", "请输入验证码", "确定");
                return;
            }

            // Exactly six digits: the length check and the digits-only pattern together accept
            // "123456" but reject "12345a" and "1234567".
            if (InputCode.Length != 6 || !Regex.IsMatch(InputCode, @"^\d*$"))
            {
                await Application.Current.MainPage.DisplayAlert("修改失败", "验证码格式不正确", "确定");
                return;
            }

            // Busy is checked only after the local checks, so validation messages still appear
            // while a request is running.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var result = await UserApi.ChangeEmail(InputCode.Trim(), NewEmail.Trim());
                if (result.Success)
                {
                    UserHelper.LogInUser.Email = NewEmail.Trim();
                    // The saved login account is replaced only when it is an email; a phone-number
                    // login stays as it is.
                    if (UserHelper.IsEmail(SettingHelper.Instance.Account))
                    {
                        SettingHelper.Instance.Account = NewEmail.Trim();
                    }

                    Messenger.Default.Send(NewEmail.Trim(), "EmailChanged");

                    // Leaves the page first, then clears the password, code and address fields.
                    await App.CurrentPage.Navigation.PopAsync();

                    InputPassword = InputCode = NewEmail = string.Empty;

                    return;
                }

                // -4 means a wrong code and -3 an address that is already registered; any other
                // code gets a generic message.
                switch (result.Code)
                {
                    case -4:
                        await Application.Current.MainPage.DisplayAlert("修改失败", "验证码不正确", "确定");
                        break;
                    case -3:
                        await Application.Current.MainPage.DisplayAlert("修改失败", "该账号已注册", "确定");
                        break;
                    default:
                        await Application.Current.MainPage.DisplayAlert("修改失败", "如果反复出现该提醒，请联系我们以改进", "确定");
                        break;
                }
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("修改失败", "服务器连接错误", "确定");
            }
            finally
            {
                IsBusy = false;
            }
        }));
    }
}
