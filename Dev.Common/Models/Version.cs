/*
 * Model for an app's minimum and current version on each platform, plus a static comparer for
 * dotted numeric version strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dev.Common.Models
{
    public class Version
    {
        [Key]
        [Required]
        [MaxLength(20)]
        public string AppName { get; set; }
        [Key]
        [Required]
        [MaxLength(20)]
        public string Platform { get; set; }
        [Required]
        public string MinVersion { get; set; }

        [Required]
        public string CurVersion { get; set; }

        /// <summary>
        /// Compares segments left to right as integers and returns 1 or -1 at the first difference,
        /// or 0 if none differ. For example, "1.10.0" against "1.9.0" gives 1 because 10 &gt; 9.
        /// Null or empty input throws.
        /// </summary>
        public static int Compare(string left, string right)
        {
            if (string.IsNullOrEmpty(left) || string.IsNullOrEmpty(right))
            {
                throw new ArgumentNullException();
            }

            var lStrs = left.Split('.');
            var rStrs = right.Split('.');

            // The segment counts must match, so "1.0" against "1.0.0" throws instead of comparing
            // equal.
            if (lStrs.Length != rStrs.Length || lStrs.Length == 0)
            {
                throw new ArgumentException("参数格式不正确");
            }

            for (int i = 0; i < lStrs.Length; i++)
            {
                // Any segment that is not an integer throws, including the empty segment in
                // "1..2". This check happens only as far as the loop gets, so "1.x" against "2.0"
                // returns -1 before reaching "x".
                if (!int.TryParse(lStrs[i], out int lValue) || !int.TryParse(rStrs[i], out int rValue))
                {
                    throw new ArgumentException("参数格式不正确");
                }

                if (lValue > rValue)
                {
                    return 1;
                }
                else if (lValue < rValue)
                {
                    return -1;
                }
            }
            return 0;
        }
    }
}
