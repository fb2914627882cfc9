// Stand-in for Xamarin.Essentials.Browser and BrowserLaunchMode: the opened address is reported
// through DeviceRequests.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens a web address in the phone's browser.
    /// </summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            // An address the device cannot open throws, as on the phone.
            var address = new Uri(uri);
            DeviceRequests.Raise("Browser opened " + address.OriginalString);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Whether the page opens inside the app or in the browser app.
    /// </summary>
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }
}
