/*
 * Opens a SQLite connection meant for item type T and creates T's table during construction, so
 * callers such as BaseLogHelper can insert immediately.
 */
using SQLite;
using System;
using System.Reflection;

namespace Dev.Common
{
    public class SQLiteHelper<T> : SQLiteConnection
    {
        public SQLiteHelper(string databasePath, bool storeDateTimeAsTicks = true, Object key = null) : base(new SQLiteConnectionString(databasePath, storeDateTimeAsTicks, key))
        {
            var attributes = Attribute.GetCustomAttributes(typeof(SQLiteItemAttribute));
            if (attributes == null || attributes.Length == 0)
            {
                throw new Exception("T应该是SQLite存储类");
            }
            // CreateTable<T> adds T's table only if it is missing, so constructing the helper
            // again on every Log call reuses the existing table.
            CreateTable<T>();
        }
    }

    /// <summary>
    /// With Inherited set to false, a subclass of a marked model does not carry the mark.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class SQLiteItemAttribute : Attribute
    {
    }
}
