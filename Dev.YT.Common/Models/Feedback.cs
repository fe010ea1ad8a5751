/*
 * The database assigns ID as an identity, so new entries leave it unset. Time and Content are
 * required, while AppName, Platform and Contact are optional plain strings rather than the enums.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dev.YT.Common.Models
{
    /// <summary>
    /// 各种客户端的需求反馈数据
    /// </summary>
    public class Feedback
    {
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }
        [Required]
        public DateTime Time { get; set; }
        [Required]
        public string Content { get; set; }
        public string AppName { get; set; }
        public string Platform { get; set; }
        public string Contact { get; set; }
    }
}
