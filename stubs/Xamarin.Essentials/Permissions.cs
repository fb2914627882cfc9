// Stand-in for Xamarin.Essentials.Permissions: the app only imports it (using static).
namespace Xamarin.Essentials
{
    /// <summary>
    /// Runtime permissions of the phone; the app asks for none.
    /// </summary>
    public static class Permissions
    {
    }
}
