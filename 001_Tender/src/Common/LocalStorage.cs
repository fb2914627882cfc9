using System;
using Xamarin.Essentials;

namespace Tender.Common
{
  /// <summary>
  /// Class for Preference Storage
  /// </summary>
  public static class LocalStorage
  {
    /// <summary>
    /// Values of types not matched below are silently not stored.
    /// </summary>
    public static void AddValue(string key, object value)
    {
      if (value is string)
      {
        Preferences.Set(key, (string)value);
        return;
      }

      if (value is int)
      {
        Preferences.Set(key, (int)value);
        return;
      }

      if (value is bool)
      {
        Preferences.Set(key, (bool)value);
        return;
      }

      if (value is double)
      {
        Preferences.Set(key, (double)value);
        return;
      }

      if (value is float)
      {
        Preferences.Set(key, (float)value);
        return;
      }

      if (value is long)
      {
        Preferences.Set(key, (long)value);
        return;
      }

      if (value is DateTime)
      {
        Preferences.Set(key, (DateTime)value);
      }
    }

    /// <summary>
    /// Only the type of the default matters; its value is ignored. An unrecognised type returns
    /// null.
    /// </summary>
    public static object GetValue(string key, object defaultvalue)
    {
      if (defaultvalue is string)
      {
        return Preferences.Get(key, string.Empty);
      }

      if (defaultvalue is int)
      {
        return Preferences.Get(key, 0);
      }

      if (defaultvalue is float)
      {
        return Preferences.Get(key, 0f);
      }

      if (defaultvalue is long)
      {
        return Preferences.Get(key, 0L);
      }

      if (defaultvalue is double)
      {
        return Preferences.Get(key, 0.0);
      }

      if (defaultvalue is bool)
      {
        return Preferences.Get(key, false);
      }

      if (defaultvalue is DateTime)
      {
        return Preferences.Get(key, DateTime.MinValue);
      }

      return null;
    }

    /// <summary>
    /// The typed form of GetValue: the stored value of the default's type, converted to T.
    /// </summary>
    public static T GetValue<T>(string key, T defaultvalue)
    {
      return (T)Convert.ChangeType(GetValue(key, (object)defaultvalue), typeof(T));
    }

    /// <summary>
    /// This removes every key in the app's default preferences, not just the user's values.
    /// </summary>
    public static void Reset()
    {
      Preferences.Clear();
    }
  }
}
