/*
 * Checks app parts on their own, outside a full app run: the settings store, the value converters,
 * the avatar shrinker and the VIP page. Convert calls a converter the way a binding would, with
 * object as the target type and the invariant culture. Tests that need a logged-in user set
 * UserHelper.LogInUser and clear it afterwards.
 */
using Dev.YT.Common;
using Dev.YT.Common.Models;
using Dev.YT.YTDiary.Converters;
using Dev.YT.YTDiary.Helpers;
using SkiaSharp;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class AppPartTests
    {
        static object Convert(Xamarin.Forms.IValueConverter converter, object value, object parameter = null) => converter.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        [Fact]
        public void SettingHelper_KeepsValuesAndEncryptsThePassword()
        {
            var settings = new SettingHelper();
            settings["Theme"] = "dark";
            settings.Account = "me@mail.example";
            settings.Password = "secret1";
            // A second instance reads what the first one wrote, so the values outlive the
            // instance. A missing key reads as an empty string, and an empty key throws.
            var reopened = new SettingHelper();
            Assert.Equal("dark", reopened["Theme"]);
            Assert.Equal("", reopened["Missing"]);
            Assert.Equal("me@mail.example", reopened.Account);
            Assert.Equal("secret1", reopened.Password);
            // The raw Password entry differs from the plain text, while the Password property
            // gives the plain text back.
            Assert.NotEqual("secret1", reopened["Password"]);
            Assert.Throws<Exception>(() => reopened[""]);
            // Clearing the password through one instance reads back as an empty string through the
            // other.
            reopened.Password = null;
            Assert.Equal("", settings.Password);

            // SetAvatar writes the bytes to HeadImagePath, and null deletes the file.
            settings.SetAvatar(new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(settings.HeadImagePath));
            settings.SetAvatar(null);
            Assert.False(File.Exists(settings.HeadImagePath));
        }

        [Fact]
        public void AddedConverters_FollowTheirBindings()
        {
            Assert.Equal(false, Convert(new BooleanConverter(), true));
            Assert.Equal("发送", Convert(new NumToSendTipConverter(), 0));
            Assert.Equal("59秒", Convert(new NumToSendTipConverter(), 59));
            Assert.Equal(true, Convert(new IsStringEmptyToBooleanConverter(), ""));
            Assert.Equal(false, Convert(new IsStringEmptyToBooleanConverter(), "a"));
            Assert.Equal("无标题", Convert(new IsStringEmptyToTipConverter(), null, "无标题"));
            Assert.Equal("标题", Convert(new IsStringEmptyToTipConverter(), "标题", "无标题"));
            var dates = new IntTimeToDateTimeConverter();
            // 240229 is read as yyMMdd, so it gives 2024-02-29; 0 gives today.
            Assert.Equal(new DateTime(2024, 2, 29), Convert(dates, 240229));
            Assert.Equal(DateTime.Today, Convert(dates, 0));
            Assert.Equal(true, Convert(new IsTodayConverter(), int.Parse(DateTime.Now.ToString("yyMMdd"))));
            Assert.Equal(false, Convert(new IsTodayConverter(), int.Parse(DateTime.Now.AddDays(-1).ToString("yyMMdd"))));
            // CRLF and LF breaks each become a single space.
            Assert.Equal("第一行 第二行 第三行", Convert(new StrRemoveLineConverter(), "第一行\r\n第二行\n第三行"));
            // IsMyIDConverter compares against LogInUser.ID, so 9 matches and 10 does not.
            UserHelper.LogInUser = new User { ID = 9 };
            Assert.Equal(true, Convert(new IsMyIDConverter(), 9));
            Assert.Equal(false, Convert(new IsMyIDConverter(), 10));
            UserHelper.LogInUser = null;
        }

        [Fact]
        public async Task ImageHelper_MakesSmallSquareJpeg()
        {
            // Seeded random noise compresses poorly, which puts the 10 KiB limit under strain;
            // seed 1 keeps the picture the same on every run.
            var random = new Random(1);
            using var bitmap = new SKBitmap(900, 700);
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    bitmap.SetPixel(x, y, new SKColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256)));
            var png = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();

            var jpeg = await ImageHelper.GetHeadImage(png);
            Assert.InRange(jpeg.Length, 1, 10 * 1024);
            using var codec = SKCodec.Create(new MemoryStream(jpeg));
            Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
            Assert.Equal(new SKSizeI(132, 132), codec.Info.Size);
        }

        [Fact]
        public void VipPage_Opens()
        {
            // The page's content must be a StackLayout whose only child is a Label with text.
            var page = new Dev.YT.YTDiary.Views.VipPage();
            var label = Assert.IsType<Xamarin.Forms.Label>(Assert.Single(((Xamarin.Forms.StackLayout)page.Content).Children));
            Assert.False(string.IsNullOrEmpty(label.Text));
        }
    }
}
