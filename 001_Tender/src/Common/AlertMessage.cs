using System;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Tender.Common
{
  /// <summary>
  /// Dialogs, toasts and the loading indicator, shown through the device's user dialogs.
  /// </summary>
  public static class AlertMessage
  {
    public static void ShowLoader(string message = "")
    {
      UserDialogs.Instance.ShowLoading(message);
    }

    /// <summary>
    /// Harmless when no loader is shown.
    /// </summary>
    public static void HideLoader()
    {
      UserDialogs.Instance.HideLoading();
    }

    /// <summary>
    /// The callback, when given, runs after OK is pressed.
    /// </summary>
    public static async void ShowOkAlert(string message, string title = null, Action onOk = null)
    {
      await UserDialogs.Instance.AlertAsync(message, title, "OK");
      onOk?.Invoke();
    }

    public static void ShowToastMessage(string message)
    {
      UserDialogs.Instance.Toast(message);
    }

    /// <summary>
    /// True when the ok button is pressed.
    /// </summary>
    public static Task<bool> ShowYesNowAlert(string message, string title, string ok, string cancel)
    {
      return UserDialogs.Instance.ConfirmAsync(message, title, ok, cancel);
    }
  }
}
