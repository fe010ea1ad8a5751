/*
 * Diary is a diary entry mapped both for local SQLite and through DataAnnotations schema
 * attributes, and each length limit is declared for both. Every constructor ends in the copy
 * constructor, which either copies another diary or fills in defaults for a new entry.
 */
using Dev.YT.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using SQLite;
using Dev.Common;

namespace Dev.YT.YTDiary.Common.Models
{
    [SQLiteItem]
    public class Diary
    {
        public Diary():this(null)
        {
    
        }

        /// <summary>
        /// The defaults are filled in first, and then Time is overwritten.
        /// </summary>
        public Diary(int time):this(null)
        {
            Time = time;
        }

        public Diary(Diary diary)
        {
            if(diary!=null)
            {
                ID = diary.ID;
                UserID = diary.UserID;
                Title = diary.Title;
                LastEditTime = diary.LastEditTime;
                Time = diary.Time;                
                // The byte array is assigned, not cloned, so both diaries share one content
                // buffer.
                DiaryContent = diary.DiaryContent;
                Weather = diary.Weather;
                Location = diary.Location;
                Feelings = diary.Feelings;
                UseMarkdown = diary.UseMarkdown;
            }
            else
            {
                ID = 0;                
                DiaryContent   = new byte[0];
                Feelings = string.Empty;
                Weather = string.Empty;
                // Today as a yyMMdd integer; Convert drops a leading zero, which
                // TimeFormateHelper.GetDateTime(int) restores with D6.
                Time = Convert.ToInt32(DateTime.Now.ToString("yyMMdd", CultureInfo.InvariantCulture));
                Title = string.Empty;
                Location = string.Empty;
                UseMarkdown = false;
                // Without a logged-in user, the diary belongs to user 0.
                UserID = UserHelper.LogInUser == null ? 0: UserHelper.LogInUser.ID;
                LastEditTime = DateTime.Now;
            }
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        [PrimaryKey]
        public int ID { get; set; }

        [Required]
        public int UserID { get; set; }

        [SQLite.MaxLength(100)]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string Title { get; set; }

        [Required]
        public DateTime LastEditTime { get; set; }

        /// <summary>
        /// The day key in yyMMdd form, which the helper queries filter and sort on.
        /// </summary>
        [Required]
        public int Time { get; set; }

        /// <summary>
        /// Raw bytes; DiaryWithStrContent carries the text form alongside them.
        /// </summary>
        public byte[] DiaryContent { get; set; }

        [SQLite.MaxLength(100)]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string Weather { get; set; }

        [SQLite.MaxLength(100)]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string Location { get; set; }

        [SQLite.MaxLength(500)]
        [System.ComponentModel.DataAnnotations.MaxLength(500)]
        public string Feelings { get; set; }

        [Required]
        public bool UseMarkdown { get; set; }


  
    }
}
