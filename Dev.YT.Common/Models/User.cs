/*
 * Describes a user account as exchanged with the service and returned by LogIn. ID is a database
 * identity and Password must be 6 to 16 characters. Email and PhoneNumber are both optional, so an
 * account can hold either one. VipDueTime drives UserHelper.IsVip, and HeadImage holds raw image
 * bytes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dev.YT.Common.Models
{
    /// <summary>
    /// 由服务器创建记录的用户
    /// </summary>
    public class User
    {
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }
        [MaxLength(100)]
        public string UserName { get; set; }
        [Required]
        public DateTime SignUpTime { get; set; }
        [Required]
        [DefaultValue(true)]
        public bool IsActive { get; set; }
        [MaxLength(16)]
        [MinLength(6)]
        [Required]
        public string Password { get; set; }
        [MaxLength(100)]
        public string Email { get; set; }
        [MaxLength(100)]
        public string PhoneNumber { get; set; }
        public byte[] HeadImage { get; set; }
        [Required]
        public DateTime VipDueTime { get; set; }
    }
}
