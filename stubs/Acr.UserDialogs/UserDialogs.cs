// Stand-in for Acr.UserDialogs.UserDialogs and IUserDialogs: the dialogs the app shows.
using System;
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
        void ShowLoading(string title = null);

        void HideLoading();

        Task AlertAsync(string message, string title = null, string okText = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        IDisposable Toast(string title);
    }
}
