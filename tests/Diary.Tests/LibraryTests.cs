/*
 * Tests library helpers in-process, with no server: AES round trips, version comparison, the
 * SQLite log and diary cache, conversion between yymmdd numbers and dates, and user rules. Each
 * database test writes to its own fresh file under TestSetup.DataFolder.
 */
using Dev.Common;
using Dev.Common.Cryptography;
using Dev.Common.Models;
using Dev.YT.Common;
using Dev.YT.Common.Models;
using Dev.YT.YTDiary;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Common.Models;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// These nested subclasses only pass a file path to the base constructor, which gives the
        /// tests a concrete type to create.
        /// </summary>
        class LogHelper : BaseLogHelper { public LogHelper(string path) : base(path) { } }
        class DiariesHelper : BaseSQLiteDiariesHelper { public DiariesHelper(string path) : base(path) { } }

        /// <summary>
        /// A 32-digit GUID prefix keeps every file unique, for example "3f2a…c1.db".
        /// </summary>
        static string NewFile(string name) => Path.Combine(TestSetup.DataFolder, Guid.NewGuid().ToString("N") + name);

        [Fact]
        public void Aes_RoundTrips_WithDefaultAndGivenKey()
        {
            var data = Encoding.UTF8.GetBytes("日记 diary 123");
            // This overload takes no key and uses a built-in key; the given-key overload below
            // must produce different ciphertext.
            var encrypted = Aes.Byte2Byte(data, OperationType.Encrypt);
            Assert.NotEqual(data, encrypted);
            Assert.Equal(data, Aes.Byte2Byte(encrypted, OperationType.Decrypt));

            var key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
            var iv = Enumerable.Range(50, 16).Select(i => (byte)i).ToArray();
            var withKey = Aes.Byte2Byte(data, key, iv, OperationType.Encrypt);
            Assert.NotEqual(encrypted, withKey);
            Assert.Equal(data, Aes.Byte2Byte(withKey, key, iv, OperationType.Decrypt));
            // A null input yields null instead of an exception.
            Assert.Null(Aes.Byte2Byte(null, OperationType.Encrypt));
        }

        [Fact]
        public void VersionCompare_OrdersAndRejectsBadInput()
        {
            // Parts are compared as numbers, so 10 > 9 makes "1.10.0" the larger version even
            // though it sorts lower as a string.
            Assert.Equal(1, Dev.Common.Models.Version.Compare("1.10.0", "1.9.9"));
            Assert.Equal(-1, Dev.Common.Models.Version.Compare("1.2.3", "1.2.4"));
            Assert.Equal(0, Dev.Common.Models.Version.Compare("2.0", "2.0"));
            // An empty version throws ArgumentNullException, versions with different part counts
            // throw ArgumentException, and a non-numeric part also throws ArgumentException.
            Assert.Throws<ArgumentNullException>(() => Dev.Common.Models.Version.Compare("", "1.0"));
            Assert.Throws<ArgumentException>(() => Dev.Common.Models.Version.Compare("1.0", "1.0.0"));
            Assert.Throws<ArgumentException>(() => Dev.Common.Models.Version.Compare("1.a", "1.0"));
        }

        [Fact]
        public void LogHelper_StoresExceptionRow()
        {
            var path = NewFile(Dev.Common.Constant.LogExtendName);
            new LogHelper(path).Log(new ExceptionType { Exception = "boom", Detail = "here", Time = new DateTime(2024, 3, 1) });
            // The log file is opened again as a plain SQLiteHelper to read back exactly what Log
            // wrote.
            using var db = new SQLiteHelper<ExceptionType>(path, false);
            var row = Assert.Single(db.Table<ExceptionType>().ToList());
            Assert.Equal("boom", row.Exception);
            Assert.Equal(new DateTime(2024, 3, 1), row.Time);
        }

        [Fact]
        public void DiariesCache_PagesAcrossMonthAndYear()
        {
            using var db = new DiariesHelper(NewFile(".db"));
            // A user with no diaries gets -1 rather than 0.
            Assert.Equal(-1, db.GetLastTime(5));
            // These yymmdd days span a year end, the end of February and the leap day 240229.
            int[] days = { 231230, 231231, 240101, 240228, 240229, 240301, 240302 };
            db.InsertOrReplace(days.Select((d, i) => new Diary(d) { ID = i + 1, UserID = 5, Title = "t" + d }).ToList());
            // A diary of user 6 dated after all of user 5's days checks that queries filter by
            // user.
            db.InsertOrReplace(new[] { new Diary(240303) { ID = 100, UserID = 6 } }.ToList());
            Assert.Equal(240302, db.GetLastTime(5));

            // GetDiaries returns up to 3 diaries dated on or before 240301, newest first.
            var page = db.GetDiaries(240301, 3, 5);
            Assert.Equal(new[] { 240301, 240229, 240228 }, page.Select(d => d.Time));
            // The next page starts one calendar day before the oldest one shown: 240228 becomes
            // 240227 through DateTime. Plain integer subtraction would fail at a month start,
            // since 240301 - 1 gives 240300.
            Assert.Equal(new[] { 240101, 231231, 231230 }, db.GetDiaries(TimeFormateHelper.GetTime(TimeFormateHelper.GetDateTime(240228).AddDays(-1)), 10, 5).Select(d => d.Time));

            // ID 6 is the row for 240301 (index 5 + 1), so this replaces that row instead of
            // adding one.
            db.InsertOrReplace(new[] { new Diary(240301) { ID = 6, UserID = 5, Title = "edited" } }.ToList());
            Assert.Equal("edited", db.GetDiary(240301, 5).Title);
            Assert.Null(db.GetDiary(240303, 5));
            db.Delete(6);
            // Deleting an unknown ID does not throw.
            db.Delete(999);
            Assert.Null(db.GetDiary(240301, 5));
            // DeleteAll removes only user 5's rows, and user 6 keeps 240303.
            db.DeleteAll(5);
            Assert.Equal(-1, db.GetLastTime(5));
            Assert.Equal(240303, db.GetLastTime(6));
        }

        [Fact]
        public void TimeFormate_ConvertsBothWays()
        {
            Assert.Equal(new DateTime(2024, 2, 29), TimeFormateHelper.GetDateTime(240229));
            Assert.Equal(240301, TimeFormateHelper.GetTime(new DateTime(2024, 3, 1)));
            // 2009-12-31 becomes 91231 with its leading zero dropped, and the value still converts
            // back to the same date.
            Assert.Equal(new DateTime(2009, 12, 31), TimeFormateHelper.GetDateTime(TimeFormateHelper.GetTime(new DateTime(2009, 12, 31))));
            // The string "-1" maps to a DateTime of zero ticks.
            Assert.Equal(0, TimeFormateHelper.GetDateTime("-1").Ticks);
            // An eight-digit yyyymmdd value is not accepted.
            Assert.Throws<FormatException>(() => TimeFormateHelper.GetDateTime(20240301));
        }

        [Fact]
        public void UserHelper_Rules()
        {
            Assert.True(UserHelper.IsEmail("a.b@mail.example"));
            Assert.False(UserHelper.IsEmail("13800000000"));
            // Phone numbers need 11 digits and a leading 1, so ten digits or a leading 2 fail.
            Assert.True(UserHelper.IsPhoneNumber("13800000000"));
            Assert.False(UserHelper.IsPhoneNumber("1380000000"));
            Assert.False(UserHelper.IsPhoneNumber("23800000000"));

            // LogInUser is shared static state, so it is cleared before and after these checks.
            UserHelper.LogInUser = null;
            Assert.False(UserHelper.IsVip);
            // The user is a VIP only while VipDueTime lies in the future.
            UserHelper.LogInUser = new User { ID = 7, Email = "a@b.example", VipDueTime = DateTime.Now.AddDays(1) };
            Assert.True(UserHelper.IsVip);
            Assert.False(UserHelper.IsTestUser(null));
            // The no-argument form is false while user 7 is logged in.
            Assert.False(UserHelper.IsTestUser());
            UserHelper.LogInUser.VipDueTime = DateTime.Now.AddMinutes(-1);
            Assert.False(UserHelper.IsVip);
            // A test account is recognised by its phone number, its e-mail or its ID.
            Assert.True(UserHelper.IsTestUser(UserHelper.TestUser.PhoneNumber));
            Assert.True(UserHelper.IsTestUser(UserHelper.TestUserOld.Email));
            Assert.True(UserHelper.IsTestUser(UserHelper.TestUser.ID));
            UserHelper.LogInUser = null;
        }
    }
}
