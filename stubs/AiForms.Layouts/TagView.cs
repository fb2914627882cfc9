// Stand-in for AiForms.Layouts.TagView: one template instance per tag, wrapped in rows; a tap on a
// tag runs TagCommand with that tag.
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    /// <summary>
    /// Shows each of Tags through ItemTemplate, wrapped in rows. ContentCount is the number of
    /// tags shown.
    /// </summary>
    public class TagView : Layout<View>
    {
        public static readonly BindableProperty TagsProperty =
            BindableProperty.Create(nameof(Tags), typeof(IEnumerable), typeof(TagView), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(TagView), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemTemplate(bindable, (DataTemplate)newValue));

        public static readonly BindableProperty TagCommandProperty =
            BindableProperty.Create(nameof(TagCommand), typeof(ICommand), typeof(TagView), null);

        private static readonly BindablePropertyKey ContentCountPropertyKey =
            BindableProperty.CreateReadOnly(nameof(ContentCount), typeof(int), typeof(TagView), 0);

        public static readonly BindableProperty ContentCountProperty = ContentCountPropertyKey.BindableProperty;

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

        public ICommand TagCommand
        {
            get => (ICommand)GetValue(TagCommandProperty);
            set => SetValue(TagCommandProperty, value);
        }

        public int ContentCount => (int)GetValue(ContentCountProperty);

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is View view)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => RunTagCommand(view.BindingContext);
                view.GestureRecognizers.Add(tap);
            }

            SetValue(ContentCountPropertyKey, Children.Count);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            SetValue(ContentCountPropertyKey, Children.Count);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return WrapArrangement.Measure(Children, widthConstraint, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            WrapArrangement.Arrange(Children, x, y, width, height);
        }

        private void RunTagCommand(object tag)
        {
            var command = TagCommand;
            if (command != null && command.CanExecute(tag))
            {
                command.Execute(tag);
            }
        }
    }
}
