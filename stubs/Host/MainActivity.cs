// The start: does what Android and the app's MainActivity would do, on the stand-ins for the Forms
// platform (Platform.cs) and for the screen and touch screen (Screen.cs): it makes the activity, sets up
// the platform, hands the activity to the app and its helpers, creates App and shows its MainPage.
using Dev.Common.Android.Helpers;
using Dev.YT.YTDiary;
using System;
using System.Threading;

namespace Host
{
    public class MainActivity : Android.App.Activity
    {
        public static int Main()
        {
            var loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(loop);
            Platform.Init(loop);
            var activity = new MainActivity();
            App.MainActivity = activity;
            PopupHelper.Init(activity);
            var screen = new Screen(loop, Console.Out);
            loop.Run(() => new App());
            return screen.Run(Console.In);
        }
    }
}
