// Stand-in for Syncfusion.SfCalendar.XForms.MonthViewSettings: the colours of the month view.
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    /// <summary>
    /// Colours of today and of the selected day in the month view.
    /// </summary>
    public class MonthViewSettings : Element
    {
        public static readonly BindableProperty TodayBorderColorProperty =
            BindableProperty.Create(nameof(TodayBorderColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty TodaySelectionBackgroundColorProperty =
            BindableProperty.Create(nameof(TodaySelectionBackgroundColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public static readonly BindableProperty DateSelectionColorProperty =
            BindableProperty.Create(nameof(DateSelectionColor), typeof(Color), typeof(MonthViewSettings), Color.Default);

        public Color TodayBorderColor
        {
            get => (Color)GetValue(TodayBorderColorProperty);
            set => SetValue(TodayBorderColorProperty, value);
        }

        public Color TodaySelectionBackgroundColor
        {
            get => (Color)GetValue(TodaySelectionBackgroundColorProperty);
            set => SetValue(TodaySelectionBackgroundColorProperty, value);
        }

        public Color DateSelectionColor
        {
            get => (Color)GetValue(DateSelectionColorProperty);
            set => SetValue(DateSelectionColorProperty, value);
        }
    }
}
