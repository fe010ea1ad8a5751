/*
 * Data model for an update flag per platform and app, with optional extra text, validated by data
 * annotations and keyed on Platform plus AppName.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dev.Solvelin.Web.Models
{
    public class IsUpdating
    {
        [Required]
        [Key]
        public string Platform { get; set; }
        [Key]
        [Required]
        public string AppName { get; set; }
        [DefaultValue(false)]
        [Required]
        public bool Value { get; set; }

        public string MoreInfo { get; set; }
    }
}
