/*
 * Account is the key, so at most one code is stored per account. Value holds up to 20 characters,
 * and Time is a required timestamp.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dev.YT.Common.Models
{
    /// <summary>
    /// 由服务器创建，发送到手机或者邮箱的验证码数据
    /// </summary>
    public class Captcha
    {
        [MaxLength(100)]
        [Key]
        [Required]
        public string Account { get; set; }
        [MaxLength(20)]
        [Required]
        public string Value { get; set; }
        [Required]
        public DateTime Time { get; set; }
    }
}
