/*
 * Checks account text and answers questions about the signed-in user held in LogInUser. That
 * static property is shared with UserApi and stays null until a caller assigns it.
 */
using Dev.YT.Common.Models;
using System;
using System.Text.RegularExpressions;

namespace Dev.YT.Common
{
    /// <summary>
    /// 用户操作辅助类，辅助判断各种数据
    /// </summary>
    public static class UserHelper
    {
        /// <summary>
        /// 判断是否是邮箱地址
        /// </summary>
        /// <param name="email">待判断的邮箱地址</param>
        public static bool IsEmail(string email)
        {
            string pattern = @"^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$";
            return Regex.IsMatch(email, pattern, RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// 判断是否是手机号码
        /// </summary>
        /// <param name="phoneNumber">待判断的手机号码</param>
        public static bool IsPhoneNumber(string phoneNumber)
        {
            // Accepts exactly 11 digits that start with 12 to 19, such as "13812345678". Spaces or
            // a country prefix make it fail.
            const string pattern = @"^(12|13|14|15|16|17|18|19)\d{9}$";
            return Regex.IsMatch(phoneNumber, pattern, RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// 当前登录的用户是否是VIP用户
        /// </summary>
        public static bool IsVip
        {
            get
            {
                if (LogInUser == null)
                    return false;
                if (LogInUser.VipDueTime <= DateTime.Now)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// 判断是否是苹果审核用的账户
        /// </summary>
        /// <param name="account">邮箱或者手机号，为null则判断当前登录用户</param>
        public static bool IsTestUser(string account)
        {
            // IsTestUser(null) binds to this overload because null cannot convert to int, and it
            // then needs LogInUser to be set. The comparisons are exact and case-sensitive.
            if (account == null) { account = LogInUser.Email; }
            if (account == TestUser.Email || account == TestUser.PhoneNumber || account == TestUserOld.Email || account == TestUserOld.PhoneNumber)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否是苹果审核用的账户
        /// </summary>
        /// <param name="id">用户ID，不填则判断当前登录用户</param>
        public static bool IsTestUser(int id = -1)
        {
            // -1 means the current user, so IsTestUser() with no argument binds to this overload
            // and needs LogInUser to be set.
            if (id == -1) { id = LogInUser.ID; }
            if (id == TestUser.ID || id == TestUserOld.ID)
            {
                return true;
            }
            return false;
        }
        public static User TestUser { get; } = new User() { ID = 60, Email = "test@service.example", Password = "YOUR_TEST_PASSWORD", PhoneNumber = "12345678900" };
        public static User TestUserOld { get; } = new User() { ID = 60, Email = "diarytest@maker.example", Password = "YOUR_TEST_PASSWORD", PhoneNumber = "12345678900" };
        /// <summary>
        /// 当前登录的用户
        /// </summary>
        public static User LogInUser { get; set; } = null;
    }
}
