/*
 * Code-behind for a support page that shows email and phone details. It builds the XAML layout,
 * binds a SupportVM that is given this page's Navigation, then sizes the four contact labels for
 * the current platform. The image button's click handler closes the page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Tender.Common;
using Tender.Resources;
using Tender.ViewModels;

namespace Tender.View.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportScreen : ContentPage
    {
        #region ============METHODS============
        public SupportScreen()
        {
            // This must run first, because it creates the named labels that are resized below;
            // setting their sizes earlier would hit null fields.
            InitializeComponent();
            BindingContext = new SupportVM() { Navigation = this.Navigation };
            // iOS uses the Medium named size and other platforms use Subtitle, for the same four
            // labels.
            if (Device.RuntimePlatform == Device.iOS)
            {
                lblEmail.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                lblEmailValue.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                lblPhone.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                lblPhoneValue.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                lblEmail.FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
                lblEmailValue.FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
                lblPhone.FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
                lblPhoneValue.FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
            }
        }

        /// <summary>
        /// Closes the page through NavigationServices rather than through the page's own
        /// Navigation.
        /// </summary>
        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            NavigationServices.ClosePage(false);
        }
        #endregion
    }
}
