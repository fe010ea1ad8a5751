/*
 * Holds a shared constant: the extension used for log files.
 */
namespace Dev.Common
{
    public static class Constant
    {
        /// <summary>
        /// 日志文件扩展名
        /// </summary>
        public const string LogExtendName = ".log1";
    }
}
