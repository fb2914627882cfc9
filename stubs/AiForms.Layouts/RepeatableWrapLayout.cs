// Stand-in for AiForms.Layouts.RepeatableWrapLayout: one template instance per item, wrapped in rows.
using System.Collections;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    /// <summary>
    /// Creates one ItemTemplate instance per item of ItemsSource and wraps them in rows.
    /// </summary>
    public class RepeatableWrapLayout : Layout<View>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeatableWrapLayout), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeatableWrapLayout), null,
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

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return WrapArrangement.Measure(Children, widthConstraint, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            WrapArrangement.Arrange(Children, x, y, width, height);
        }
    }
}
