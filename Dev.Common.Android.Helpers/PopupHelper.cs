/*
 * Shows AndHUD overlays on a stored Android activity and Xamarin.Forms alerts on the current main
 * page, and reports unexpected exceptions through LogHelper. Init must run before any HUD method,
 * since they all draw on _activity.
 */
using AndroidHUD;
using Xamarin.Forms;

namespace Dev.Common.Android.Helpers
{
    public static class PopupHelper
    {
        static global::Android.App.Activity _activity;

        public static void Init(global::Android.App.Activity activity)
        {
            _activity = activity;
        }

        public static void ShowError(string str)
        {
            // HUD messages close on their own after 1.4 seconds.
            AndHUD.Shared.ShowError(_activity, str, MaskType.Clear, System.TimeSpan.FromSeconds(1.4));
        }

        public static void ShowSuccess(string str = "完成")
        {
            AndHUD.Shared.ShowSuccess(_activity, str, MaskType.Clear, System.TimeSpan.FromSeconds(1.4));
        }

        public static void ShowToast(string str)
        {
            AndHUD.Shared.ShowToast(_activity, str, MaskType.Clear, System.TimeSpan.FromSeconds(1.4));
        }

        public static void ShowLoading(bool isShow = true, string status = "正在加载")
        {
            // Progress -1 and no timeout keep the spinner up until ShowLoading(false) dismisses
            // it.
            if (isShow)
                AndHUD.Shared.Show(_activity, status, -1, MaskType.Black);
            else
                AndHUD.Shared.Dismiss(_activity);
        }

        /// <summary>
        /// Being async void, callers cannot await this or catch its exceptions.
        /// </summary>
        public static async void ShowDialog(string message, string title = "提示", string cancel = "确定")
        {
            await ShowDialogAsync(message, title, cancel);
        }

        public static async System.Threading.Tasks.Task ShowDialogAsync(string message, string title = "提示", string cancel = "确定")
        {
            await Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        public static async System.Threading.Tasks.Task<bool> ShowDialog(string message, string title, string cancel, string accept)
        {
            // Returns true when the accept button is pressed, false for cancel.
            return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
        }

        public static async void ShowError(System.Exception ex, [System.Runtime.CompilerServices.CallerMemberName] string detail = null, bool exit = false)
        {
            try
            {
                LogHelper.Instance.Log(ex, detail);
                // Logs first, then offers to share the log file when the user picks the accept
                // button.
                if (await ShowDialog("如果反复出现该提醒，请将日志文件反馈给我们以改进。\n\r详情：" + ex.Message, "未知错误", "忽略", "反馈"))
                    await LogHelper.Instance.Export();
                // Quitting waits until the dialog has been closed.
                if (exit)
                    Application.Current.Quit();
            }
            catch (System.Exception e)
            {
                // Errors here are logged rather than rethrown, because this async void method has
                // no caller to receive them.
                LogHelper.Instance.Log(e, nameof(ShowError));
            }
        }
    }
}
