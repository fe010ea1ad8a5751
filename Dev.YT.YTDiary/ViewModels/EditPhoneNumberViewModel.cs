/*
 * Drives a two-step phone-number change. SendCode validates the password and the new number and
 * asks UserApi whether that number is already registered. If it is, the user can jump to that
 * account's login page. If it is not, an SMS code is sent and TimeSecond counts down from 60. The
 * number in use when SendCode ran is remembered in _acceptPhoneNumber. Finish requires that value
 * to be set and still equal to NewPhoneNumber, checks the six-digit code, calls ChangePhoneNumber,
 * then updates the logged-in user, possibly the saved account, and broadcasts
 * "PhoneNumberChanged". IsBusy keeps the two commands from overlapping their server calls.
 */
using System;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Input;

using Dev.Common.Android.Helpers;
using Dev.Common.Models;
using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.YTDiary.Helpers;
using Dev.YT.YTDiary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Xamarin.Forms;

namespace Dev.YT.YTDiary.ViewModels
{
    public class EditPhoneNumberViewModel : ViewModelBase
    {
        //UserName ViewModel
        private string _userName = string.IsNullOrEmpty(UserHelper.LogInUser.UserName) ? "无" : UserHelper.LogInUser.UserName;

        public string UserName
        {
            get => _userName;
            set => Set(ref _userName, value);
        }

        #region 获取验证码
        private string _inputPassword = "";
        public string InputPassword
        {
            get => _inputPassword;
            set => Set(ref _inputPassword, value);
        }

        private string _newPhoneNumber = "";
        public string NewPhoneNumber
        {
            get => _newPhoneNumber;
            set => Set(ref _newPhoneNumber, value);
        }

        private string _inputCode = "";
        public string InputCode
        {
            get => _inputCode;
            set => Set(ref _inputCode, value);
        }

        /// <summary>
        /// Seconds left before another code may be requested. SendCode sets it to 60, the timer
        /// lowers it once per second, and any SendCode failure resets it to 0.
        /// </summary>
        private int _timeSecond;
        public int TimeSecond
        {
            get => _timeSecond;
            set => Set(ref _timeSecond, value);
        }
        #endregion

        /// <summary>
        /// Null until SendCode gets past its input checks. It holds the untrimmed NewPhoneNumber,
        /// and it is assigned before the existence check runs.
        /// </summary>
        private string _acceptPhoneNumber;
        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }
        #region Command
        private RelayCommand _sendCode;
        public ICommand SendCode
        {
            get
            {
                return _sendCode ?? (_sendCode = new RelayCommand(async () =>
                {//发送验证码
                    // While the countdown is running, taps are ignored silently; this check comes
                    // before the busy check.
                    if (TimeSecond > 0) return;
                    if (IsBusy)
                        return;

                    IsBusy = true;
                    try
                    {
                        if (UserHelper.IsTestUser())
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("发送失败", "不能修改测试账号的手机号", "确定");
                            return;
                        }

                        // Trimming means surrounding spaces in the input don't hide the fact that
                        // the number matches the current one.
                        if (NewPhoneNumber.Trim() == UserHelper.LogInUser.PhoneNumber)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("发送失败", "新手机不能和原手机相同", "确定");
                            return;
                        }

                        // The password is checked locally against the cached LogInUser.Password;
                        // no server call is made for it.
                        if (InputPassword != UserHelper.LogInUser.Password)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("发送失败", "密码错误，请检查后重试", "确定");
                            return;
                        }

                        if (!UserHelper.IsPhoneNumber(NewPhoneNumber.Trim()))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("发送失败", "手机号地址格式不正确", "确定");
                            return;
                        }

                        _acceptPhoneNumber = NewPhoneNumber;

                        // A failed lookup is rethrown into the catch below, which logs it, shows
                        // the connection error and zeroes the countdown.
                        var exist = await UserApi.ExistUser(NewPhoneNumber.Trim());
                        if (!exist.Success)
                        {
                            throw new Exception(exist.Message);
                        }
                        else
                        {
                            if (exist.Value)
                            {
                                // With two buttons, DisplayAlert returns true for the accept
                                // button. Accepting replaces the whole MainPage with a LoginPage
                                // prefilled with the number, which abandons this edit flow.
                                bool useExistUser = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("发送失败", "该手机号已注册，是否登录该账号？", "确定", "取消");
                                if (useExistUser)
                                {
                                    Xamarin.Forms.Application.Current.MainPage = new LoginPage(NewPhoneNumber.Trim());
                                }
                            }
                            else
                            {
                                ApiResult result = await UserApi.SendCaptchaSms(NewPhoneNumber.Trim());//发送验证码
                                if (!result.Success)
                                {
                                    throw new Exception(result.Message);
                                }

                                // A System.Timers.Timer raises Elapsed on a worker thread, so each
                                // tick marshals onto the main thread before touching the bound
                                // TimeSecond. Setting Enabled already starts it; Start is also
                                // called below.
                                Timer timer = new Timer()
                                {
                                    Enabled = true,
                                    Interval = 1000
                                };
                                timer.Elapsed += (sender, e) => Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The timer stops itself once the count reaches 0. Starting
                                    // from 60, it makes 60 decrements, and the 61st tick sees 0
                                    // and calls Stop.
                                    if (TimeSecond <= 0)
                                    {
                                        timer.Stop();
                                        return;
                                    }

                                    TimeSecond--;
                                });

                                // The first tick arrives about a second after the timer starts, so
                                // setting 60 here, after the handler is attached, still comes
                                // before any decrement.
                                TimeSecond = 60;
                                timer.Start();
                            } 
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log(ex, "SendCode");
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("发送失败", "服务器连接错误", "确定");
                        // Zeroing the countdown lets the user retry immediately after a failure.
                        TimeSecond = 0;
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }));
            }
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
                    // Checks run in a fixed order: a number is entered, a code was sent, the
                    // number is unchanged since then, and the code is present and well-formed.
                    // Only after all of these does the busy guard apply.
                    if (string.IsNullOrEmpty(NewPhoneNumber.Trim()))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "请输入手机号", "确定");
                        return;
                    }

                    // An empty value means SendCode never got far enough to send a code, so the
                    // attempt is reported as a wrong code.
                    if (string.IsNullOrEmpty(_acceptPhoneNumber))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "验证码错误", "确定");
                        return;
                    }

                    // This compares untrimmed text, exactly as it was stored by SendCode; editing
                    // the number after the code was sent forces a resend.
                    if (NewPhoneNumber != _acceptPhoneNumber)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "手机号已从" + _acceptPhoneNumber + "改为" + NewPhoneNumber.Trim() + "，请重新发送验证码。", "确定");
                        return;
                    }

                    if (string.IsNullOrEmpty(InputCode))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "请输入验证码", "确定");
                        return;
                    }

                    // The code must be exactly six characters, all digits. For example, "12345"
                    // fails the length check and "12a456" fails the pattern.
                    if (InputCode.Length != 6 || !Regex.IsMatch(InputCode, @"^\d*$"))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "验证码格式不正确", "确定");
                        return;
                    }
                    // Because this check comes after the input checks, their alerts can still
                    // appear while a request is in flight.
                    if (IsBusy)
                        return;

                    IsBusy = true;
                    try
                    {
                        // The inner catch takes any exception from the API call, the navigation or
                        // the updates, and shows the connection error without logging. The outer
                        // try exists only to reset IsBusy.
                        try
                        {
                            var ret = await UserApi.ChangePhoneNumber(InputCode.Trim(), NewPhoneNumber.Trim());
                            if (ret.Success)
                            {
                                UserHelper.LogInUser.PhoneNumber = NewPhoneNumber.Trim();
                                // The saved login account is replaced only when it is itself a
                                // phone number; an account saved in another form is left alone.
                                if (UserHelper.IsPhoneNumber(SettingHelper.Instance.Account))
                                {
                                    SettingHelper.Instance.Account = NewPhoneNumber.Trim();
                                }
                                // Broadcasts the trimmed new number under the token
                                // "PhoneNumberChanged".
                                Messenger.Default.Send<string>(NewPhoneNumber.Trim(), "PhoneNumberChanged");
                                await App.CurrentPage.Navigation.PopAsync();
                                InputPassword = InputCode = NewPhoneNumber = string.Empty;
                            }
                            else
                            {
                                // Server codes -4 and -3 get their own messages; any other failure
                                // code gets the generic retry message.
                                switch (ret.Code)
                                {
                                    case -4:
                                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "验证码不正确", "确定");
                                        break;
                                    case -3:
                                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "该账号已注册", "确定");
                                        break;

                                    default:
                                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "如果反复出现该提醒，请联系我们以改进", "确定");
                                        break;
                                }
                            }
                        }
                        catch
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("修改失败", "服务器连接错误", "确定");
                        }
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }));
            }
        }
        #endregion
        public EditPhoneNumberViewModel()
        {
            // EditUserNameViewModel sends this token after a successful rename.
            Messenger.Default.Register<string>(this, "UserNameChanged", (string newUserName) =>
            {
                UserName = newUserName;
            });
        }
    }
}
