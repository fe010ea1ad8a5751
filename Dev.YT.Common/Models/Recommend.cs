/*
 * Holds a user's RecommendID of up to 20 characters and SucceedNum, whose DefaultValue is 0.
 * UserApi.AddOrGetRecommend returns this record.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dev.YT.Common.Models
{
    /// <summary>
    /// 用户推荐数据
    /// </summary>
    public class Recommend
    {
        [Required]
        [Key]
        public int ID { get; set; }
        [MaxLength(20)]
        [Required]
        public string RecommendID { get; set; }
        [Required]
        [DefaultValue(0)]
        public int SucceedNum { get; set; }
    }
}
