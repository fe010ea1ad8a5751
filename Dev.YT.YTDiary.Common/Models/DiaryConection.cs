/*
 * Holds one record with an identity key ID and a required AnotherID, and defines no behavior
 * beyond these two properties.
 */
namespace Dev.YT.YTDiary.Common.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DiaryConection
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public int ID { get; set; }

        [Required]
        public int AnotherID { get; set; }

        public DiaryConection() 
        {
        }

    
    }
}
