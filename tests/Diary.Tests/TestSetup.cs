using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The app keeps its state in statics (the logged-in user, the settings), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestSetup
    {
        /// <summary>Keeps every database and file of the run out of the user's real folders.</summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "diary-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        static readonly Lazy<DiaryServer.Settings> _server = new Lazy<DiaryServer.Settings>(() =>
        {
            var server = StartServer(ServerOutput, out var settings);
            Environment.SetEnvironmentVariable("DIARY_API_URL", server.Url);
            return settings;
        });

        /// <summary>Starts a stand-in server with the settings of settings.json on a free loopback port.</summary>
        public static DiaryServer.Server StartServer(TextWriter output, out DiaryServer.Settings settings)
        {
            settings = DiaryServer.Settings.Load(Path.Combine(AppContext.BaseDirectory, "settings.json"));
            settings.Port = FreePort();
            var server = new DiaryServer.Server(settings, output);
            server.Start();
            return server;
        }

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static readonly StringWriter ServerOutputText = new StringWriter();
        static readonly TextWriter ServerOutput = TextWriter.Synchronized(ServerOutputText);

        /// <summary>Starts the stand-in server once and points the client at it; returns its operator data.</summary>
        public static DiaryServer.Settings Server => _server.Value;

        /// <summary>The last code the server sent to the account.</summary>
        public static string LastCode(string account)
        {
            lock (ServerOutput)
                return Regex.Matches(ServerOutputText.ToString(), $"to {Regex.Escape(account)}: captcha (\\d{{6}})").Last().Groups[1].Value;
        }

        /// <summary>Starts the app as its users do (the stand-in host, against the test server) with its own data folder, types the actions, and returns the screen: first at the start, then after each action.</summary>
        public static string[] RunApp(string dataFolder, params IEnumerable<string> actions)
        {
            _ = Server;
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.Environment["XDG_DATA_HOME"] = dataFolder;
            using var app = Process.Start(start);
            var screen = new StringBuilder();
            // Each action is taken only once the screen before it is shown, so it may read what happened (a code sent).
            using var next = actions.GetEnumerator();
            var typing = true;
            for (string line; (line = app.StandardOutput.ReadLine()) != null;)
            {
                screen.Append(line).Append('\n');
                if (line != "---" || !typing) continue;
                if (next.MoveNext()) app.StandardInput.WriteLine(next.Current);
                else { app.StandardInput.Close(); typing = false; }
            }
            Assert.True(app.WaitForExit(120000), "the app did not end");
            Assert.True(app.ExitCode == 0, screen.ToString());
            return screen.ToString().Split("\n> ");
        }

        /// <summary>Runs the app as RunApp does, against the server at <paramref name="url"/>.</summary>
        public static string[] RunAppAt(string url, string dataFolder, params IEnumerable<string> actions)
        {
            _ = Server;
            var testServerUrl = Environment.GetEnvironmentVariable("DIARY_API_URL");
            Environment.SetEnvironmentVariable("DIARY_API_URL", url);
            try { return RunApp(dataFolder, actions); }
            finally { Environment.SetEnvironmentVariable("DIARY_API_URL", testServerUrl); }
        }

        /// <summary>Runs each step in the test process on the host's main loop, as the app's main thread does, and lets the app's work finish after it.</summary>
        public static void OnMainLoop(params Action[] steps)
        {
            var context = SynchronizationContext.Current;
            var loop = new Host.MainLoop();
            SynchronizationContext.SetSynchronizationContext(loop);
            try
            {
                foreach (var step in steps)
                {
                    step();
                    loop.RunUntilIdle(() => false, TimeSpan.FromSeconds(60));
                }
            }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        public static string NewDataFolder() => Directory.CreateDirectory(Path.Combine(DataFolder, Guid.NewGuid().ToString("N"))).FullName;

        static int _accounts;
        /// <summary>An e-mail account that no other test uses.</summary>
        public static string NewEmail() => $"user{++_accounts}@mail.example";
        public static string NewPhone() => $"139{++_accounts:D8}";
    }
}
