/*
 * Checks log-in by hand, the logged-in start that follows it, and the start-time log-in when the
 * server does not answer. One data folder carries the saved account across all three runs. The
 * port from FreePort gives an address that nothing is expected to listen on.
 */
using Dev.YT.Common;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Common.Models;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class AppStartTests
    {
        public AppStartTests() => _ = TestSetup.Server;

        [Fact]
        public async Task LogInThenStartLoggedIn()
        {
            var account = TestSetup.NewEmail();
            await ServerApiTests.SignUp(account, "secret1");
            // Added through the API before LogInUser is cleared, so the diary belongs to the
            // account just signed up.
            await DiaryApi.AddOrEditDiary(new Diary(240301) { Title = "三月", DiaryContent = Encoding.UTF8.GetBytes("春天") });
            UserHelper.LogInUser = null;
            var data = TestSetup.NewDataFolder();

            // Tapping log-in with no account gives an error at screen[1], and with no password at
            // screen[3]. A wrong password gives an alert at screen[5]. The right one opens the
            // diary list at screen[8], and the menu shows the account at screen[9].
            var screen = TestSetup.RunApp(data, "tap 登录", $"type 账号={account}", "tap 登录", "type 密码=wrong1", "tap 登录", "answer 确定", "type 密码=secret1", "tap 登录", "menu");
            Assert.StartsWith("=== LoginPage", screen[0]);
            Assert.Contains("[HUD error] 请输入账号", screen[1]);
            Assert.Contains("[HUD error] 请输入密码", screen[3]);
            Assert.Contains("[alert] 登录失败: 用户名或密码错误", screen[5]);
            Assert.Contains("=== LoginPage", screen[6]);
            Assert.Contains("=== 晨光日记 (DiariesPage)", screen[8]);
            Assert.Contains("#0 三月 | 24/03/01", screen[8]);
            Assert.Contains(account, screen[9]);

            // With no actions, the saved account alone takes the start straight to the diary list.
            var restarted = TestSetup.RunApp(data);
            Assert.StartsWith("=== 晨光日记 (DiariesPage)", restarted[0]);
            Assert.Contains("#0 三月 | 24/03/01", restarted[0]);

            // With the server out of reach, the start's own log-in says so and goes to the log-in page.
            var offline = TestSetup.RunAppAt($"http://127.0.0.1:{TestSetup.FreePort()}/", data, "answer 确定");
            Assert.Contains("[alert] 登录失败: 服务器连接错误", offline[0]);
            Assert.Contains("=== LoginPage", offline[1]);
        }
    }
}
