 /*
  * Client calls for the Diary controller: each method serializes its arguments to JSON and hands
  * the controller name, action name and body to BaseApi.Request. Most actions send the logged-in
  * user's ID and Password from UserHelper.LogInUser, so a user must be logged in first, or reading
  * LogInUser's members throws. GetWeather and GetLocation send only coordinates, and
  * ExistDiaryConnectionTogether sends the bare user ID as its body.
  */
 using Dev.Common.Models;
using Dev.YT.Common;
using Dev.YT.Common.Api;
using Dev.YT.YTDiary.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Dev.YT.YTDiary.Common
{
    public static class DiaryApi
    {
        private const string ControllerName = "Diary";

        /// <summary>
        /// The parameters match those of BaseSQLiteDiariesHelper.GetDiaries, but the user comes
        /// from LogInUser rather than from an argument.
        /// </summary>
        public static async Task<ApiResult<List<Diary>>> GetDiaries(int timeIndex, int count) => await BaseApi.Request<List<Diary>>(ControllerName, "GetDiaries", JsonConvert.SerializeObject(new { UserID = UserHelper.LogInUser.ID, UserPassword = UserHelper.LogInUser.Password, TimeIndex = timeIndex, Count = count }));

        /// <summary>
        /// Adds ShareUserID to the same body that GetDiaries sends.
        /// </summary>
        public static async Task<ApiResult<List<Diary>>> GetConnectionDiaries(int shareUserID, int timeIndex, int count) => await BaseApi.Request<List<Diary>>(ControllerName, "GetConnectionDiaries", JsonConvert.SerializeObject(new { UserID = UserHelper.LogInUser.ID, UserPassword = UserHelper.LogInUser.Password, ShareUserID = shareUserID, TimeIndex = timeIndex, Count = count }));


        public static async Task<ApiResult<Diary>> GetDiary(int time) => await BaseApi.Request<Diary>(ControllerName, "GetDiary", JsonConvert.SerializeObject(new { UserID = UserHelper.LogInUser.ID, UserPassword = UserHelper.LogInUser.Password, Time = time }));

        public static async Task<ApiResult<int>> AddOrEditDiary(Diary diary) => await BaseApi.Request<int>(ControllerName, "AddOrEditDiary", JsonConvert.SerializeObject(new { UserID = UserHelper.LogInUser.ID, UserPassword = UserHelper.LogInUser.Password, Diary = diary }));

        public static async Task<ApiResult> DeleteDiary(int diaryID) => await BaseApi.Request(ControllerName, "DeleteDiary", JsonConvert.SerializeObject(new { UserID = UserHelper.LogInUser.ID, UserPassword = UserHelper.LogInUser.Password, DiaryID = diaryID }));


        public static async Task<ApiResult<string>> GetWeather(double lng,double lat) => await BaseApi.Request<string>(ControllerName, "GetWeather", JsonConvert.SerializeObject(new { Lng = lng,Lat=lat}));

        public static async Task<ApiResult<string>> GetLocation(double lng, double lat) => await BaseApi.Request<string>(ControllerName, "GetLocation", JsonConvert.SerializeObject(new { Lng = lng, Lat = lat }));


        public static async Task<ApiResult<int>> ExistDiaryConnectionTogether() => await BaseApi.Request<int>(ControllerName, "ExistDiaryConnectionTogether", UserHelper.LogInUser.ID.ToString());
        public static async Task<ApiResult<int>> AddDiaryConnection(string anotherAccount) => await BaseApi.Request<int>(ControllerName, "AddDiaryConnection", JsonConvert.SerializeObject(new { UserID = UserHelper.LogInUser.ID, UserPassword = UserHelper.LogInUser.Password, AnotherAccount = anotherAccount }));

        /// <summary>
        /// The sender label falls back from UserName to PhoneNumber to Email and takes the first
        /// non-empty one. The target picks the action: SendShareEmail when UserHelper.IsEmail(to)
        /// is true, SendShareSms otherwise. The ApiResult is discarded, so callers never see a
        /// failure.
        /// </summary>
        public static async Task SendShareNotify(string to)
        {
            var user = UserHelper.LogInUser.UserName;
            if (string.IsNullOrEmpty(user))
                user = UserHelper.LogInUser.PhoneNumber;
            if (string.IsNullOrEmpty(user))
                user = UserHelper.LogInUser.Email;
            // Unlike the other bodies, the property names here are lowercase user and to.
            await BaseApi.Request(ControllerName, UserHelper.IsEmail(to) ? "SendShareEmail" : "SendShareSms", JsonConvert.SerializeObject(new { user = user, to = to }));

        }

        public static async Task<ApiResult> DeleteDiaryConnection() => await BaseApi.Request(ControllerName, "DeleteDiaryConnection", JsonConvert.SerializeObject(new { UserID = UserHelper.LogInUser.ID, UserPassword = UserHelper.LogInUser.Password}));

        /// <summary>
        /// In a verbatim interpolated string each doubled quote yields one quote, so the body is
        /// which wrapped in double quotes, a JSON string literal.
        /// </summary>
        public static async Task<ApiResult<string>> Version(string which) => await BaseApi.Request<string>(ControllerName, "Version", @$"""{which}""");

        public static async Task<ApiResult<bool>> MustUpdate(string which) => await BaseApi.Request<bool>(ControllerName, "MustUpdate", @$"""{which}""");

    }
}
