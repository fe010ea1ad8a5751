// Stand-in for the app's own server (Constant.ApiBaseUrl and ApiExtendedUrl), which can't be had here.
// It serves POST /api/{controller}/{action} and GET /api/YT/IsUpdating on 127.0.0.1 from data kept in
// memory; what it would send by e-mail or SMS it prints. The operator's data comes from settings.json.
using System;
using System.IO;
using System.Threading;

namespace DiaryServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var settings = Settings.Load(Path.Combine(AppContext.BaseDirectory, "settings.json"));
            using var server = new Server(settings, Console.Out);
            server.Start();
            Console.WriteLine($"Diary stand-in server on {server.Url}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
