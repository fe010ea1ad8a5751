// Stand-in for the AndroidHUD package, which no registry serves: what the HUD would show is printed.
using System;

namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1,
        Clear,
        Black
    }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        static void Print(string kind, string text) => Console.WriteLine($"[HUD {kind}] {text}");

        public void ShowError(object context, string status, MaskType maskType, TimeSpan? timeout) => Print("error", status);

        public void ShowSuccess(object context, string status, MaskType maskType, TimeSpan? timeout) => Print("success", status);

        public void ShowToast(object context, string status, MaskType maskType, TimeSpan? timeout) => Print("toast", status);

        public void Show(object context, string status, int progress, MaskType maskType) => Print("loading", status);

        /// <summary>
        /// Does nothing in this stub, whereas AndHUD's Dismiss hides the HUD on screen.
        /// </summary>
        public void Dismiss(object context)
        {
        }
    }
}
