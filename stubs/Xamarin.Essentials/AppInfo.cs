// Stand-in for Xamarin.Essentials.AppInfo and DeviceInfo: fixed values of the app and the phone.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The installed app's identity and version.
    /// </summary>
    public static class AppInfo
    {
        public static string PackageName => "com.tender.app";

        public static string VersionString => "1.0";

        public static string BuildString => "1";
    }

    /// <summary>
    /// The phone the app runs on.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static Version Version => new Version(11, 0);
    }

    /// <summary>
    /// The name of an operating system.
    /// </summary>
    public readonly struct DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => name ?? string.Empty;
    }
}
