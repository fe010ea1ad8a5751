/*
 * Result envelope for API responses: a success flag, numeric code and message. A generic subclass
 * adds a typed payload.
 */
namespace Dev.Common.Models
{
    public class ApiResult
    {
        /// <summary>
        /// The defaults describe a failure, so new ApiResult() means Success false, Code -1 and an
        /// empty message.
        /// </summary>
        public ApiResult(bool success = false, int code = -1, string message = "")
        {
            Success = success;
            Code = code;
            Message = message;
        }

        public bool Success { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
    }

    public class ApiResult<T> : ApiResult
    {
        public ApiResult(bool success = false, int code = -1, string message = "", T value = default) : base(success, code, message)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
