// Stand-in for AiForms.Layouts.ItemsView: a non-scrolling list, one template instance per item.
using System.Collections;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    /// <summary>
    /// Stacks one ItemTemplate instance per item of ItemsSource, top to bottom, without scrolling.
    /// </summary>
    public class ItemsView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemTemplate(bindable, (DataTemplate)newValue));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
