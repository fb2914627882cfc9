// Stand-in for the device side of Xamarin.Essentials' PhoneDialer, Email and Browser: each request
// is announced as a plain description for the phone stand-in to show.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Reports what the app asked the device to do (dial, compose an e-mail, open a browser).
    /// </summary>
    public static class DeviceRequests
    {
        public static event Action<string> Requested;

        internal static void Raise(string description)
        {
            Requested?.Invoke(description);
        }
    }
}
