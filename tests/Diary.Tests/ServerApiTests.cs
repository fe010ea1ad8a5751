using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.Common.Models;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Common.Models;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class ServerApiTests
    {
        /// <summary>
        /// Reading Server starts the server and sets DIARY_API_URL before any API call is made.
        /// </summary>
        public ServerApiTests() => _ = TestSetup.Server;

        /// <summary>
        /// Sends a captcha by e-mail or SMS, chosen by the account's shape, then registers, logs in
        /// and stores the user in LogInUser. Every later call therefore acts as the new user, and
        /// callers switch back when they need an earlier one.
        /// </summary>
        internal static async Task<User> SignUp(string account, string password = "secret1", string recommend = "")
        {
            if (UserHelper.IsEmail(account)) await UserApi.SendCaptchaEmail(account); else await UserApi.SendCaptchaSms(account);
            var id = await UserApi.AddUser(account, password, TestSetup.LastCode(account), recommend);
            // The server's message is shown if registration fails.
            Assert.True(id.Success, id.Message);
            return UserHelper.LogInUser = (await UserApi.LogIn(account, password)).Value;
        }

        [Fact]
        public async Task SignUpAndLogIn()
        {
            var email = TestSetup.NewEmail();
            Assert.False((await UserApi.ExistUser(email)).Value);
            Assert.True((await UserApi.SendCaptchaEmail(email)).Success);
            var code = TestSetup.LastCode(email);
            // The ternary picks a code that is certain to differ from the real one, and a wrong
            // code returns -3.
            Assert.Equal(-3, (await UserApi.AddUser(email, "secret1", code == "000000" ? "000001" : "000000", "")).Code);
            // An unknown recommend code returns -2, before the account is created.
            Assert.Equal(-2, (await UserApi.AddUser(email, "secret1", code, "nosuchcode")).Code);
            var added = await UserApi.AddUser(email, "secret1", code, "");
            Assert.True(added.Success);
            // Registering the same account a second time returns code 0.
            Assert.Equal(0, (await UserApi.AddUser(email, "secret1", code, "")).Code);
            Assert.True((await UserApi.ExistUser(email)).Value);

            Assert.False((await UserApi.LogIn(email, "wrong1")).Success);
            var user = (await UserApi.LogIn(email, "secret1")).Value;
            Assert.Equal(added.Value, user.ID);
            // A new account starts with about 20 VIP days.
            Assert.InRange((user.VipDueTime - DateTime.Now).TotalDays, 19.9, 20);
            // GetUserLite returns no password.
            Assert.Null((await UserApi.GetUserLite(user.ID)).Password);

            UserHelper.LogInUser = user;
            var recommend = await UserApi.AddOrGetRecommend();
            var phone = TestSetup.NewPhone();
            var friend = await SignUp(phone, "secret2", recommend.RecommendID);
            // Signing up with a recommend code gives about 30 VIP days.
            Assert.InRange((friend.VipDueTime - DateTime.Now).TotalDays, 29.9, 30);
            UserHelper.LogInUser = user;
            // SucceedNum counts the one friend who signed up with the code.
            Assert.Equal(1, (await UserApi.AddOrGetRecommend()).SucceedNum);
        }

        [Fact]
        public async Task ProfileChanges()
        {
            var user = await SignUp(TestSetup.NewEmail());
            Assert.True(await UserApi.ChangeUserName("小明"));
            Assert.True(await UserApi.ChangeHeadImage(new byte[] { 1, 2, 3 }));
            var lite = await UserApi.GetUserLite(user.ID);
            Assert.Equal("小明", lite.UserName);
            Assert.Equal(new byte[] { 1, 2, 3 }, lite.HeadImage);

            var phone = TestSetup.NewPhone();
            await UserApi.SendCaptchaSms(phone);
            // A wrong code when changing the phone number returns -4.
            Assert.Equal(-4, (await UserApi.ChangePhoneNumber("bad", phone)).Code);
            await UserApi.SendCaptchaSms(phone);
            Assert.True((await UserApi.ChangePhoneNumber(TestSetup.LastCode(phone), phone)).Success);
            var taken = TestSetup.NewEmail();
            // SignUp replaces LogInUser, so the first user is put back on the next line.
            await SignUp(taken);
            UserHelper.LogInUser = user;
            await UserApi.SendCaptchaEmail(taken);
            // An e-mail that belongs to another account returns -3, even with a valid code.
            Assert.Equal(-3, (await UserApi.ChangeEmail(TestSetup.LastCode(taken), taken)).Code);
            var email = TestSetup.NewEmail();
            await UserApi.SendCaptchaEmail(email);
            Assert.True((await UserApi.ChangeEmail(TestSetup.LastCode(email), email)).Success);
            // The new phone number logs in with the unchanged password.
            Assert.True((await UserApi.LogIn(phone, "secret1")).Success);

            Assert.True(await UserApi.ChangePassword("secret9"));
            // After ChangePassword, this call is expected to fail while the logged-in user is
            // unchanged.
            Assert.False(await UserApi.ChangeUserName("旧密码"));
            Assert.False((await UserApi.LogIn(email, "secret1")).Success);

            // ChangeForgotPassword returns -2 for an unknown account, 0 for a wrong code and 1 on
            // success.
            Assert.Equal(-2, await UserApi.ChangeForgotPassword(TestSetup.NewEmail(), "123456", "secret3"));
            await UserApi.SendCaptchaEmail(email);
            Assert.Equal(0, await UserApi.ChangeForgotPassword(email, "bad", "secret3"));
            Assert.Equal(1, await UserApi.ChangeForgotPassword(email, TestSetup.LastCode(email), "secret3"));
            Assert.True((await UserApi.LogIn(email, "secret3")).Success);
        }

        [Fact]
        public async Task CommonCallsAndBilling()
        {
            await SignUp(TestSetup.NewEmail());
            // The token must be 32 lowercase hexadecimal digits.
            Assert.Matches("^[0-9a-f]{32}$", await CommonApi.GetToken());
            // AppendVip fails here with code 0.
            var vip = await UserApi.AppendVip(30);
            Assert.False(vip.Success);
            Assert.Equal(0, vip.Code);

            // The date range filters results: the server settings give one notice within 2025–2027
            // and none from mid-2026 onward.
            Assert.Single((await CommonApi.GetNotifications(new DateTime(2025, 1, 1), new DateTime(2027, 1, 1), AppName.Diary)).Value);
            Assert.Empty((await CommonApi.GetNotifications(new DateTime(2026, 6, 1), new DateTime(2027, 1, 1), AppName.Diary)).Value);
            Assert.Equal("1.0.0", (await CommonApi.GetVersion(AppName.Diary, Platform.Android)).Value.CurVersion);
            Assert.False((await CommonApi.IsUpdating(AppName.Diary)).Value);
            // The flag is changed on the running server's settings, and Single requires exactly
            // one entry.
            var flag = TestSetup.Server.IsUpdating.Single();
            flag.Value = true;
            flag.MoreInfo = "今晚维护";
            try
            {
                var updating = await CommonApi.IsUpdating(AppName.Diary);
                Assert.True(updating.Value);
                Assert.Equal("今晚维护", updating.Message);
            }
            finally { flag.Value = false; }
        }

        [Fact]
        public async Task Diaries()
        {
            var user = await SignUp(TestSetup.NewEmail());
            foreach (var day in new[] { 231231, 240101, 240229, 240301 })
                Assert.True((await DiaryApi.AddOrEditDiary(new Diary(day) { Title = "t" + day, DiaryContent = Encoding.UTF8.GetBytes("内容") })).Success);
            // GetDiaries pages newest first from the given day, just as the local cache does.
            var page = (await DiaryApi.GetDiaries(240301, 2)).Value;
            Assert.Equal(new[] { 240301, 240229 }, page.Select(d => d.Time));
            Assert.Equal(new[] { 240101, 231231 }, (await DiaryApi.GetDiaries(240228, 10)).Value.Select(d => d.Time));

            var diary = (await DiaryApi.GetDiary(240101)).Value;
            Assert.Equal("内容", Encoding.UTF8.GetString(diary.DiaryContent));
            diary.Title = "新年";
            // Editing an existing diary returns its ID rather than a new one.
            Assert.Equal(diary.ID, (await DiaryApi.AddOrEditDiary(diary)).Value);
            Assert.Equal("新年", (await DiaryApi.GetDiary(240101)).Value.Title);
            Assert.True((await DiaryApi.DeleteDiary(diary.ID)).Success);
            // Reading a deleted day returns -2.
            Assert.Equal(-2, (await DiaryApi.GetDiary(240101)).Code);

            await SignUp(TestSetup.NewEmail());
            // A different logged-in user can neither edit nor delete the first user's diary.
            Assert.False((await DiaryApi.AddOrEditDiary(page[0])).Success);
            Assert.False((await DiaryApi.DeleteDiary(page[0].ID)).Success);
            UserHelper.LogInUser = user;
            // A wrong password stored in LogInUser makes the call fail, which shows the stored
            // password is used by each request.
            UserHelper.LogInUser.Password = "wrong1";
            Assert.False((await DiaryApi.GetDiaries(240301, 2)).Success);
        }

        [Fact]
        public async Task WeatherPlaceAndVersions()
        {
            // The same coordinates must give the same weather twice.
            Assert.Equal((await DiaryApi.GetWeather(121.47, 31.23)).Value, (await DiaryApi.GetWeather(121.47, 31.23)).Value);
            // Longitude is passed first, but the text shows latitude 31.23 before longitude
            // 121.47.
            Assert.Equal("北纬31.23° 东经121.47°", (await DiaryApi.GetLocation(121.47, 31.23)).Value);
            Assert.Equal("1.0.0", (await DiaryApi.Version("Android")).Value);
            Assert.False((await DiaryApi.MustUpdate("Android")).Value);
            // The server's per-platform flag is changed live and restored in finally.
            TestSetup.Server.MustUpdate["Android"] = true;
            try { Assert.True((await DiaryApi.MustUpdate("Android")).Value); }
            finally { TestSetup.Server.MustUpdate["Android"] = false; }
        }

        [Fact]
        public async Task Connections()
        {
            var a = TestSetup.NewEmail();
            var b = TestSetup.NewPhone();
            var userA = await SignUp(a);
            await DiaryApi.AddOrEditDiary(new Diary(240102) { Title = "A's" });
            var userB = await SignUp(b);
            // Connecting to an unknown account returns -3.
            Assert.Equal(-3, (await DiaryApi.AddDiaryConnection(TestSetup.NewEmail())).Code);
            // B's request alone gives 0, since A has not yet added B.
            Assert.Equal(0, (await DiaryApi.AddDiaryConnection(a)).Value);
            await DiaryApi.SendShareNotify(a);
            // The share notice shows up as an e-mail line in the server output.
            Assert.Contains($"e-mail to {a}: {b} invites you", TestSetup.ServerOutputText.ToString());
            Assert.Equal(0, (await DiaryApi.ExistDiaryConnectionTogether()).Value);
            // Without a mutual connection, B cannot read A's diaries.
            Assert.False((await DiaryApi.GetConnectionDiaries(userA.ID, 240301, 10)).Success);

            UserHelper.LogInUser = userA;
            // Once A adds B too, the call returns the other user's ID.
            Assert.Equal(userB.ID, (await DiaryApi.AddDiaryConnection(b)).Value);
            UserHelper.LogInUser = userB;
            Assert.Equal(userA.ID, (await DiaryApi.ExistDiaryConnectionTogether()).Value);
            // A's diary from 240102 falls within B's window, which ends at 240301.
            Assert.Equal("A's", (await DiaryApi.GetConnectionDiaries(userA.ID, 240301, 10)).Value.Single().Title);
            // Deleting ends the connection for both sides, as the two checks of 0 after it show.
            Assert.True((await DiaryApi.DeleteDiaryConnection()).Success);
            Assert.Equal(0, (await DiaryApi.ExistDiaryConnectionTogether()).Value);
            UserHelper.LogInUser = userA;
            Assert.Equal(0, (await DiaryApi.ExistDiaryConnectionTogether()).Value);
        }
    }
}
