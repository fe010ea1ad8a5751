/*
 * SQLite row model for one logged exception. ID is assigned automatically on insert, and
 * BaseLogHelper writes these rows with Time stored as text.
 */
using SQLite;
using System;

namespace Dev.Common.Models
{
    [SQLiteItem]
    public class ExceptionType
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Version { get; set; }
        public DateTime Time { get; set; }
        public string Exception { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string DeviceModel { get; set; }
        public string Detail { get; set; }
        public string Which { get; set; }
    }
}
