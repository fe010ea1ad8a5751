/*
 * Runs diary scenarios through the app: paging the list, refreshing while a page loads, writing
 * and editing, an old RTF body, changing the day, deleting, weather lookup and error logging.
 * AccountWith signs up a new account, stores diaries through the API and returns the log-in
 * actions. Run puts those in front of the test's actions and drops the screens for the start and
 * the first two log-in steps. As a result, screen[0] is the view right after the log-in tap and
 * screen[k] follows the k-th action.
 */
using Dev.YT.Common;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Common.Models;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>The diary jobs, each from the start: the stand-in host running App against the test server.</summary>
    public class DiaryJobTests
    {
        public DiaryJobTests() => _ = TestSetup.Server;

        /// <summary>
        /// Formatted yy/MM/dd to match the dates on the list rows.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yy/MM/dd");

        /// <summary>A new account with diaries on the given days; returns the actions that log it in.</summary>
        static Task<string[]> AccountWithDiaries(params int[] days) => AccountWith(days.Select(day => new Diary(day) { Title = "d" + day, DiaryContent = Encoding.UTF8.GetBytes("第一行\n第二行") }).ToArray());

        /// <summary>A new account holding the given diaries; returns the actions that log it in.</summary>
        static async Task<string[]> AccountWith(params Diary[] diaries)
        {
            var account = TestSetup.NewEmail();
            await ServerApiTests.SignUp(account, "secret1");
            foreach (var diary in diaries)
                await DiaryApi.AddOrEditDiary(diary);
            UserHelper.LogInUser = null;
            return new[] { $"type 账号={account}", "type 密码=secret1", "tap 登录" };
        }

        static string[] Run(string[] logIn, params string[] actions) => TestSetup.RunApp(TestSetup.NewDataFolder(), logIn.Concat(actions).ToArray()).Skip(logIn.Length).ToArray();

        /// <summary>
        /// Counts the list rows, each of which starts with #.
        /// </summary>
        static int Rows(string screen) => screen.Split('\n').Count(line => line.StartsWith("#"));

        [Fact]
        public async Task ListPagesAcrossMonthAndYearStarts()
        {
            // The first page ends on 1 March and the second on 1 January; the third is short.
            var days = new[] { 240320, 240318, 240316, 240314, 240312, 240310, 240308, 240306, 240304, 240301,
                240229, 240228, 240220, 240210, 240201, 240131, 240120, 240110, 240105, 240101, 231231, 231230 };
            // The list shows 10 rows, then 20 after the first scroll, then 22 after the second.
            // The third scroll adds nothing, and refresh goes back to 10.
            var screen = Run(await AccountWithDiaries(days), "scroll", "scroll", "scroll", "refresh");
            Assert.Equal(10, Rows(screen[0]));
            Assert.Contains("#9 d240301 | 24/03/01", screen[0]);
            Assert.Equal(20, Rows(screen[1]));
            Assert.Contains("#10 d240229 | 24/02/29", screen[1]);
            Assert.Contains("#21 d231230 | 23/12/30", screen[2]);
            Assert.Equal(22, Rows(screen[3]));
            Assert.Equal(10, Rows(screen[4]));
            Assert.DoesNotContain("[alert]", string.Join("", screen));
        }

        [Fact]
        public async Task RefreshWhileAPageLoadsShowsTheFirstPage()
        {
            var days = new[] { 240312, 240311, 240310, 240309, 240308, 240307, 240306, 240305, 240304, 240303, 240302, 240301 };
            var logIn = await AccountWithDiaries(days);
            // logIn[0] is the "type 账号=<account>" action, so the text after = is the account.
            UserHelper.LogInUser = (await Dev.YT.Common.Api.UserApi.LogIn(logIn[0].Split('=')[1], "secret1")).Value;
            var list = new Dev.YT.YTDiary.ViewModels.DiariesViewModel();
            // The second page is still on its way when the list is pulled to refresh.
            TestSetup.OnMainLoop(() => { list.SetLocalLastTime(); list.Refresh.Execute(null); },
                () => { list.ItemAppearing.Execute(new Xamarin.Forms.ItemVisibilityEventArgs(list.NotifyDiarys.Last(), 9)); list.Refresh.Execute(null); });
            UserHelper.LogInUser = null;
            Assert.Equal(days.Take(10), list.NotifyDiarys.Select(diary => diary.Time));
        }

        [Fact]
        public async Task WriteReadAndEdit()
        {
            var logIn = await AccountWith(new Diary(240101) { Title = "d240101", DiaryContent = Encoding.UTF8.GetBytes("第一行\n第二行") }, new Diary(231231) { Title = "无字" });
            // \\n reaches the box as a backslash followed by n, and the viewer shows it as <br />.
            // After saving, the new diary is row 0 at screen[4].
            var screen = Run(logIn, "tap 新建", "type 日记标题=今天", "type 在这里输入日记内容=早上\\n晚上", "tap 保存",
                "row 0", "tap 编辑", "type 在这里输入日记内容=**好**", "tap 更多", "switch Markdown", "tap 保存", "row 0", "back", "row 1", "back", "row 2");
            Assert.Contains("#0 今天 | " + Today, screen[4]);
            Assert.Contains("#1 d240101", screen[4]);
            Assert.Contains("web: 早上<br />晚上", screen[5]);
            // With Markdown switched on, the row preview shows the raw text and the viewer renders
            // it as HTML.
            Assert.Contains("#0 今天 | " + Today + "  " + DateTime.Now.ToString("ddd") + " | **好**", screen[10]);
            Assert.Equal(3, Rows(screen[10]));
            Assert.Contains("web: <p><strong>好</strong></p>", screen[11]);
            Assert.Contains("web: 第一行<br />第二行", screen[13]);
            Assert.Contains("[日记标题: 无字]", screen[15]);
            // A diary with no body gives an empty web line.
            Assert.Equal("web: ", screen[15].Split('\n').Single(line => line.StartsWith("web: ")));
        }

        [Fact]
        public async Task OldRtfBodyReadsAsText()
        {
            var logIn = await AccountWith(new Diary(200101) { Title = "旧", DiaryContent = Encoding.UTF8.GetBytes(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 First \b line\b0\par Second line\par}") });
            var screen = Run(logIn, "row 0");
            // The preview flattens the RTF to plain text, and the viewer keeps the bold run as
            // strong.
            Assert.Contains("#0 旧 | 20/01/01  Wed | First line Second line", screen[0]);
            var web = screen[1].Split('\n').Single(line => line.StartsWith("web: "));
            Assert.Contains("<strong>line</strong>", web);
            Assert.Contains("Second line", web);
            Assert.DoesNotContain("rtf", web);
        }

        [Fact]
        public async Task ChangeDay()
        {
            // Out-of-range days are refused and leave the date at 2024-03-15. A day with a diary
            // opens that diary, and a free day opens empty. Leaving an edited day asks first, and
            // 不保存 drops the edit.
            var screen = Run(await AccountWithDiaries(240315, 240310), "row 0", "date 2099-01-01", "answer 关闭", "date 2009-12-31", "answer 关闭",
                "date 2024-03-10", "date 2024-03-11", "tap 更多", "type 日记标题=新的一天", "date 2024-03-15", "answer 不保存");
            Assert.Contains("[alert] 日期范围错误", screen[2]);
            Assert.Contains("[date: 2024-03-15]", screen[3]);
            Assert.Contains("[alert] 日期范围错误", screen[4]);
            Assert.Contains("[日记标题: d240310]", screen[6]);
            Assert.Contains("=== 24/03/11", screen[7]);
            Assert.Contains("[日记标题: ]", screen[7]);
            Assert.Contains("[alert] 未保存", screen[10]);
            Assert.Contains("[日记标题: d240315]", screen[11]);
        }

        [Fact]
        public async Task DeleteAndSaveOnLeaving()
        {
            // Answering 点错了 keeps the diary. Confirming deletes it and leaves one row. Going back
            // with an unsaved title asks first, and 保存 keeps the new title.
            var screen = Run(await AccountWithDiaries(240315, 240310), "row 1", "tap 删除", "answer 点错了", "tap 删除", "answer 确认",
                "row 0", "tap 编辑", "type 日记标题=改名", "back", "answer 保存", "refresh");
            Assert.Contains("[alert] 确认删除", screen[2]);
            Assert.Contains("=== 24/03/10", screen[3]);
            Assert.Contains("=== 晨光日记", screen[5]);
            Assert.Equal(1, Rows(screen[5]));
            Assert.Contains("[alert] 未保存", screen[9]);
            Assert.Contains("#0 改名 | 24/03/15", screen[11]);
            Assert.Equal(1, Rows(screen[11]));
        }

        [Fact]
        public async Task WeatherAndPlace()
        {
            var logIn = await AccountWithDiaries();
            // Without DIARY_LOCATION the app reports that location is not supported.
            var none = Run(logIn, "tap 新建", "tap 更多", "tap 获取");
            Assert.Contains("[alert] 获取失败: 不支持获取位置", none[3]);
            Environment.SetEnvironmentVariable("DIARY_LOCATION", "31.23,121.47");
            try
            {
                var screen = Run(logIn, "tap 新建", "tap 更多", "tap 获取");
                // GetWeather takes the two numbers of DIARY_LOCATION in reverse order. The field
                // must show the weather the server returns for them.
                var weather = DiaryApi.GetWeather(121.47, 31.23).Result.Value;
                Assert.Contains($"[这天天气怎样？: {weather}]", screen[3]);
            }
            finally { Environment.SetEnvironmentVariable("DIARY_LOCATION", null); }
        }

        [Fact]
        public async Task ErrorIsLoggedAndShared()
        {
            // A body the app cannot read: listing it fails in IncreaseDiaries, which reports through PopupHelper.ShowError.
            var logIn = await AccountWith(new Diary(240101) { Title = "坏的", DiaryContent = null });
            var data = TestSetup.NewDataFolder();
            // The error alert follows the log-in tap at screen[3], and answering 反馈 shares the log
            // file at screen[4].
            var screen = TestSetup.RunApp(data, logIn.Append("answer 反馈").ToArray());
            Assert.Contains("[alert] 未知错误", screen[3]);
            Assert.Contains($"[share] 映天日记日志: {data}/Diary.log1", screen[4]);
            // The log is a SQLite file of ExceptionType rows; disposing the helper at the end of
            // the test closes it.
            using var log = new Dev.Common.SQLiteHelper<Dev.Common.Models.ExceptionType>(System.IO.Path.Combine(data, "Diary.log1"), false);
            Assert.Contains(log.Table<Dev.Common.Models.ExceptionType>().ToList(), row => row.Detail == "IncreaseDiaries" && row.Which.StartsWith("Diary, "));
        }
    }
}
