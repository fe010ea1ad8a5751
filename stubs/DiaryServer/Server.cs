using Dev.Common.Cryptography;
using Dev.Common.Models;
using Dev.YT.Common;
using Dev.YT.Common.Models;
using Dev.YT.YTDiary.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Aes = Dev.Common.Cryptography.Aes;

namespace DiaryServer
{
    /// <summary>Answers the client's calls as ApiResult JSON from users, codes, diaries and links kept in memory.</summary>
    public class Server : IDisposable
    {
        readonly Settings _settings;
        readonly TextWriter _output;
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Func<JToken, ApiResult>> _actions;
        readonly object _lock = new object();
        readonly List<User> _users = new List<User>();
        readonly Dictionary<string, Captcha> _captchas = new Dictionary<string, Captcha>();
        readonly List<Recommend> _recommends = new List<Recommend>();
        readonly List<Token> _tokens = new List<Token>();
        readonly List<Diary> _diaries = new List<Diary>();
        /// <summary>Each user's one invitation, by the inviting user's ID.</summary>
        readonly Dictionary<int, DiaryConection> _connections = new Dictionary<int, DiaryConection>();
        readonly Random _random = new Random();
        int _nextUserID, _nextDiaryID = 1, _nextConnectionID = 1;

        public Server(Settings settings, TextWriter output)
        {
            _settings = settings;
            _output = output;
            if (settings.TestUser != null)
            {
                settings.TestUser.SignUpTime = settings.TestUser.VipDueTime = DateTime.Now;
                _users.Add(settings.TestUser);
            }
            _nextUserID = _users.Select(u => u.ID).DefaultIfEmpty(0).Max() + 1;
            _actions = new Dictionary<string, Func<JToken, ApiResult>>(StringComparer.OrdinalIgnoreCase)
            {
                ["User/LogIn"] = LogIn,
                ["User/AddUser"] = AddUser,
                ["User/GetUserLite"] = body => Ok(Lite(Find((int)body))),
                ["User/ExistUser"] = body => Ok(FindByAccount((string)body) != null),
                ["User/SendCaptchaEmail"] = body => SendCaptcha((string)body, "e-mail"),
                ["User/SendCaptchaSms"] = body => SendCaptcha((string)body, "SMS"),
                ["User/ChangeEmail"] = body => ChangeAccount(body, (string)Get(body, "email"), (u, v) => u.Email = v),
                ["User/ChangePhoneNumber"] = body => ChangeAccount(body, (string)Get(body, "phoneNumber"), (u, v) => u.PhoneNumber = v),
                ["User/ChangePassword"] = body => Change(body, "oldPassword", u => u.Password = (string)Get(body, "password")),
                ["User/ChangeForgotPassword"] = ChangeForgotPassword,
                ["User/ChangeUserName"] = body => Change(body, "password", u => u.UserName = (string)Get(body, "userName")),
                ["User/ChangeHeadImage"] = body => Change(body, "password", u => u.HeadImage = Convert.FromBase64String((string)Get(body, "headImage"))),
                ["User/AddOrGetRecommend"] = body => Ok(Recommend((int)body)),
                ["User/GetToken"] = body => Ok(GetToken()),
                ["User/appendVip"] = AppendVip,
                ["Common/GetNotifications"] = GetNotifications,
                ["Common/GetVersion"] = body => Ok(_settings.Versions.FirstOrDefault(v => v.AppName == (string)Get(body, "appName") && v.Platform == (string)Get(body, "platform"))),
                ["YT/IsUpdating"] = body => IsUpdating(),
                ["Diary/GetDiaries"] = body => WithUser(body, u => Ok(Page(u.ID, body))),
                ["Diary/GetConnectionDiaries"] = body => WithUser(body, u => Partner(u.ID) == (int)Get(body, "ShareUserID") ? Ok(Page(Partner(u.ID), body)) : new ApiResult(false, -2, "未连接")),
                ["Diary/GetDiary"] = body => WithUser(body, u => _diaries.FirstOrDefault(d => d.UserID == u.ID && d.Time == (int)Get(body, "Time")) is Diary d ? Ok(d) : new ApiResult(false, -2, "未找到")),
                ["Diary/AddOrEditDiary"] = AddOrEditDiary,
                ["Diary/DeleteDiary"] = body => WithUser(body, u => _diaries.RemoveAll(d => d.ID == (int)Get(body, "DiaryID") && d.UserID == u.ID) > 0 ? Ok(true) : new ApiResult(false, -2, "未找到")),
                ["Diary/GetWeather"] = body => Ok(Weather((double)Get(body, "Lng"), (double)Get(body, "Lat"))),
                ["Diary/GetLocation"] = body => Ok(Location((double)Get(body, "Lng"), (double)Get(body, "Lat"))),
                ["Diary/ExistDiaryConnectionTogether"] = body => Ok(Partner((int)body)),
                ["Diary/AddDiaryConnection"] = AddDiaryConnection,
                ["Diary/SendShareEmail"] = body => Send((string)Get(body, "to"), "e-mail", $"{Get(body, "user")} invites you to a shared diary"),
                ["Diary/SendShareSms"] = body => Send((string)Get(body, "to"), "SMS", $"{Get(body, "user")} invites you to a shared diary"),
                ["Diary/DeleteDiaryConnection"] = DeleteDiaryConnection,
                ["Diary/Version"] = body => Ok(_settings.Versions.FirstOrDefault(v => v.AppName == AppName.Diary.ToString() && v.Platform == (string)body)?.CurVersion),
                ["Diary/MustUpdate"] = body => Ok(_settings.MustUpdate.TryGetValue((string)body, out bool must) && must),
            };
        }

        public string Url => $"http://127.0.0.1:{_settings.Port}/";

        public void Start()
        {
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose() => _listener.Close();

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var response = context.Response;
            try
            {
                if (parts.Length != 3 || parts[0] != "api" || !_actions.TryGetValue(parts[1] + "/" + parts[2], out var action))
                {
                    response.StatusCode = 404;
                    return;
                }
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                ApiResult result;
                lock (_lock)
                    result = action(string.IsNullOrWhiteSpace(text) ? JValue.CreateNull() : JToken.Parse(text));
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                response.ContentType = "application/json; charset=utf-8";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                _output.WriteLine($"error in {context.Request.Url.AbsolutePath}: {ex.Message}");
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        static ApiResult Ok<T>(T value) => new ApiResult<T>(true, 1, "", value);

        static JToken Get(JToken body, string name) => ((JObject)body).GetValue(name, StringComparison.OrdinalIgnoreCase);

        User Find(int id) => _users.FirstOrDefault(u => u.ID == id);

        User FindByAccount(string account) => string.IsNullOrEmpty(account) ? null : _users.FirstOrDefault(u => u.Email == account || u.PhoneNumber == account);

        static User Lite(User user) => user == null ? null : new User { ID = user.ID, UserName = user.UserName, Email = user.Email, PhoneNumber = user.PhoneNumber, HeadImage = user.HeadImage, IsActive = user.IsActive, SignUpTime = user.SignUpTime, VipDueTime = user.VipDueTime };

        /// <summary>Runs the call for the user whose ID and password the body sends, or refuses it.</summary>
        ApiResult WithUser(JToken body, Func<User, ApiResult> call, string idName = "UserID", string passwordName = "UserPassword")
        {
            var user = Find((int?)Get(body, idName) ?? 0);
            if (user == null || user.Password != (string)Get(body, passwordName))
                return new ApiResult(false, -1, "用户名或密码错误");
            return call(user);
        }

        ApiResult Change(JToken body, string passwordName, Action<User> change) => WithUser(body, u => { change(u); return Ok(true); }, "id", passwordName);

        ApiResult LogIn(JToken body)
        {
            var user = FindByAccount((string)Get(body, "account"));
            if (user == null || user.Password != (string)Get(body, "password"))
                return new ApiResult(false, 0, "用户名或密码错误");
            return Ok(user);
        }

        ApiResult Send(string to, string by, string message)
        {
            _output.WriteLine($"{by} to {to}: {message}");
            return Ok(true);
        }

        ApiResult SendCaptcha(string account, string by)
        {
            var code = _random.Next(0, 1000000).ToString("D6");
            _captchas[account] = new Captcha { Account = account, Value = code, Time = DateTime.Now };
            return Send(account, by, "captcha " + code);
        }

        /// <summary>Takes the account's code once it matches.</summary>
        bool UseCaptcha(string account, string code)
        {
            if (account == null || !_captchas.TryGetValue(account, out var captcha) || captcha.Value != code) return false;
            _captchas.Remove(account);
            return true;
        }

        ApiResult AddUser(JToken body)
        {
            var user = Get(body, "user").ToObject<User>();
            var account = string.IsNullOrEmpty(user.Email) ? user.PhoneNumber : user.Email;
            var recommendID = (string)Get(body, "recommend");
            var recommend = _recommends.FirstOrDefault(r => r.RecommendID == recommendID);
            if (FindByAccount(account) != null) return new ApiResult<int>(false, 0, "该账号已注册");
            if (!string.IsNullOrEmpty(recommendID) && recommend == null) return new ApiResult<int>(false, -2, "不存在该推荐码");
            if (!UseCaptcha(account, (string)Get(body, "code"))) return new ApiResult<int>(false, -3, "验证码不正确");
            if (recommend != null) recommend.SucceedNum++;
            user.ID = _nextUserID++;
            user.SignUpTime = DateTime.Now;
            user.VipDueTime = DateTime.Now.AddDays(recommend == null ? 20 : 30);
            user.IsActive = true;
            _users.Add(user);
            return Ok(user.ID);
        }

        ApiResult ChangeAccount(JToken body, string account, Action<User, string> change) => WithUser(body, u =>
        {
            if (!UseCaptcha(account, (string)Get(body, "code"))) return new ApiResult(false, -4, "验证码不正确");
            if (FindByAccount(account) != null) return new ApiResult(false, -3, "该账号已注册");
            change(u, account);
            return Ok(true);
        }, "id", "oldPassword");

        ApiResult ChangeForgotPassword(JToken body)
        {
            var account = (string)Get(body, "account");
            var user = FindByAccount(account);
            if (user == null) return new ApiResult(false, -2, "不存在该账号");
            if (!UseCaptcha(account, (string)Get(body, "code"))) return new ApiResult(false, 0, "验证码不正确");
            user.Password = (string)Get(body, "newPassword");
            return new ApiResult(true, 1, "");
        }

        Recommend Recommend(int userID)
        {
            if (Find(userID) == null) return null;
            var recommend = _recommends.FirstOrDefault(r => r.ID == userID);
            if (recommend == null)
                _recommends.Add(recommend = new Recommend { ID = userID, RecommendID = _random.Next(0, 100000000).ToString("D8") });
            return recommend;
        }

        string GetToken()
        {
            var token = new Token { Value = Guid.NewGuid().ToString("N"), Time = DateTime.Now };
            _tokens.Add(token);
            return Convert.ToBase64String(Aes.Byte2Byte(Encoding.UTF8.GetBytes(token.Value), OperationType.Encrypt, PaddingMode.PKCS7));
        }

        /// <summary>Billing: checks the content against a token it gave, then answers unpaid, as no payment can be had here.</summary>
        ApiResult AppendVip(JToken body)
        {
            string content;
            try { content = Encoding.UTF8.GetString(Aes.Byte2Byte(Convert.FromBase64String((string)Get(body, "content")), OperationType.Decrypt, PaddingMode.PKCS7)); }
            catch (Exception) { return new ApiResult<DateTime>(false, -2, "校验失败"); }
            var parts = content.Split('\'');
            var token = parts.Length == 3 ? _tokens.FirstOrDefault(t => t.Value == parts[2]) : null;
            if (token == null || parts[0] != (string)Get(body, "id") || parts[1] != (string)Get(body, "days"))
                return new ApiResult<DateTime>(false, -2, "校验失败");
            _tokens.Remove(token);
            return new ApiResult<DateTime>(false, 0, "未付款");
        }

        ApiResult GetNotifications(JToken body)
        {
            DateTime min = (DateTime)Get(body, "minTime"), max = (DateTime)Get(body, "maxTime");
            var app = (string)Get(body, "appName");
            var count = (int)Get(body, "count");
            var found = _settings.Notifications.Where(n => (n.Which == app || n.Which == AppName.All.ToString()) && n.Time >= min && n.Time <= max).OrderByDescending(n => n.Time);
            return Ok((count > 0 ? found.Take(count) : found).ToList());
        }

        ApiResult IsUpdating()
        {
            var flags = Enum.GetValues(typeof(AppName)).Cast<AppName>().ToDictionary(a => a, a => _settings.IsUpdating.Any(i => i.Value && (i.AppName == a.ToString() || i.AppName == AppName.All.ToString())));
            var message = string.Join("\n", _settings.IsUpdating.Where(i => i.Value && !string.IsNullOrEmpty(i.MoreInfo)).Select(i => i.MoreInfo));
            return new ApiResult<Dictionary<AppName, bool>>(true, 1, message, flags);
        }

        List<Diary> Page(int userID, JToken body) => _diaries.Where(d => d.UserID == userID && d.Time <= (int)Get(body, "TimeIndex")).OrderByDescending(d => d.Time).Take((int)Get(body, "Count")).ToList();

        ApiResult AddOrEditDiary(JToken body) => WithUser(body, u =>
        {
            var diary = Get(body, "Diary").ToObject<Diary>();
            var old = _diaries.FirstOrDefault(d => d.ID == diary.ID);
            if (diary.ID != 0 && (old == null || old.UserID != u.ID)) return new ApiResult<int>(false, -2, "未找到");
            if (old != null) _diaries.Remove(old);
            else diary.ID = _nextDiaryID++;
            diary.UserID = u.ID;
            _diaries.Add(diary);
            return Ok(diary.ID);
        });

        static readonly string[] Weathers = { "晴", "多云", "阴", "小雨", "大风", "雪" };

        /// <summary>Stand-in for a weather service: the same place gives the same weather.</summary>
        static string Weather(double lng, double lat) => Weathers[(int)(Math.Abs(Math.Round(lng) * 31 + Math.Round(lat)) % Weathers.Length)];

        /// <summary>Stand-in for a place service: the place as its coordinates.</summary>
        static string Location(double lng, double lat) => $"{(lat >= 0 ? "北纬" : "南纬")}{Math.Abs(lat):F2}° {(lng >= 0 ? "东经" : "西经")}{Math.Abs(lng):F2}°";

        /// <summary>The partner's ID once both have invited each other, else 0.</summary>
        int Partner(int userID) => _connections.TryGetValue(userID, out var mine) && _connections.TryGetValue(mine.AnotherID, out var theirs) && theirs.AnotherID == userID ? mine.AnotherID : 0;

        ApiResult AddDiaryConnection(JToken body) => WithUser(body, u =>
        {
            var another = FindByAccount((string)Get(body, "AnotherAccount"));
            if (another == null) return new ApiResult<int>(false, -3, "不存在该账号");
            _connections[u.ID] = new DiaryConection { ID = _nextConnectionID++, AnotherID = another.ID };
            return Ok(Partner(u.ID));
        });

        ApiResult DeleteDiaryConnection(JToken body) => WithUser(body, u =>
        {
            if (_connections.TryGetValue(u.ID, out var mine) && _connections.TryGetValue(mine.AnotherID, out var theirs) && theirs.AnotherID == u.ID)
                _connections.Remove(mine.AnotherID);
            _connections.Remove(u.ID);
            return Ok(true);
        });
    }
}
