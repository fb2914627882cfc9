// Stand-in for Xamarin.Essentials.Preferences: typed values kept per key in memory.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value settings of the app. A value is read back only with the type it was stored
    /// with; any other read returns the caller's default.
    /// </summary>
    public static class Preferences
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void Clear()
        {
            lock (values)
            {
                values.Clear();
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue);

        public static double Get(string key, double defaultValue) => Read(key, defaultValue);

        public static float Get(string key, float defaultValue) => Read(key, defaultValue);

        public static long Get(string key, long defaultValue) => Read(key, defaultValue);

        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value);

        public static void Set(string key, int value) => Write(key, value);

        public static void Set(string key, double value) => Write(key, value);

        public static void Set(string key, float value) => Write(key, value);

        public static void Set(string key, long value) => Write(key, value);

        public static void Set(string key, DateTime value) => Write(key, value);

        private static T Read<T>(string key, T defaultValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }
        }

        private static void Write(string key, object value)
        {
            lock (values)
            {
                // As on the device, storing null removes the key.
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            }
        }
    }
}
