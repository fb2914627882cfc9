using System;
using System.Globalization;
using Xamarin.Forms;

namespace Tender.Converters
{
    /// <summary>
    /// Border of a tile: the primary colour when selected, light grey otherwise.
    /// </summary>
    public class BorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.Resources[value is bool b && b ? "PrimaryColorBrush" : "LightGrayColorBrush"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
