namespace Dev.Common.Models
{
    public class ApiResult<T> : ApiResult
    {
        public ApiResult(bool success = false, int code = -1, string message = "", T value = default) : base(success, code, message)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
