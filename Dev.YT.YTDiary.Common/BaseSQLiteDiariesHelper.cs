/*
 * Reads and writes Diary rows in a local SQLite table, always filtered by user, where Time holds a
 * day as a yyMMdd integer. GetLastTime and GetDiaries together let a caller page backward from the
 * newest day.
 */
using Dev.Common;
using Dev.YT.Common;
using Dev.YT.YTDiary.Common;
using Dev.YT.YTDiary.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dev.YT.YTDiary.Common
{
    public abstract class BaseSQLiteDiariesHelper : SQLiteHelper<Diary>
    {
        public BaseSQLiteDiariesHelper(string path) : base(path)
        {
        }

        /// <summary>
        /// Returns the newest Time for the user, or -1 when the user has no rows;
        /// TimeFormateHelper.GetDateTime turns -1 into DateTime(0).
        /// </summary>
        public int GetLastTime(int userID)
        {
            var diary = Table<Diary>().Where(item => item.UserID == userID).OrderByDescending(item => item.Time).FirstOrDefault();
            if (diary == null) return -1;
            return diary.Time;
        }

        public List<Diary> GetDiaries(int timeIndex, int count, int userID)
        {
            // Gives up to count rows on or before timeIndex, newest first; passing a page's oldest
            // Time as the next timeIndex returns that row again.
            return Table<Diary>().Where(item => item.UserID == userID && item.Time <= timeIndex).OrderByDescending(item => item.Time).Take(count).ToList();
        }

        public void InsertOrReplace(List<Diary> diaries)
        {
            foreach (var item in diaries)
            {
                base.InsertOrReplace(item);
            }
        }

        public Diary GetDiary(int time, int userID)
        {
            var diaries = Table<Diary>().Where(item => item.UserID == userID && item.Time == time);
            if (diaries.Count() > 0)
                return diaries.FirstOrDefault();
            return null;
        }

        public void DeleteAll(int userID)
        {
            Table<Diary>().Delete(item => item.UserID == userID);
        }

        public void Delete(int id)
        {
            if (Table<Diary>().Where(item => item.ID == id).Count() > 0)
                Delete<Diary>(id);
        }

    }
}
