// Stand-in for Acr.UserDialogs.UserDialogs and IUserDialogs: the dialogs the app shows.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// The app's one set of user dialogs.
    /// </summary>
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImpl();
    }

    /// <summary>
    /// Loading indicator, alert, confirm and toast.
    /// </summary>
    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    }

    /// <summary>
    /// How the screen behind the loading indicator is covered.
    /// </summary>
    public enum MaskType
    {
        Black,
        Gradient,
        Clear,
        None
    }
}
