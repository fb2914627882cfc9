// Stand-in for AiForms.Layouts.TagView: one template instance per tag, wrapped in rows.
using System.Collections;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    /// <summary>
    /// Shows each of Tags through ItemTemplate, wrapped in rows, as RepeatableWrapLayout does with
    /// its ItemsSource.
    /// </summary>
    public class TagView : RepeatableWrapLayout
    {
        public static readonly BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(IEnumerable), typeof(TagView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TagView)bindable).ItemsSource = (IEnumerable)newValue);

        public IEnumerable Tags
        {
            get => (IEnumerable)GetValue(TagsProperty);
            set => SetValue(TagsProperty, value);
        }
    }
}
