/*
 * Wraps the account endpoints of the service: sign-up, log-in, profile changes, captcha sending,
 * VIP extension and referral data. Every method builds a body and calls BaseApi.Request. The
 * methods that act on the current account read UserHelper.LogInUser, so it must be set before they
 * run. Results come back as an ApiResult, as a bool taken from Success, or as the server code.
 */
using Dev.Common.Cryptography;
using Dev.Common.Models;
using Dev.YT.Common.Models;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Aes = Dev.Common.Cryptography.Aes;
using Code = Dev.YT.Common.Models.Code;

namespace Dev.YT.Common.Api
{
    public static class UserApi
    {
        public static async Task<ApiResult<int>> AddUser(string account, string password, string code, string recommend)
        {
            // IsEmail decides how the account is stored. An email address goes into Email trimmed,
            // with PhoneNumber null; anything else goes untrimmed into PhoneNumber, with Email
            // empty. Setting VipDueTime to now leaves the new user without VIP, since IsVip needs
            // a due time later than now.
            var user = new User
            {
                Email = UserHelper.IsEmail(account) ? account.Trim() : "",
                HeadImage = null,
                IsActive = true,
                Password = password,
                PhoneNumber = UserHelper.IsEmail(account) ? null : account,
                SignUpTime = DateTime.Now,
                UserName = null,
                VipDueTime = DateTime.Now
            };
            var json = JsonConvert.SerializeObject(new
            {
                user,
                code,
                recommend
            });
            return await BaseApi.Request<int>("user", "AddUser", json);
        }
        public static async Task<ApiResult<User>> LogIn(string account, string password)
        {
            var postJson = JsonConvert.SerializeObject(new
            {
                account,
                password
            });
            return await BaseApi.Request<User>("User", "LogIn", postJson);
        }
        public static async Task<User> GetUserLite(int userID)
        {
            // The body is the bare ID text, such as "42", which is itself valid JSON. Any failure,
            // including no reply, throws a plain Exception instead of returning the result.
            var result = await BaseApi.Request<User>("user", "GetUserLite", userID.ToString());
            if (!result.Success)
                throw new Exception();
            return result.Value;
        }
        public static async Task<ApiResult<DateTime>> AppendVip(int days)
        {
            var token = await CommonApi.GetToken();
            // The plain text joins the user ID, the day count and the token with apostrophes: ID
            // 7, 30 days and token "abc" give "7'30'abc". A null token from a failed GetToken
            // leaves the last part empty. The text is encrypted with PKCS7 padding, matching the
            // first attempt in GetToken, and then Base64-encoded.
            var content = Convert.ToBase64String(Aes.Byte2Byte(Encoding.UTF8.GetBytes($"{UserHelper.LogInUser.ID}'{days}'{token}"), OperationType.Encrypt, PaddingMode.PKCS7));
            var json = JsonConvert.SerializeObject(new
            {
                id = UserHelper.LogInUser.ID,
                days,
                content
            });
            return await BaseApi.Request<DateTime>("user", "appendVip", json);
        }
        public static async Task<bool> ChangeHeadImage(byte[] bytes)
        {
            var postJson = JsonConvert.SerializeObject(new
            {
                id = UserHelper.LogInUser.ID,
                password = UserHelper.LogInUser.Password,
                headImage = Convert.ToBase64String(bytes)
            });
            var result = await BaseApi.Request("user", "ChangeHeadImage", postJson);
            return result.Success;
        }
        public static async Task<ApiResult<bool>> ExistUser(string account)
        {
            return await BaseApi.Request<bool>("user", "ExistUser", JsonConvert.SerializeObject(account));
        }
        public static async Task<ApiResult> SendCaptchaEmail(string email)
        {
            //此处请勿将内容设为一个类
            return await BaseApi.Request("User", "SendCaptchaEmail", JsonConvert.SerializeObject(email));
        }
        public static async Task<ApiResult> SendCaptchaSms(string phoneNumber)
        {
            //此处请勿将内容设为一个类
            return await BaseApi.Request("User", "SendCaptchaSms", JsonConvert.SerializeObject(phoneNumber));
        }
        public static async Task<ApiResult> ChangeEmail(string code, string email)
        {
            var json = JsonConvert.SerializeObject(new
            {
                id = UserHelper.LogInUser.ID,
                oldPassword = UserHelper.LogInUser.Password,
                code,
                email
            });
            return await BaseApi.Request("user", "ChangeEmail", json);
        }
        public static async Task<ApiResult> ChangePhoneNumber(string code, string phoneNumber)
        {
            var json = JsonConvert.SerializeObject(new
            {
                id = UserHelper.LogInUser.ID,
                oldPassword = UserHelper.LogInUser.Password,
                code,
                phoneNumber
            });
            return await BaseApi.Request("user", "ChangePhoneNumber", json);
        }
        public static async Task<bool> ChangePassword(string newPassword)
        {
            var json = JsonConvert.SerializeObject(new
            {
                id = UserHelper.LogInUser.ID,
                oldPassword = UserHelper.LogInUser.Password,
                password = newPassword
            });
            var result = await BaseApi.Request("user", "ChangePassword", json);
            return result.Success;
        }
        public static async Task<int> ChangeForgotPassword(string account, string code, string newPassword)
        {
            var json = JsonConvert.SerializeObject(new
            {
                account,
                code,
                newPassword
            });
            var result = await BaseApi.Request("user", "ChangeForgotPassword", json);
            // Returns the server code instead of Success. A value of -1 means BaseApi got no
            // reply.
            return result.Code;
        }
        public static async Task<bool> ChangeUserName(string userName)
        {
            var json = JsonConvert.SerializeObject(new
            {
                id = UserHelper.LogInUser.ID,
                password = UserHelper.LogInUser.Password,
                userName
            });
            var result = await BaseApi.Request("user", "ChangeUserName", json);
            return result.Success;
        }
        public static async Task<Recommend> AddOrGetRecommend()
        {
            // Value is returned even when the call fails. On a missing reply it is null, so
            // callers must check for null.
            return (await BaseApi.Request<Recommend>("User", "AddOrGetRecommend", UserHelper.LogInUser.ID.ToString())).Value;
        }
    }
}

namespace Dev.YT.Common
{
    /// <summary>
    /// Values are sent to the service as text through ToString, so renaming a member changes what
    /// the service receives.
    /// </summary>
    public enum AppName
    {
        All = 0,
        Diary = 1,
        Password = 2
    }
    /// <summary>
    /// Sent by name in GetVersion, in the same way as AppName.
    /// </summary>
    public enum Platform
    {
        All = 0,
        UWP = 1,
        Android = 2,
        MiniPro = 3
    }
}
