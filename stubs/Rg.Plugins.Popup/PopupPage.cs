// Stand-in for Rg.Plugins.Popup.Pages.PopupPage: a page shown over the current page.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page that is pushed on the popup stack and drawn over the page beneath it.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage));

        /// <summary>
        /// How the popup appears and leaves; kept for the screen, never run.
        /// </summary>
        public ScaleAnimation Animation
        {
            get => (ScaleAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// False: the hardware back button closes the popup unless a popup overrides this.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
