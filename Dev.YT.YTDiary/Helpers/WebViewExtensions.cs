using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dev.YT.YTDiary.Helpers
{
    public static class WebViewExtensions
    {
        /// <summary>
        /// Sets HeightRequest to the page's scrollHeight. Any exception is swallowed, so the height
        /// may simply stay as it was.
        /// </summary>
        public static async Task ResizeToContent(this WebView webView)
        {
            try
            {
                // Get the height of the content of the WebView
                string javaScriptResult = await webView.EvaluateJavaScriptAsync("document.body.scrollHeight.toString()");
                int contentHeight;

                // If the script result does not parse as an integer, the current height is kept.
                if (int.TryParse(javaScriptResult, out contentHeight))
                {
                    // Set the height of the WebView to the height of its content
                    webView.HeightRequest = contentHeight;
                }
            }
            catch
            {
                // Likely executing before content finished loading
            }
        }
    }
}
