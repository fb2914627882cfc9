using System;
using System.Globalization;
using Xamarin.Forms;

namespace Tender.Converters
{
    /// <summary>
    /// Turns a colour name or hex string into a Color; a null value gives the default colour.
    /// </summary>
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            switch (value?.ToString())
            {
                case null:
                    return Color.Default;
                case "Red":
                    return Color.Red;
                case "Accent":
                    return Color.Accent;
                default:
                    // Any other string is parsed as hex, for example "#FF0000".
                    return Color.FromHex(value.ToString());
            }
        }
        /// <summary>
        /// One-way only; converting back always gives null.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
