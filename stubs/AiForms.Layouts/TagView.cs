// Stand-in for AiForms.Layouts.TagView: one template instance per tag, wrapped in rows.
using System.Collections;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    /// <summary>
    /// Shows each of Tags through ItemTemplate, wrapped in rows.
    /// </summary>
    public class TagView : Layout<View>
    {
        public static readonly BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(IEnumerable), typeof(TagView), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(TagView), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemTemplate(bindable, (DataTemplate)newValue));

        public IEnumerable Tags
        {
            get => (IEnumerable)GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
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
