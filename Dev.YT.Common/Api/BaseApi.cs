/*
 * Sends requests to the web service and turns the JSON reply into an ApiResult. Request builds the
 * address from a base URL, "api/", the controller and the action, then calls Post with a JSON body
 * or Get. Each of those uses a new HttpClient with a 20-second timeout and returns null for a
 * non-success status. Request turns null or empty text into a failed result, so HTTP failures and
 * empty replies look the same to callers.
 */
using Dev.Common.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Dev.YT.Common.Api
{
    public static class BaseApi
    {
        #region 基本方法
        /// <summary>
        /// A null postData is sent as an empty body. Timeouts and network errors are not caught
        /// here and reach the caller as exceptions.
        /// </summary>
        private static async Task<string> Post(string url, string postData)
        {
            using var client = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(20)
            };
            using var response = await client.PostAsync(url, new StringContent(postData ?? "", Encoding.UTF8, "application/json"));
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return null;
        }
        private static async Task<string> Get(string url)
        {
            using var client = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(20)
            };
            using var response = await client.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            return null;
        }
        /// <summary>
        /// apiUrl must end with "/" because only "api/" is appended after it. For example,
        /// controller "User" with action "LogIn" gives ApiBaseUrl + "api/User/LogIn".
        /// </summary>
        public static async Task<ApiResult<T>> Request<T>(string controller, string action, string postData = null, bool isPost = true, string apiUrl = Constant.ApiBaseUrl)
        {
            // DIARY_API_URL, when set, stands in for both service addresses (a server on this machine).
            apiUrl = Environment.GetEnvironmentVariable("DIARY_API_URL") ?? apiUrl;
            string json;
            if (isPost)
            {
                json = await Post(apiUrl + "api/" + controller + "/" + action, postData);
            }
            else
            {
                json = await Get(apiUrl + "api/" + controller + "/" + action);
            }
            if (string.IsNullOrEmpty(json))
            {
                // Code -1 marks a missing reply. ChangeForgotPassword passes this code straight
                // back to its caller.
                return new ApiResult<T>(false, -1, "服务器无响应", default(T));
            }
            return JsonConvert.DeserializeObject<ApiResult<T>>(json);
        }
        public static async Task<ApiResult> Request(string controller, string action, string postData, bool isPost = true, string apiUrl = Constant.ApiBaseUrl)
        {
            return await Request<object>(controller, action, postData, isPost, apiUrl);
        }
        #endregion
    }
}
