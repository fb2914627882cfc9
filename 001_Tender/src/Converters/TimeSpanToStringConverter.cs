using System;
using System.Globalization;
using Xamarin.Forms;

namespace Tender.Converters
{
    /// <summary>
    /// Formats a TimeSpan as minutes and seconds, with TimeSpan.MinValue shown as an empty string.
    /// </summary>
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a TimeSpan throws here.
            TimeSpan span = (TimeSpan)value;
            if (span== TimeSpan.MinValue)
            {
                return "";
            }
            // The tests use the absolute duration, but the numbers printed are the signed parts.
            // For example, 2m 5s gives "2 m, 5 s"; 1m 0s gives "1 m, 0s"; 0m 1s gives "0m1 s".
            string sfinal = string.Format("{0}{1}", (span.Duration().Minutes > 0 ? string.Format("{0:0} {1}, ", span.Minutes, "m") : "0m"), (span.Duration().Seconds > 0 ? string.Format("{0:0} {1}", span.Seconds, "s") : "0s"));
            // Trims a trailing ", " left when the minutes part ends the string.
            if (sfinal.EndsWith(", "))
                sfinal = sfinal.Substring(0, sfinal.Length - 2);
            if (string.IsNullOrEmpty(sfinal))
                sfinal = "";
            return sfinal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the standard TimeSpan parsing format, so text produced by Convert usually does
            // not parse back and ends in the exception.
            if (TimeSpan.TryParse(value as string, out TimeSpan time))
            {
                return time;
            }
            throw new Exception("Unable to convert string to date time");
        }
    }
}
