using System.Text.RegularExpressions;

namespace Tender.Common
{
  /// <summary>
  /// Input checks shared by the forms.
  /// </summary>
  public static class Validations
  {
    public static bool IsEmailAddressValid(string email)
    {
      return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }
  }
}
