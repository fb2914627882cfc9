using Xamarin.Forms;

namespace Tender.Controls
{
    /// <summary>
    /// Picker with a rounded border and an optional icon drawn by the platform renderer.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomPicker), Color.Default);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public string Image { get; set; }

        public bool ApplyLeftPadding { get; set; }

        public int BorderWidth { get; set; }

        public double CornerRadius { get; set; }
    }
}
