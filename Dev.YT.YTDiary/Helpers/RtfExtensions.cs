using RtfPipe;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Dev.YT.YTDiary
{
    public static class RtfExtensions
    {
        extension(Rtf)
        {
            /// <summary>
            /// The RTF body's plain text, a line for each paragraph; RtfPipe renders it as HTML first.
            /// </summary>
            public static string ToText(string rtf)
            {
                // RTF names Windows code pages, which .NET has only once their provider is registered.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                var html = Rtf.ToHtml(rtf);
                var text = Regex.Replace(html, @"</p>|<br\s*/?>", "\n", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, "<[^>]*>", "");
                return WebUtility.HtmlDecode(text).TrimEnd('\n');
            }
        }
    }
}
