// Stand-in for Xamarin.Android's Android.App.Activity, which can't run here: the package name and the
// version name come from the app's AndroidManifest.xml beside the program.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.App
{
    public class Activity
    {
        public string PackageName => Manifest.Read().Attribute("package")?.Value;

        public Content.PM.PackageManager PackageManager { get; } = new Content.PM.PackageManager();
    }

    static class Manifest
    {
        static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

        public static XElement Read() => XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        public static string Attribute(XElement element, string name) => element?.Attribute(AndroidNamespace + name)?.Value;
    }
}

namespace Android.Content.PM
{
    public class PackageManager
    {
        /// <summary>
        /// In this stub flags is ignored, and an unknown package throws ArgumentException, where
        /// Android throws PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = App.Manifest.Read();
            if (manifest.Attribute("package")?.Value != packageName)
                throw new ArgumentException("no such package: " + packageName);
            return new PackageInfo { VersionName = App.Manifest.Attribute(manifest, "versionName") };
        }
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }
}
