// Stand-in for the device calls of Xamarin.Essentials, whose served build throws on each of them:
// the app's name and version come from its AndroidManifest.xml; what would be shared or opened is
// printed; the device's location is the setting DIARY_LOCATION ("latitude,longitude").
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// Gives the label attribute exactly as written, so a resource reference stays unresolved;
        /// Xamarin.Essentials gives the resolved label instead.
        /// </summary>
        public static string Name => Android.App.Manifest.Attribute(Android.App.Manifest.Read().Element("application"), "label");

        public static Version Version => Version.Parse(Android.App.Manifest.Attribute(Android.App.Manifest.Read(), "versionName"));
    }

    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }
        public string ContentType { get; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(string title, ShareFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; }
        public ShareFile File { get; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[share] {request.Title}: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[open] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => Launcher.OpenAsync(uri);
    }

    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;

        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The requested accuracy is ignored here, whereas Xamarin.Essentials passes it to the
        /// platform's location provider.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var setting = Environment.GetEnvironmentVariable("DIARY_LOCATION");
            if (string.IsNullOrEmpty(setting))
                throw new FeatureNotSupportedException("this device has no location");
            var parts = setting.Split(',');
            return Task.FromResult(new Location { Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture), Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture) });
        }
    }
}
