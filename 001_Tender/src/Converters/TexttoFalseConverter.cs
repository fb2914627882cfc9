using System;
using System.Globalization;
using Xamarin.Forms;

namespace Tender.Converters
{
    /// <summary>
    /// False for a null or empty text, true otherwise.
    /// </summary>
    public class TexttoFalseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
