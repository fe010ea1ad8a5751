/*
 * Drives the whole app through scripted actions against the shared test server and checks the
 * screen text after each step, covering maintenance and forced-update notices, sign-up, password
 * reset, profile edits, avatar upload, diary sharing and the about page. Each test makes its own
 * accounts through NewAccount, which signs up on the server and then clears UserHelper.LogInUser.
 * Tests that call the API directly set LogInUser themselves and set it back to null afterwards.
 * TestSetup.RunApp takes a data folder and a sequence of actions and returns the screens, where
 * screen[0] is the start and screen[i] follows the i-th action, as the indices below bear out.
 * Server flags a test changes are put back in finally blocks, so the shared server keeps its
 * defaults for other tests.
 */
using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Common.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>The account, sharing and about jobs, each from the start: the stand-in host running App against the test server.</summary>
    public class AccountJobTests
    {
        /// <summary>
        /// Only reads TestSetup.Server, for the side effect of setting up the shared test server;
        /// the value is discarded.
        /// </summary>
        public AccountJobTests() => _ = TestSetup.Server;

        /// <summary>
        /// The three actions type the account and password and tap the log-in button, making
        /// screen[3] the first screen after log-in. The default password is the one NewAccount
        /// signs up with.
        /// </summary>
        static string[] LogIn(string account, string password = "secret1") => new[] { $"type 账号={account}", $"type 密码={password}", "tap 登录" };

        /// <summary>
        /// Signs up with password secret1, using a fresh email unless an account such as a phone
        /// number is passed. LogInUser is cleared last, so the API client is not left acting as
        /// this user for later steps.
        /// </summary>
        static async Task<string> NewAccount(string account = null)
        {
            account ??= TestSetup.NewEmail();
            await ServerApiTests.SignUp(account, "secret1");
            UserHelper.LogInUser = null;
            return account;
        }

        [Fact]
        public async Task MaintenanceAndForcedUpdate()
        {
            var account = await NewAccount();
            // This folder is kept so that later runs on it start with the account already stored
            // and log in by themselves.
            var saved = TestSetup.NewDataFolder();
            TestSetup.RunApp(saved, LogIn(account));
            // Single throws unless the server holds exactly one maintenance flag. Its MoreInfo
            // text is expected back in the alert.
            var flag = TestSetup.Server.IsUpdating.Single();
            flag.Value = true;
            flag.MoreInfo = "今晚维护";
            try
            {
                // A fresh folder logs in by hand: screen[3] follows the log-in tap and holds the
                // alert, and screen[4] shows that answering it leaves the app on the log-in page.
                var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(account).Append("answer 确定"));
                Assert.Contains("[alert] 服务器维护: 今晚维护", screen[3]);
                Assert.Contains("=== LoginPage", screen[4]);
                // The start's own log-in, with the account saved, stops there too.
                var restarted = TestSetup.RunApp(saved, "answer 确定");
                Assert.Contains("[alert] 服务器维护: 今晚维护", restarted[0]);
                Assert.Contains("=== LoginPage", restarted[1]);
            }
            finally { flag.Value = false; }
            // The flag was reset in finally, so a failed assertion cannot leave the shared server
            // refusing log-ins in other tests. MustUpdate for Android now demands an update at
            // log-in.
            TestSetup.Server.MustUpdate["Android"] = true;
            try
            {
                // Answering the update alert opens the download address and also stays on the
                // log-in page, so screen[4] holds both.
                var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(account).Append("answer 更新"));
                Assert.Contains("[alert] 更新软件", screen[3]);
                Assert.Contains("[open] http://app.mi.com/details?id=com.example.diary", screen[4]);
                Assert.Contains("=== LoginPage", screen[4]);
                var restarted = TestSetup.RunApp(saved, "answer 更新");
                Assert.Contains("[alert] 更新软件", restarted[0]);
                Assert.Contains("[open] http://app.mi.com/details?id=com.example.diary", restarted[1]);
                Assert.Contains("=== LoginPage", restarted[1]);
            }
            finally { TestSetup.Server.MustUpdate["Android"] = false; }
        }

        [Fact]
        public async Task SignUp()
        {
            // The owner fetches its recommend code for the new user to type. The test later
            // expects the owner's SucceedNum to be 1.
            var owner = await NewAccount();
            UserHelper.LogInUser = (await UserApi.LogIn(owner, "secret1")).Value;
            var recommend = (await UserApi.AddOrGetRecommend()).RecommendID;
            UserHelper.LogInUser = null;
            var email = TestSetup.NewEmail();
            // Because this is an iterator, each LastCode call runs only when enumeration reaches
            // it, after the actions before it have been handed out.
            IEnumerable<string> SignUp()
            {
                yield return "tap 注册";
                // abc is neither a phone number nor an email, which gives the format toast at
                // screen[3].
                yield return "type 手机/邮箱=abc";
                yield return "tap 发送";
                // The owner's address is already registered, so the send fails and the alert is
                // cancelled.
                yield return $"type 手机/邮箱={owner}";
                yield return "tap 发送";
                yield return "answer 取消";
                yield return $"type 手机/邮箱={email}";
                yield return "tap 发送";
                yield return "answer 确定";
                // Types a code that must differ from the one just sent: 111111 if the sent code is
                // 000000, otherwise 000000. The server refuses it at screen[12].
                yield return "type 请输入验证码=" + (TestSetup.LastCode(email) == "000000" ? "111111" : "000000");
                yield return "type 请输入密码=secret1";
                yield return "tap 完成";
                // A refused code, then the right one.
                yield return $"type 手机/邮箱={email}";
                yield return "type 请输入密码=secret1";
                yield return "type 请输入验证码=" + TestSetup.LastCode(email);
                yield return "type 推荐码=" + recommend;
                yield return "tap 完成";
                yield return "answer 确定";
            }
            var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), SignUp());
            Assert.Contains("[HUD toast] 账号格式不正确", screen[3]);
            Assert.Contains("[alert] 发送失败: 该邮箱已注册", screen[5]);
            Assert.Contains("[alert] 发送成功", screen[8]);
            Assert.Contains("秒)", screen[9]);
            Assert.Contains("[HUD toast] 验证码不正确", screen[12]);
            Assert.Contains("[alert] 提示: 推荐码正确", screen[17]);
            Assert.Contains("=== 晨光日记 (DiariesPage)", screen[18]);
            // A direct API log-in with the chosen password proves the app created the account.
            Assert.True((await UserApi.LogIn(email, "secret1")).Success);
            UserHelper.LogInUser = (await UserApi.LogIn(owner, "secret1")).Value;
            Assert.Equal(1, (await UserApi.AddOrGetRecommend()).SucceedNum);
            UserHelper.LogInUser = null;
        }

        [Fact]
        public async Task ForgottenPassword()
        {
            // A phone-number account, so the reset code is read back with LastCode for that
            // number.
            var account = await NewAccount(TestSetup.NewPhone());
            IEnumerable<string> Forgot()
            {
                yield return "tap 忘记";
                // A fresh number that was never signed up, so the send fails because the account
                // does not exist.
                yield return $"type 手机/邮箱={TestSetup.NewPhone()}";
                yield return "tap 发送";
                yield return "answer 确定";
                // The built-in test user's password cannot be reset, and the server refuses the
                // send.
                yield return $"type 手机/邮箱={UserHelper.TestUser.Email}";
                yield return "tap 发送";
                yield return "answer 确定";
                yield return $"type 手机/邮箱={account}";
                yield return "tap 发送";
                yield return "type 请输入验证码=" + TestSetup.LastCode(account);
                yield return "type 请输入密码=newpass1";
                yield return "tap 完成";
            }
            var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), Forgot());
            Assert.Contains("[alert] 发送失败: 不存在该账号", screen[3]);
            Assert.Contains("[alert] 发送失败: 不能修改测试账号密码", screen[6]);
            Assert.Contains("[HUD toast] 发送成功", screen[9]);
            Assert.Contains("[HUD toast] 密码修改成功", screen[12]);
            // After the reset the app is back on the log-in page with the account already filled
            // in.
            Assert.Contains($"=== LoginPage", screen[12]);
            Assert.Contains($"[手机/邮箱: {account}]", screen[12]);
            Assert.True((await UserApi.LogIn(account, "newpass1")).Success);
        }

        [Fact]
        public async Task MenuProfileAndLogOut()
        {
            var account = await NewAccount();
            // Opening the menu from the profile page and tapping the same entry still shows the
            // profile (screen[7]). The single back at step 8 then returns to the diary list, so
            // the profile page is not stacked twice.
            var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(account).Concat(new[] { "menu", "tap 账号信息", "menu", "tap 账号信息", "back", "menu", "tap 平行时空", "back", "menu", "tap 关于", "back", "menu", "tap 账号信息", "tap 注销登录", "answer 确认" }));
            Assert.Contains("--- menu", screen[4]);
            Assert.Contains(account, screen[4]);
            Assert.Contains("=== 账号信息 (UserInfo)", screen[5]);
            Assert.DoesNotContain("--- menu", screen[5]);
            Assert.Contains("<昵称 无 >>", screen[5]);
            Assert.Contains($"<邮箱 {account} >>", screen[5]);
            Assert.Contains("<手机 未绑定 >>", screen[5]);
            Assert.Contains("=== 账号信息 (UserInfo)", screen[7]);
            Assert.Contains("=== 晨光日记", screen[8]);
            Assert.Contains("(DiariesConnection)", screen[10]);
            Assert.Contains("(AboutPage)", screen[13]);
            Assert.Contains("[alert] ", screen[17]);
            Assert.Contains("=== LoginPage", screen[18]);
            // After log-out the account stays in its field and the password field is empty.
            Assert.Contains($"[手机/邮箱: {account}]", screen[18]);
            Assert.Contains("[输入密码: ]", screen[18]);
        }

        [Fact]
        public async Task EditName()
        {
            var account = await NewAccount();
            // An empty name is refused with an alert at screen[8]. After answering it, 小红 is saved
            // and shows on the profile at screen[11].
            var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(account).Concat(new[] { "menu", "tap 账号信息", "tap 昵称", "type 新昵称=", "tap 完成", "answer 确定", "type 新昵称=小红", "tap 完成", "back", "menu" }));
            Assert.Contains("[alert] 修改失败: 没有输入昵称", screen[8]);
            Assert.Contains("<昵称 小红 >>", screen[11]);
            // Only the menu part of screen[13] is searched, so the new name has to appear in the
            // menu itself.
            Assert.Contains("小红", screen[13].Substring(screen[13].IndexOf("--- menu")));
            UserHelper.LogInUser = (await UserApi.LogIn(account, "secret1")).Value;
            Assert.Equal("小红", UserHelper.LogInUser.UserName);
            UserHelper.LogInUser = null;
        }

        [Fact]
        public async Task EditEmail()
        {
            var account = await NewAccount();
            // A second registered account, used for the already-registered case.
            var taken = await NewAccount();
            var email = TestSetup.NewEmail();
            IEnumerable<string> Edit()
            {
                foreach (var action in LogIn(account)) yield return action;
                yield return "menu";
                yield return "tap 账号信息";
                yield return "tap 邮箱";
                // Each refusal is answered before the next try. The alerts land at screen[9]
                // (wrong password), 13 (same address as now), 16 (bad format) and 19 (registered).
                // Cancelling the last one leaves the form for the good address.
                yield return "type 填写密码=wrong1";
                yield return $"type 填写新邮箱={email}";
                yield return "tap 发送";
                yield return "answer 确定";
                yield return "type 填写密码=secret1";
                yield return $"type 填写新邮箱={account}";
                yield return "tap 发送";
                yield return "answer 确定";
                yield return "type 填写新邮箱=not-an-email";
                yield return "tap 发送";
                yield return "answer 确定";
                yield return $"type 填写新邮箱={taken}";
                yield return "tap 发送";
                yield return "answer 取消";
                yield return $"type 填写新邮箱={email}";
                yield return "tap 发送";
                yield return "answer 确定";
                yield return "type 填写验证码=" + TestSetup.LastCode(email);
                yield return "tap 完成";
            }
            var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), Edit());
            Assert.Contains("[alert] 发送失败: 密码错误", screen[9]);
            Assert.Contains("[alert] 发送失败: 新邮箱不能和原邮箱相同", screen[13]);
            Assert.Contains("[alert] 发送失败: 邮件地址格式不正确", screen[16]);
            Assert.Contains("[alert] 发送失败: 该邮箱已注册", screen[19]);
            Assert.Contains("[alert] 发送成功", screen[22]);
            Assert.Contains($"<邮箱 {email} >>", screen[25]);
            // The account now logs in by its new email.
            Assert.True((await UserApi.LogIn(email, "secret1")).Success);
        }

        [Fact]
        public async Task EditPhone()
        {
            var account = await NewAccount();
            var phone = TestSetup.NewPhone();
            var taken = TestSetup.NewPhone();
            // Runs twice. The first run uses the taken number with refusals on; its three extra
            // actions shift every later index by three, so the final refusal is at screen[14]. The
            // second run uses a fresh number, whose success shows at screen[11].
            IEnumerable<string> Edit(string number, bool refusals)
            {
                foreach (var action in LogIn(account)) yield return action;
                yield return "menu";
                yield return "tap 账号信息";
                yield return "tap 手机";
                yield return "type 填写密码=secret1";
                if (refusals)
                {
                    yield return "type 填写新手机号=12345";
                    yield return "tap 发送";
                    yield return "answer 确定";
                }
                yield return $"type 填写新手机号={number}";
                yield return "tap 发送";
                // The taken number is signed up by another user before the code is typed.
                yield return "type 填写验证码=" + (number == taken ? TakeNumber(taken).Result : TestSetup.LastCode(number));
                yield return "tap 完成";
            }
            var refused = TestSetup.RunApp(TestSetup.NewDataFolder(), Edit(taken, true));
            Assert.Contains("[alert] 发送失败: 手机号地址格式不正确", refused[9]);
            Assert.Contains("(60秒)", refused[12]);
            Assert.Contains("[alert] 修改失败: 该账号已注册", refused[14]);
            var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), Edit(phone, false));
            Assert.Contains($"<手机 {phone} >>", screen[11]);
            Assert.True((await UserApi.LogIn(phone, "secret1")).Success);
        }

        /// <summary>Signs the number up as another user, then sends the number a code for the app to type.</summary>
        static async Task<string> TakeNumber(string phone)
        {
            // The code is requested only after the number is registered, so the code the app types
            // is the newest one sent to that number.
            await NewAccount(phone);
            await UserApi.SendCaptchaSms(phone);
            return TestSetup.LastCode(phone);
        }

        [Fact]
        public async Task EditPassword()
        {
            var account = await NewAccount();
            // A wrong old password comes back as an alert at screen[9]. The six-character minimum
            // shows as a toast at screen[13]. After a valid new password the app returns to the
            // profile at screen[15].
            var screen = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(account).Concat(new[] { "menu", "tap 账号信息", "tap 更改密码",
                "type 填写原密码=wrong1", "type 填写新密码=newpass1", "tap 完成", "answer 关闭", "type 填写原密码=secret1", "type 填写新密码=123", "tap 完成", "type 填写新密码=newpass1", "tap 完成" }));
            Assert.Contains("[alert] 修改失败: 原密码错误", screen[9]);
            Assert.Contains("[HUD toast] 密码最小长度为6", screen[13]);
            Assert.Contains("=== 账号信息 (UserInfo)", screen[15]);
            Assert.True((await UserApi.LogIn(account, "newpass1")).Success);
            // The built-in test account logs in from a fresh folder. Its password change is
            // refused with a toast after the eighth action.
            var restarted = TestSetup.RunApp(TestSetup.NewDataFolder(), "tap 使用测试账号", "tap 登录", "menu", "tap 账号信息", "tap 更改密码", "type 填写原密码=" + UserHelper.TestUser.Password, "type 填写新密码=newpass1", "tap 完成");
            Assert.Contains("[HUD toast] 不能修改测试账号的密码", restarted[8]);
        }

        [Fact]
        public async Task EditAvatar()
        {
            var account = await NewAccount();
            // Writes a solid 600×400 PNG into its own folder for the run to pick.
            var picked = System.IO.Path.Combine(TestSetup.NewDataFolder(), "photo.png");
            using (var bitmap = new SkiaSharp.SKBitmap(600, 400))
            {
                bitmap.Erase(SkiaSharp.SKColors.OrangeRed);
                System.IO.File.WriteAllBytes(picked, SkiaSharp.SKImage.FromBitmap(bitmap).Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
            }
            var data = TestSetup.NewDataFolder();
            // The path is set only for this run and cleared in finally, so the variable does not
            // carry over to other tests in the same process.
            System.Environment.SetEnvironmentVariable("DIARY_PICKED_IMAGE", picked);
            string[] screen;
            try { screen = TestSetup.RunApp(data, LogIn(account).Concat(new[] { "menu", "tap 账号信息", "tap", "tap 更改头像", "back", "back", "menu", "tap 账号信息", "tap 注销登录", "answer 确认" })); }
            finally { System.Environment.SetEnvironmentVariable("DIARY_PICKED_IMAGE", null); }
            Assert.Contains("[HUD success] 完成", screen[7]);
            Assert.Contains("[image: /tmp/cropped-", screen[7]);
            Assert.Contains("[image: /tmp/cropped-", screen[8]);
            Assert.Contains("[image: /tmp/cropped-", screen[10]);
            // The stored avatar must be non-empty, at most 10 KiB, identical to the server's
            // HeadImage, and a 132×132 JPEG, even though a 600×400 PNG was picked.
            var saved = System.IO.File.ReadAllBytes(System.IO.Path.Combine(data, "HeadImage.png"));
            Assert.InRange(saved.Length, 1, 10 * 1024);
            UserHelper.LogInUser = (await UserApi.LogIn(account, "secret1")).Value;
            Assert.Equal(saved, UserHelper.LogInUser.HeadImage);
            UserHelper.LogInUser = null;
            using var codec = SkiaSharp.SKCodec.Create(new System.IO.MemoryStream(saved));
            Assert.Equal(SkiaSharp.SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
            Assert.Equal(new SkiaSharp.SKSizeI(132, 132), codec.Info.Size);
            // After log-out the log-in page shows the file in the data folder, not the temporary
            // cropped one.
            Assert.Contains($"[image: {data}/HeadImage.png]", screen[13]);
        }

        [Fact]
        public async Task ShareDiaries()
        {
            var mine = await NewAccount();
            // A phone-number partner, given the name 伙伴 so that the name can be found on the
            // sharing page later.
            var partner = await NewAccount(TestSetup.NewPhone());
            UserHelper.LogInUser = (await UserApi.LogIn(partner, "secret1")).Value;
            await UserApi.ChangeUserName("伙伴");
            // Twelve diaries, the tenth on 1 March, so the second page starts across a month's start.
            var days = new[] { 240312, 240311, 240310, 240309, 240308, 240307, 240306, 240305, 240304, 240301, 240229, 240228 };
            foreach (var day in days)
                await DiaryApi.AddOrEditDiary(new Diary(day) { Title = "p" + day, DiaryContent = System.Text.Encoding.UTF8.GetBytes("伙伴的日记") });
            UserHelper.LogInUser = null;
            // Invitations fail in turn: a bad format (screen[7]), the user's own account (9) and
            // an unknown number (11). The partner's invitation then succeeds at screen[14], and
            // choosing the notice option sends an SMS at screen[15].
            var first = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(mine).Concat(new[] { "menu", "tap 平行时空",
                "type 手机或邮箱=abc", "tap 邀请", "type 手机或邮箱=" + mine, "tap 邀请", "type 手机或邮箱=" + TestSetup.NewPhone(), "tap 邀请", "answer 确定",
                "type 手机或邮箱=" + partner, "tap 邀请", "answer 通知", "answer 确定" }));
            Assert.Contains("[HUD error] 格式不正确", first[7]);
            Assert.Contains("[HUD error] 不能邀请自己", first[9]);
            Assert.Contains("[alert] 邀请失败: 不存在该手机账号", first[11]);
            Assert.Contains("[alert] 邀请成功", first[14]);
            Assert.Contains("[alert] 发送成功: 已向对方发送了短信通知", first[15]);
            // ServerOutputText collects the server's output, including the text of the SMS it
            // sent.
            Assert.Contains($"SMS to {partner}: {mine} invites you", TestSetup.ServerOutputText.ToString());

            // When the partner invites back, the page shows the 更多 button in place of the invite
            // form.
            var back = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(partner).Concat(new[] { "menu", "tap 平行时空", "type 手机或邮箱=" + mine, "tap 邀请" }));
            Assert.Contains("{更多}", back[7]);

            // screen[5] is the first page of ten rows, ending on 1 March. The scroll brings the
            // later days (#11 is p240228), and refresh goes back to ten rows. The shared diary
            // opens read only, 更多 shows the partner's name, and closing the connection returns the
            // invite form at screen[12].
            var shared = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(mine).Concat(new[] { "menu", "tap 平行时空", "scroll", "refresh", "row 0", "back",
                "tap 更多", "tap 关闭平行时空", "answer 确认" }));
            Assert.Contains("#9 p240301 | 24/03/01", shared[5]);
            Assert.Equal(10, shared[5].Split('\n').Count(line => line.StartsWith("#")));
            Assert.Contains("#11 p240228 | 24/02/28", shared[6]);
            Assert.Equal(10, shared[7].Split('\n').Count(line => line.StartsWith("#")));
            Assert.Contains("[日记标题: p240312] (read only)", shared[8]);
            Assert.Contains("伙伴", shared[10]);
            Assert.Contains("[alert] ", shared[11]);
            Assert.Contains("(邀请)", shared[12]);
            UserHelper.LogInUser = (await UserApi.LogIn(partner, "secret1")).Value;
            // After one side closes the connection, the partner's count is 0 as well.
            Assert.Equal(0, (await DiaryApi.ExistDiaryConnectionTogether()).Value);

            // Connected again, the page is pulled to refresh while its second page is on its way.
            await DiaryApi.AddDiaryConnection(mine);
            UserHelper.LogInUser = (await UserApi.LogIn(mine, "secret1")).Value;
            await DiaryApi.AddDiaryConnection(partner);
            Dev.YT.YTDiary.ViewModels.DiariesConnectionViewModel page = null;
            // The first delegate builds the view model. The second shows the tenth row to ask for
            // the next page and refreshes at once. Only the first ten days may remain, in order.
            TestSetup.OnMainLoop(() => page = new Dev.YT.YTDiary.ViewModels.DiariesConnectionViewModel(),
                () => { page.ItemAppearing.Execute(new Xamarin.Forms.ItemVisibilityEventArgs(page.NotifyDiarys.Last(), 9)); page.Refresh.Execute(null); });
            UserHelper.LogInUser = null;
            Assert.Equal(days.Take(10), page.NotifyDiarys.Select(diary => diary.Time));

            // The server goes out of reach before the page opens: the page says so.
            var server = TestSetup.StartServer(System.IO.TextWriter.Null, out _);
            IEnumerable<string> Offline()
            {
                yield return "tap 使用测试账号";
                yield return "tap 登录";
                yield return "menu";
                // Enumeration reaches this line only when the next action is asked for, so the
                // server goes away after log-in and the menu, just before the sharing page opens.
                server.Dispose();
                yield return "tap 平行时空";
            }
            var offline = TestSetup.RunAppAt(server.Url, TestSetup.NewDataFolder(), Offline());
            Assert.Contains("[alert] 错误: 网络连接错误", offline[4]);
        }

        [Fact]
        public async Task About()
        {
            var account = await NewAccount();
            var current = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(account).Concat(new[] { "menu", "tap 关于" }));
            Assert.Contains("=== 关于映天日记 (AboutPage)", current[5]);
            // With the server's CurVersion at 1.0.0, the page shows 1.0.0 and no new-version mark.
            Assert.Contains("\n1.0.0\n", current[5]);
            Assert.DoesNotContain("(有新版本)", current[5]);
            var version = TestSetup.Server.Versions.Single();
            // Raising CurVersion adds the mark, and tapping it opens the download address at
            // newer[6]. The finally block puts 1.0.0 back for other tests.
            version.CurVersion = "1.0.1";
            try
            {
                var newer = TestSetup.RunApp(TestSetup.NewDataFolder(), LogIn(account).Concat(new[] { "menu", "tap 关于", "tap 有新版本" }));
                Assert.Contains("(有新版本)", newer[5]);
                Assert.Contains("[open] http://app.mi.com/details?id=com.example.ytdiary", newer[6]);
            }
            finally { version.CurVersion = "1.0.0"; }
        }
    }
}
