/*
 * One view model drives two flows: account signup when IsSignup is true, and a forgot-password
 * reset when it is false. SendCode runs Send, which validates the account as an email or phone
 * number and asks the server whether it exists. The mode then decides whether to offer a login,
 * send a captcha or refuse. SendCaptcha records the account the code went to in _acceptAccount and
 * starts a 60-second resend cooldown in TimeSecond. FinishCommand runs Finish, which checks the
 * form in IsLegal, including that the account still matches _acceptAccount, then calls Signup or
 * ChangePassword. IsBusy is shared by both paths so that a send and a finish cannot overlap.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Dev.Common.Android.Helpers;
using Dev.Common.Models;
using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.YTDiary.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Essentials;

namespace Dev.YT.YTDiary.ViewModels {
    public class SignupViewModel : ViewModelBase {
        private string _account = string.Empty;
        private string _password = string.Empty;
        private string _code = "";
        private string _recommend = string.Empty;
        /// <summary>
        /// Stays null until a captcha has been sent, so IsLegal rejects Finish until the user has
        /// sent a code to the current account.
        /// </summary>
        private string _acceptAccount;
        public bool _isSignup;
        private bool _isBusy;
        private bool _haveSendCode;
        /// <summary>
        /// Seconds left before another code may be sent; any value above 0 blocks Send.
        /// </summary>
        private int _timeSecond;
        private bool _showPassword;
        public SignupViewModel() {

        }

        /// <summary>
        /// True selects signup; false selects the forgot-password flow, which changes validation,
        /// branching and messages throughout.
        /// </summary>
        public bool IsSignup {
            get { return _isSignup; }
            set {
                Set(ref _isSignup, value);
            }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                Set(ref _isBusy, value);
            }
        }

        public string Account {
            get { return _account; }
            set {
                Set(ref _account, value);
            }
        }

        /// <summary>
        /// Set only in SendCaptcha and never reset here, so once true it stays true for this
        /// instance.
        /// </summary>
        public bool HaveSendCode {
            get { return _haveSendCode; }
            set {
                Set(ref _haveSendCode, value);
            }
        }

        public string Password {
            get { return _password; }
            set {
                Set(ref _password, value);
            }
        }

        public string Code {
            get { return _code; }
            set {
                Set(ref _code, value);
            }
        }

        public int TimeSecond {
            get { return _timeSecond; }
            set {
                Set(ref _timeSecond, value);
            }
        }

        public string Recommend {
            get { return _recommend; }
            set {
                Set(ref _recommend, value);
            }
        }

        public bool ShowPassword {
            get { return _showPassword; }
            set {
                Set(ref _showPassword, value);
            }
        }

        private RelayCommand _changeShowPassword;
        public ICommand ChangeShowPassword {
            get {
                if (_changeShowPassword == null) {
                    _changeShowPassword = new RelayCommand(() => {
                        ShowPassword = !ShowPassword;
                    

                    });
                }
                return _changeShowPassword;
            }
        }

        private RelayCommand _sendCode;
        public ICommand SendCode {
            get {
                if (_sendCode == null) {
                    _sendCode = new RelayCommand(async () => {
                        await Send();
                    });
                }
                return _sendCode;
            }
        }

        private async Task Send() {
            // While the cooldown runs, for example TimeSecond 37, a tap returns silently with no
            // message.
            if (TimeSecond > 0) {
                return;
            }
            if (IsBusy) {
                return;
            }
            // Both checks use the trimmed account, and the account must pass at least one of them.
            bool isEmail = UserHelper.IsEmail(Account.Trim());
            bool isPhone = UserHelper.IsPhoneNumber(Account.Trim());
            if (!isEmail && !isPhone) {
                PopupHelper.ShowToast("账号格式不正确");
                return;
            }
            // In reset mode, test accounts are refused before any network call.
            if (!IsSignup && UserHelper.IsTestUser(Account.Trim())) {
                PopupHelper.ShowDialog("不能修改测试账号密码", "发送失败", "确定");
                return;
            }
            IsBusy = true;
            try {
                // A failed API result is turned into an exception so that the catch below shows
                // the single connection-error dialog.
                ApiResult<bool> existUserResult = await UserApi.ExistUser(Account.Trim());
                if (!existUserResult.Success) {
                    throw new Exception(existUserResult.Message);
                }
                // Existing account in signup mode offers a login instead; existing account in
                // reset mode gets a code. A missing account in signup mode gets a code; a missing
                // account in reset mode is refused.
                if (existUserResult.Value) {
                    if (IsSignup) {
                        //提示是否登录该账号
                        await ExistUser(isEmail);
                        return;
                    } else {
                        //发送
                        await SendCaptcha(isEmail);
                    }
                }
                else {
                    if (IsSignup) {
                        await SendCaptcha(isEmail);
                    }
                    else {
                        //提示该账号不存在
                        PopupHelper.ShowDialog("不存在该账号", "发送失败", "确定");
                        return;
                    }
                }
            }
            catch (Exception ex) {
                LogHelper.Instance.Log(ex, "Send");
                PopupHelper.ShowDialog("发送验证码失败，服务器连接错误", "发送失败", "确定");
                // Clears the countdown so the user can retry at once after a failure.
                TimeSecond = 0;
            }
            finally {
                // Runs on every exit path, including the early returns inside the try, so IsBusy
                // never stays stuck at true.
                IsBusy = false;
            }
        }

        private async Task ExistUser(bool isEmail) {
            // The login flow continues only when the awaited dialog result is true.
            bool login = await PopupHelper.ShowDialog(
                    "该" + (isEmail ? "邮箱" : "手机号") + "已注册，" + "是否登录该账号？", "发送失败", "取消", "登录");
            if (!login) {
                return;
            }
            //返回登录页
            App.Locator.Login.Account = Account;
            App.Locator.Login.Password = string.Empty;

            await App.CurrentPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// The code is sent by email or by SMS depending on how the account was recognised. A
        /// failed send throws, so the cooldown below is not started.
        /// </summary>
        private async Task SendCaptcha(bool isEmail) {
            if (isEmail) {
                ApiResult sendmail = await UserApi.SendCaptchaEmail(Account.Trim());
                if (!sendmail.Success) {
                    throw new Exception(sendmail.Message);
                }
            }
            else {
                ApiResult sendsms = await UserApi.SendCaptchaSms(Account.Trim());
                if (!sendsms.Success) {
                    throw new Exception(sendsms.Message);
                }
            }
            if (isEmail) {
                PopupHelper.ShowDialog("如果没收到邮件，请检查垃圾箱。", "发送成功", "确定");
            }
            else {
                PopupHelper.ShowToast("发送成功");
            }
            // Remembers the exact trimmed account the code went to; IsLegal compares against it.
            _acceptAccount = Account.Trim();
            HaveSendCode = true;

            // Each send creates a new timer that ticks once a second and stops itself when
            // TimeSecond reaches 0. Elapsed fires off the UI thread and hands on to the main thread,
            // where TimeSecond changes.
            Timer timer = new Timer();
            // Setting Enabled already starts the timer; the later Start call leaves it running.
            timer.Enabled = true;
            timer.Interval = 1000;
            timer.Elapsed += (sender, e) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                if (TimeSecond <= 0) {
                    timer.Stop();
                    return;
                }
                TimeSecond--;
            });
            // Set to 60 after the timer is created. The first tick, about a second later, makes it
            // 59, the 60th tick reaches 0, and the 61st tick stops the timer.
            TimeSecond = 60;
            timer.Start();
        }

        private RelayCommand _finishCommand;
        public ICommand FinishCommand {
            get {
                if (_finishCommand == null) {
                    _finishCommand = new RelayCommand(async () => {
                        await Finish();
                    });
                }
                return _finishCommand;
            }
        }

        /// <summary>
        /// Runs only when IsLegal passes. The form is cleared only when the signup or the change
        /// went through.
        /// Any exception, including the default branches of Signup and ChangePassword, shows a
        /// generic connection error.
        /// </summary>
        public async Task Finish() {
            if (!IsLegal()) {
                return;
            }
            IsBusy = true;
            try {
                bool success;
                if (IsSignup) {
                    success = await Signup();
                } else {
                    //修改密码
                    success = await ChangePassword();
                    // After a successful reset, the login page gets the new account and password
                    // and the modal is popped; the form is cleared below.
                    if (success) {
                        App.Locator.Login.Account = Account.Trim();
                        App.Locator.Login.Password = Password;
                        await App.CurrentPage.Navigation.PopModalAsync();
                    }
                }
                // A false result means a specific message was already shown, so the entered values
                // are kept for the user to correct.
                if (!success) {
                    return;
                }
                //清除数据
                Account = string.Empty;
                Password = string.Empty;
                ShowPassword = false;
                Code = string.Empty;
                Recommend = string.Empty;
            } catch {
                PopupHelper.ShowDialog("服务器连接错误", (IsSignup ? "注册" : "修改") + "失败", "确定");
            } finally {
                IsBusy = false;
            }
        }

        private bool IsLegal() {
            // Returns quietly while a send or finish is in progress.
            if (IsBusy) {
                return false;
            }
            // Checks run in order and only the first failure is reported. An untouched form
            // therefore first shows the missing-account toast.
            if (string.IsNullOrEmpty(Account.Trim())) {
                PopupHelper.ShowToast("请输入邮箱或手机号");
                return false;
            }
            if (string.IsNullOrEmpty(Password)) {
                PopupHelper.ShowToast("请输入密码");
                return false;
            }
            // Length is counted on the untrimmed password, so "12345" fails and "123456" passes.
            if (Password.Length < 6) {
                PopupHelper.ShowToast("密码最小长度为6");
                return false;
            }
            // Also fails before any code has been sent, because _acceptAccount is still null then.
            // Editing the account after sending requires a new code.
            if (Account.Trim() != _acceptAccount) {
                PopupHelper.ShowDialog("账号已从" + _acceptAccount + "改为" + Account.Trim() + "，请重新发送验证码。", (IsSignup ? "注册" : "修改") + "失败", "确定");
                return false;
            }
            if (string.IsNullOrEmpty(Code.Trim())) {
                PopupHelper.ShowToast("请输入验证码。");
                return false;
            }
            // The code must be exactly six digits and is tested untrimmed. For example, "123456"
            // passes, while "12a456" or " 12345" fails.
            if (Code.Length != 6 || !System.Text.RegularExpressions.Regex.IsMatch(Code, @"^\d*$")) {
                PopupHelper.ShowToast("验证码格式不正确");
                return false;
            }
            return true;
        }

        public async Task<bool> Signup() {
            // Account, code and recommend code are trimmed, but the password is sent exactly as
            // typed.
            ApiResult<int> result = await UserApi.AddUser(Account.Trim(), Password, Code.Trim(), Recommend.Trim());
            if (result.Success) {
                // The logged-in user is built locally from the form, with only the ID taken from
                // the server result.
                UserHelper.LogInUser = new Dev.YT.Common.Models.User {
                    ID = result.Value,
                    Email = UserHelper.IsEmail(Account.Trim())?Account.Trim():"",
                    PhoneNumber = UserHelper.IsPhoneNumber(Account.Trim())?Account.Trim():"",
                    IsActive = true,
                    HeadImage = null,
                    Password = Password,
                    SignUpTime = DateTime.Now,
                    UserName = "",
                    VipDueTime = string.IsNullOrEmpty(Recommend.Trim()) ? DateTime.Now.AddDays(20) : DateTime.Now.AddDays(30)
                };
                if (!string.IsNullOrEmpty(Recommend.Trim())) {
                    PopupHelper.ShowDialog("推荐码正确，加送10天会员", "提示", "确定");
                }
                else {
                    PopupHelper.ShowToast("注册成功，请登录");
                }

                // Saves the credentials and resets the avatar to the new user's null head image
                // before the app switches to the main page.
                SettingHelper.Instance.Account = Account.Trim();
                SettingHelper.Instance.Password = Password;
                SettingHelper.Instance.SetAvatar(UserHelper.LogInUser.HeadImage);

                // Replacing the main page leaves the signup flow entirely, so no modal pop is
                // needed here.
                Xamarin.Forms.Application.Current.MainPage = new Views.MainPage();
                return true;
            } else {
                // -3 means a wrong code, -2 an unknown recommend code and 0 an account already
                // registered. Any other code throws, and Finish shows a connection error for it.
                switch (result.Code) {
                    case -3:
                        PopupHelper.ShowToast("验证码不正确");
                        break;
                    case -2:
                        PopupHelper.ShowToast("不存在该推荐码");
                        break;
                    case 0:
                        PopupHelper.ShowDialog("该账号已注册", "注册失败", "确定");
                        break;
                    default:
                        throw new Exception(result.Message);
                }
            }
            return false;
        }

        public async Task<bool> ChangePassword() {
            // The server returns a bare status code rather than an ApiResult.
            int code = await UserApi.ChangeForgotPassword(Account.Trim(), Code.Trim(), Password);
            // -2 means an unknown account, 0 a wrong code and 1 success. Any other value throws a
            // message-less exception, which Finish turns into a connection-error dialog.
            switch (code) {
                case -2:
                    PopupHelper.ShowToast("不存在该账号");
                    return false;
                case 0:
                    PopupHelper.ShowToast("验证码不正确");
                    return false;
                case 1:
                    PopupHelper.ShowToast("密码修改成功");
                    return true;
                default:
                    throw new Exception();
            }

        }
    }
}
