using Xamarin.Forms;

namespace Tender.Controls
{
    /// <summary>
    /// Editor that switches a border colour on focus, either its own or that of a Frame two levels
    /// up.
    /// </summary>
    public class CommonEditor : Editor
    {
        public CommonEditor()
        {
            this.Focused += CommonEditor_Focused;
            this.Unfocused += CommonEditor_Unfocused;
        }

        /// <summary>
        /// Restores the idle grey border; ApplyParentBorder takes priority over ApplyBorder.
        /// </summary>
        private void CommonEditor_Unfocused(object sender, FocusEventArgs e)
        {
            if (ApplyParentBorder)
            {
                (((CommonEditor)sender).Parent.Parent as Frame).BorderColor = (Color)Application.Current.Resources["LightGrayColorBrush"];
            }
            else if (ApplyBorder)
            {
                ((CommonEditor)sender).BorderColor = (Color)Application.Current.Resources["LightGrayColorBrush"];
            }
        }

        /// <summary>
        /// Applies the highlight colour while the editor has focus.
        /// </summary>
        private void CommonEditor_Focused(object sender, FocusEventArgs e)
        {
            if (ApplyParentBorder)
            {
                (((CommonEditor)sender).Parent.Parent as Frame).BorderColor= (Color)Application.Current.Resources["LoginBodySelectedColorBrush"];
            }
            else if (ApplyBorder)
            {
                ((CommonEditor)sender).BorderColor = (Color)Application.Current.Resources["LoginBodySelectedColorBrush"];
            }
        }
        /// <summary>
        /// The default is read from the application resources when the class is first used, so
        /// those resources must already be loaded or this initialiser throws.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(
                nameof(BorderColor), // Имя свойства
                typeof(Color), // Тип свойства
                typeof(CommonEditor), // Тип контрола, в котором объявляется свойство
                (Color)Application.Current.Resources["LightGrayColorBrush"], // Значение по умолчанию
                BindingMode.OneWay); // Режим привязки

        /// <summary>
        /// The default is null; Create accepts it, but the getter's cast to bool expects a value.
        /// </summary>
        public static readonly BindableProperty ApplyBorderProperty =
            BindableProperty.Create(
                nameof(ApplyBorder), // Имя свойства
                typeof(bool), // Тип свойства
                typeof(CommonEditor), // Тип контрола, в котором объявляется свойство
                null, // Значение по умолчанию
                BindingMode.OneWay); // Режим привязки

        /// <summary>
        /// False by default, so the parent Frame is used only when this is set.
        /// </summary>
        public static readonly BindableProperty ApplyParentBorderProperty =
            BindableProperty.Create(
                nameof(ApplyParentBorder), // Имя свойства
                typeof(bool), // Тип свойства
                typeof(CommonEditor), // Тип контрола, в котором объявляется свойство
                false, // Значение по умолчанию
                BindingMode.OneWay); // Режим привязки

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public bool ApplyBorder
        {
            get => (bool)GetValue(ApplyBorderProperty);
            set => SetValue(ApplyBorderProperty, value);
        }

        public bool ApplyParentBorder
        {
            get => (bool)GetValue(ApplyParentBorderProperty);
            set => SetValue(ApplyParentBorderProperty, value);
        }
    }
}
