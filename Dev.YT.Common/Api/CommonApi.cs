/*
 * Calls shared service endpoints to fetch and decrypt a token, list notifications, read version
 * data and check an update flag. Each method goes through BaseApi.Request, and most serialize an
 * anonymous object as the POST body. Enum arguments are sent by name, so AppName.Diary goes out as
 * "Diary".
 */
using Dev.Common.Cryptography;
using Dev.Common.Models;
using Dev.YT.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Aes = Dev.Common.Cryptography.Aes;

namespace Dev.YT.Common.Api
{
    public static class CommonApi
    {
        public static async Task<string> GetToken()
        {
            var result = await BaseApi.Request<string>("User", "GetToken");
            if (!result.Success) return null;
            try
            {
                // The token arrives Base64-encoded and encrypted, and is first decrypted with
                // PKCS7 padding. If that padding check throws, the same bytes are decrypted again
                // with zero padding and the trailing NUL characters are trimmed off. A Base64
                // format error is not caught.
                return Encoding.UTF8.GetString(Aes.Byte2Byte(Convert.FromBase64String(result.Value), OperationType.Decrypt, PaddingMode.PKCS7));
            }
            catch (CryptographicException)
            {
                return Encoding.UTF8.GetString(Aes.Byte2Byte(Convert.FromBase64String(result.Value), OperationType.Decrypt, PaddingMode.Zeros)).TrimEnd('\0');
            }
        }
        public static async Task<ApiResult<List<Notification>>> GetNotifications(DateTime minTime, DateTime maxTime, AppName appName, int count = 0)
        {
            var postJson = JsonConvert.SerializeObject(new
            {
                minTime,
                maxTime,
                appName = appName.ToString(),
                count
            });
            return await BaseApi.Request<List<Notification>>("Common", "GetNotifications", postJson);
        }
        public static async Task<ApiResult<Dev.Common.Models.Version>> GetVersion(AppName appName, Platform platform)
        {
            var postJson = JsonConvert.SerializeObject(new
            {
                appName = appName.ToString(),
                platform = platform.ToString()
            });
            return await BaseApi.Request<Dev.Common.Models.Version>("Common", "GetVersion", postJson);
        }
        public static async Task<ApiResult<bool>> IsUpdating(AppName appName)
        {
            // This is a GET to ApiExtendedUrl, not to the base URL. The reply maps each AppName to
            // a flag, and when the call succeeds the indexer requires appName to be one of its
            // keys.
            var result = await BaseApi.Request<Dictionary<AppName, bool>>("YT", "IsUpdating", isPost: false, apiUrl: Constant.ApiExtendedUrl);
            return new ApiResult<bool>(result.Success, result.Code, result.Message, result.Success ? result.Value[appName] : false);
        }
    }
}
