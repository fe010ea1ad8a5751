// Stand-in for the Xam.Plugin.DeviceInfo package, which no registry serves: this machine's own facts.
using System;
using System.Runtime.InteropServices;

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        public string Version => Environment.OSVersion.VersionString;

        public string Model => RuntimeInformation.OSArchitecture + " " + Environment.MachineName;

        public string Platform => RuntimeInformation.OSDescription;
    }
}
