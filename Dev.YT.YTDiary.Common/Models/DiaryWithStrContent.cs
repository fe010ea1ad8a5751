/*
 * Pairs a Diary with text and HTML forms of its content; when not given, the content defaults to
 * an empty string and the HTML to null.
 */
using Dev.YT.YTDiary.Common.Models;

namespace Dev.YT.YTDiary.Common.Models
{
    public class DiaryWithStrContent
    {
        public DiaryWithStrContent(Diary diary,string diaryContent="",string diaryContentHtml=null)
        {
            this.Diary = diary;
            DiaryContentStr = diaryContent;
            DiaryContentHtml = diaryContentHtml;
        }

        public string DiaryContentStr { get; set; }

        public string DiaryContentHtml { get; set; }

        public Diary Diary { get; set; }
    }
}
