/*
 * Holds one record with an identity key ID, a required DiaryID and a required Type string, and
 * defines nothing else.
 */
namespace Dev.YT.YTDiary.Common.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DiaryImg
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int ID { get; set; }

        [Required]
        public int DiaryID { get; set; }

        [Required]
        public string Type { get; set; }

  
    }
}
