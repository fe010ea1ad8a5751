// Stand-in for Xamarin.Forms' Android platform, which can't run here: main-thread work runs on one main
// loop, timers post to it, opened addresses are printed, quitting ends the run. No renderer is rebuilt:
// sizes and colours are plain values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>The main thread's loop: runs posted work in order and counts the async void work still under way.</summary>
    public class MainLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly SemaphoreSlim _posted = new SemaphoreSlim(0);
        int _operations;
        public Thread Thread { get; } = Thread.CurrentThread;
        public bool Quit { get; set; }
        /// <summary>Runs after each piece of work, so the screen follows page changes.</summary>
        public Action AfterWork { get; set; }

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (_queue) _queue.Enqueue((callback, state));
            _posted.Release();
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public void Run(Action action)
        {
            action();
            AfterWork?.Invoke();
        }

        /// <summary>Runs posted work until nothing is queued and no async void work is under way, or until <paramref name="waitingForUser"/> says the app waits for the user.</summary>
        public void RunUntilIdle(Func<bool> waitingForUser, TimeSpan limit)
        {
            var end = DateTime.Now + limit;
            while (!Quit)
            {
                (SendOrPostCallback, object) work;
                bool has;
                lock (_queue) has = _queue.TryDequeue(out work);
                if (has)
                {
                    work.Item1(work.Item2);
                    AfterWork?.Invoke();
                    continue;
                }
                if (Volatile.Read(ref _operations) <= 0 || waitingForUser()) return;
                if (!_posted.Wait(end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero) && DateTime.Now >= end) return;
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;
        public PlatformServices(MainLoop loop) => _loop = loop;

        public bool IsInvokeRequired => Thread.CurrentThread != _loop.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new StillTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 16, NamedSize.Large => 20, _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => await new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        public void QuitApplication() => _loop.Quit = true;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }

    /// <summary>No frames are drawn, so animations do not tick.</summary>
    class StillTicker : Ticker
    {
        protected override void DisableTimer() { }
        protected override void EnableTimer() { }
    }

    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    static class Platform
    {
        public static void Init(MainLoop loop)
        {
            Device.PlatformServices = new PlatformServices(loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }
    }
}
