// Stand-in for Xamarin.Essentials.PhoneDialer: the dial request is reported through DeviceRequests.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens the phone's dialer with a number.
    /// </summary>
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            DeviceRequests.Raise("Dialled " + number);
        }
    }
}
