using Dev.YT.YTDiary.Helpers;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Controls
{
    /// <summary>
    /// A WebView that sizes itself to its content once a page has loaded.
    /// </summary>
    public class XamWebView : WebView
    {
        public XamWebView()
        {
            Navigated += async (sender, e) => await this.ResizeToContent();
        }
    }
}
