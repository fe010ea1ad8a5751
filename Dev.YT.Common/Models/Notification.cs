/*
 * Holds a notification as returned by CommonApi.GetNotifications. ID is the key but, unlike
 * Feedback, is not database-generated, and all five fields are required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dev.YT.Common.Models
{
    /// <summary>
    /// 系统通知
    /// </summary>
    public class Notification
    {
        [Key]
        [Required]
        public int ID { get; set; }
        [Required]
        public DateTime Time { get; set; }
        [Required]
        public string Title { get; set; }
        [Required]
        public string Content { get; set; }
        [Required]
        public string Which { get; set; }
    }
}
