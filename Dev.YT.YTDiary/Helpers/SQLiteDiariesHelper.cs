/*
 * Binds the base SQLite diary helper to a fixed diaries.db file in the local application data
 * folder.
 */
using Dev.YT.YTDiary.Common;
using System;
using System.IO;

namespace Dev.YT.YTDiary.Helpers
{
    class SQLiteDiariesHelper : BaseSQLiteDiariesHelper
    {
        private static readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "diaries.db");
        public SQLiteDiariesHelper() : base(_path) { }
    }
}
