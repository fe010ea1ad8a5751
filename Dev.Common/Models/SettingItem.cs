/*
 * SQLite key-value setting row. Key is the primary key, so a duplicate key cannot be inserted.
 */
using SQLite;

namespace Dev.Common.Models
{
    [SQLiteItem]
    public class SettingItem
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
