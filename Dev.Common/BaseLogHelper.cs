/*
 * Stores exception records in a SQLite database whose path is fixed at construction. Each Log call
 * opens a connection, inserts one row, disposes the connection, and swallows any failure.
 */
using Dev.Common.Models;

namespace Dev.Common
{
    public abstract class BaseLogHelper
    {
        private readonly string _path;

        public BaseLogHelper(string path)
        {
            _path = path;
        }

        public void Log(ExceptionType exceptionType)
        {
            try
            {
                // Passing false stores DateTime values such as ExceptionType.Time as text instead
                // of ticks.
                using (var db = new SQLiteHelper<ExceptionType>(_path, false))
                {
                    db.Insert(exceptionType);
                }
            }
            catch
            {
            }
        }
    }
}
