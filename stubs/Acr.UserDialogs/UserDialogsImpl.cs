// Stand-in for Acr.UserDialogs' platform implementation: it keeps the loading state and raises each
// toast for the screen, and asks alerts and confirms through the current page's DisplayAlert.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    /// <summary>
    /// The user dialogs as the phone shows them.
    /// </summary>
    public class UserDialogsImpl : IUserDialogs
    {
        private const string DefaultOkText = "Ok";
        private const string DefaultCancelText = "Cancel";

        /// <summary>
        /// Raised with the text of each toast.
        /// </summary>
        public event Action<string> ToastShown;

        public bool IsLoading { get; private set; }

        public string LoadingTitle { get; private set; }

        public void ShowLoading(string title = null)
        {
            LoadingTitle = title;
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
            LoadingTitle = null;
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, okText ?? DefaultOkText);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, okText ?? DefaultOkText, cancelText ?? DefaultCancelText);
        }

        public IDisposable Toast(string title)
        {
            ToastShown?.Invoke(title);
            return new ShownToast();
        }

        private sealed class ShownToast : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
