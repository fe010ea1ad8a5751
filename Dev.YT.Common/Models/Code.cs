/*
 * Same shape as Captcha: Account is the key, so each account holds at most one Value of up to 20
 * characters, with a required Time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dev.YT.Common.Models
{
    /// <summary>
    /// 由服务器验证过后使用的推荐码
    /// </summary>
    public class Code
    {
        [MaxLength(100)]
        [Required]
        [Key]
        public string Account { get; set; }
        [MaxLength(20)]
        [Required]
        public string Value { get; set; }
        [Required]
        public DateTime Time { get; set; }
    }
}
