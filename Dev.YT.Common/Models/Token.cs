/*
 * The token text itself is the key, up to 50 characters, with a required Time beside it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dev.YT.Common.Models
{
    /// <summary>
    /// 令牌
    /// </summary>
    public class Token
    {
        [MaxLength(50)]
        [Required]
        [Key]
        public string Value { get; set; }
        [Required]
        public DateTime Time { get; set; }
    }
}
