// Stand-in for Xamarin.Essentials.Connectivity: the phone is always online.
namespace Xamarin.Essentials
{
    /// <summary>
    /// The network state of the phone.
    /// </summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    /// <summary>
    /// How far the phone's network reaches.
    /// </summary>
    public enum NetworkAccess
    {
        Internet
    }
}
