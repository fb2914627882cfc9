/*
 * Drives a tender search screen that switches between a South Africa view and an Africa view, each
 * with its own expandable block of extra search options, and opens a search-options popup. The
 * page builds its own SearchTendersViewModel as binding context, and every handler reaches it by
 * casting BindingContext, so a binding context of another type would make those casts null and the
 * handlers would only log the resulting exceptions. SetSearchProfile reuses the tab tap handler by
 * passing it a freshly built StackLayout whose ClassId picks the tab, then hands the profile to
 * the view model. Each handler catches and logs its own exceptions.
 */
using System;
using System.Linq;
using Tender.Common;
using Tender.Model;
using Tender.Model.Response;
using Tender.View.CommonView;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.SearchTender
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchTendersPage : ContentPage
    {
        public SearchTendersPage()
        {
            InitializeComponent();
            // The view model is created here rather than passed in, so each page instance starts
            // with its own search state.
            BindingContext = new SearchTendersViewModel();

            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Any scope other than "south-africa" selects the continent-wide view. A null argument or
        /// null Scope throws here, and the catch logs it, so no profile data is applied.
        /// </summary>
        public void SetSearchProfile(TenderProfileDetailResponse arg)
        {
            try
            {
                if (arg.Scope.Equals("south-africa"))
                {
                    viewSouthAfrica.IsVisible = true;
                    viewAfrica.IsVisible = false;
                    (BindingContext as SearchTendersViewModel).IsSouthAfricaView = true;
                    // ClassId "1" matches the check in the tap handler, which restyles the tab
                    // headers and clears region and category selections. SetProfileData runs after
                    // this call, so the clearing happens first and the profile's selections are
                    // not wiped afterwards.
                    var stack = new StackLayout { ClassId = "1" };
                    SegmentSelected_TapGestureRecognizer_Tapped(stack, null);
                }
                else
                {
                    viewSouthAfrica.IsVisible = false;
                    viewAfrica.IsVisible = true;
                    (BindingContext as SearchTendersViewModel).IsSouthAfricaView = false;
                    // Any ClassId other than "1" takes the Africa branch in the tap handler; "2"
                    // is used only to fall into it.
                    var stack = new StackLayout { ClassId = "2" };
                    SegmentSelected_TapGestureRecognizer_Tapped(stack, null);
                }
                (BindingContext as SearchTendersViewModel).SetProfileData(arg);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private void SegmentSelected_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A ClassId of "1" selects the South Africa tab, and any other value, null
                // included, selects Africa. A sender that is not a StackLayout makes the cast
                // null, so the ClassId access throws and is logged.
                if ((sender as StackLayout).ClassId == "1")
                {
                    // Colors are looked up in application resources by key. A missing key or a
                    // non-Color value throws, and any styling already set in this branch stays
                    // applied.
                    linesouthAfricaTenders.Color = (Color)Application.Current.Resources["PrimaryColorBrush"];
                    lineAfricaTenders.Color = (Color)Application.Current.Resources["LightGrayColorBrush"];
                    lblAfrica.TextColor = (Color)Application.Current.Resources["GrayColorBrush"];
                    lblSouthAfrica.TextColor = (Color)Application.Current.Resources["PrimaryColorBrush"];
                    viewSouthAfrica.IsVisible = true;
                    viewAfrica.IsVisible = false;
                    (BindingContext as SearchTendersViewModel).IsSouthAfricaView = true;
                }
                else
                {
                    lineAfricaTenders.Color = (Color)Application.Current.Resources["PrimaryColorBrush"];
                    linesouthAfricaTenders.Color = (Color)Application.Current.Resources["LightGrayColorBrush"];
                    lblAfrica.TextColor = (Color)Application.Current.Resources["PrimaryColorBrush"];
                    lblSouthAfrica.TextColor = (Color)Application.Current.Resources["GrayColorBrush"];
                    viewSouthAfrica.IsVisible = false;
                    viewAfrica.IsVisible = true;
                    (BindingContext as SearchTendersViewModel).IsSouthAfricaView = false;
                }
                (BindingContext as SearchTendersViewModel).RegionList.ToList().ForEach(x => x.IsSelected = false);
                (BindingContext as SearchTendersViewModel).CategoryList.ToList().ForEach(x => x.IsSelected = false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private void SouthAfricaMoreOption_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Visibility flips on each tap, and the label and icon follow the new state: while
                // the options are shown the label offers fewer options, and while hidden it offers
                // more.
                SouthafricaMoreOptionsview.IsVisible = !SouthafricaMoreOptionsview.IsVisible;
                if (SouthafricaMoreOptionsview.IsVisible)
                {
                    SouthafricalblMoreOption.Text = Tender.Resources.Appresources.lbl_LessSearchOption;
                    SouthafricaiconMoreOption.Source = "rore_search_options.png";
                }
                else
                {
                    SouthafricalblMoreOption.Text = Tender.Resources.Appresources.lbl_MoreSearchOption;
                    SouthafricaiconMoreOption.Source = "rore_search_options_h.png";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private void AfricaMoreOption_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // This mirrors the South Africa toggle but uses separate controls, so the two
                // options blocks expand and collapse independently.
                africaMoreOptionsview.IsVisible = !africaMoreOptionsview.IsVisible;
                if (africaMoreOptionsview.IsVisible)
                {
                    africalblMoreOption.Text = Tender.Resources.Appresources.lbl_LessSearchOption;
                    africaiconMoreOption.Source = "rore_search_options.png";
                }
                else
                {
                    africalblMoreOption.Text = Tender.Resources.Appresources.lbl_MoreSearchOption;
                    africaiconMoreOption.Source = "rore_search_options_h.png";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The popup receives this page's view model instance, so choices made there change
                // this page's search state directly.
                await NavigationServices.ShowPopupPage(new SearchOptionPage(BindingContext as SearchTendersViewModel), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
    }
}
