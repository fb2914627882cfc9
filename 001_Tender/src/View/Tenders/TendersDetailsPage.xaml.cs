/*
 * Code-behind for a tender details page that wraps the given tender in a TendersDetailViewModel
 * and uses it as the binding context. Each time the page appears, it waits for the view model's
 * OnAppearing work and then adds a title label to titleview. Tap handlers expand or collapse
 * sections: two long texts switch between four lines and no line limit, while four others show or
 * hide a label and turn an arrow image. A button closes the page through NavigationServices. Every
 * member except OnAppearing catches exceptions and logs them through ExceptionHandler.
 */
using Tender.Common;
using Tender.Model.Response;
using Tender.Resources;
using Tender.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Tenders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TendersDetailsPage : ContentPage
    {
        /// <summary>
        /// Cached title label. It stays null until SetTitle succeeds, which stops later appearances
        /// from adding a second label to titleview.
        /// </summary>
        Label lblTitle;

        public TendersDetailsPage(TendersModel tender)
        {
            try
            {
                InitializeComponent();

                // OnAppearing and SetTitle both cast BindingContext back to this view model type.
                BindingContext = new TendersDetailViewModel(tender);

            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The title is built only after the view model's OnAppearing has finished, so TenderID
            // is read after that work. Because the method is async void, Xamarin.Forms does not
            // wait for it.
            await (BindingContext as TendersDetailViewModel).OnAppearing();

            SetTitle();
        }

        async void ImageButton_Clicked(object sender, EventArgs e)
        {
            try
            {

                await NavigationServices.ClosePage(false);

            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

        void SetTitle()
        {
            try
            {
                if (lblTitle == null)
                {                  
                    
                    // The title reads "Tender 42" for a TenderID of 42. Style and colour are
                    // looked up by key in the application resources. A missing key throws and is
                    // logged below, so lblTitle stays null and the next appearance tries again.
                    lblTitle = new Label { Text = string.Format("Tender {0}",                                    
                                                                (BindingContext as TendersDetailViewModel).TenderID) ,
                                           Style = (Xamarin.Forms.Style)Application.Current.Resources["LabelTitleStyle"],
                                           TextColor = (Color)Application.Current.Resources["NvigationTitleColor"],
                                           FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                                           HorizontalTextAlignment= TextAlignment.Center,
                                           VerticalTextAlignment= TextAlignment.Center
                                         };

                    titleview.Children.Add(lblTitle);
                }
            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }



        void Description_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The expanded state is read from the toggle label's own text. While it shows the
                // "more" text, a tap switches it to "less", turns the arrow 180 degrees over 250
                // ms and sets MaxLines to -1, which removes the line limit. Any other text
                // collapses the section back to four lines. RotateTo is not awaited, so the
                // handler returns while the animation runs.
                if (lblMoreDescription.Text.Equals(Appresources.lbl_More))
                {
                    lblMoreDescription.Text = Appresources.lbl_Less;
                    imgMoreDescription.RotateTo(180, 250);
                    lblDescription.MaxLines = -1;
                }
                else
                {
                    lblMoreDescription.Text = Appresources.lbl_More;
                    imgMoreDescription.RotateTo(0, 250);
                    lblDescription.MaxLines = 4;
                }
            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

        void SiteInspection_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Same more/less scheme as the description, applied to the site inspection text.
                if (lblMoreSiteInspection.Text.Equals(Appresources.lbl_More))
                {
                    lblMoreSiteInspection.Text = Appresources.lbl_Less;
                    imgMoreSiteInspection.RotateTo(180, 250);
                    lblSiteInspection.MaxLines = -1;
                }
                else
                {
                    lblMoreSiteInspection.Text = Appresources.lbl_More;
                    imgMoreSiteInspection.RotateTo(0, 250);
                    lblSiteInspection.MaxLines = 4;
                }
            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

        void DocumentCollection_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Visibility is flipped first, so the check below sees the new state. The arrow
                // turns to 90 degrees when the label is shown and back to 0 when it is hidden. The
                // three handlers that follow repeat this pattern for their own label and image.
                lblDocumentCollection.IsVisible = !lblDocumentCollection.IsVisible;

                if (lblDocumentCollection.IsVisible)
                {
                    imgDocumentCollection.RotateTo(90, 250);
                }
                else
                {
                    imgDocumentCollection.RotateTo(0, 250);
                }

            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

        void TenderDeposite_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                lblTenderDeposit.IsVisible = !lblTenderDeposit.IsVisible;

                if (lblTenderDeposit.IsVisible)
                {
                    imgTenderDeposit.RotateTo(90, 250);
                }
                else
                {
                    imgTenderDeposit.RotateTo(0, 250);
                }

            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

        void DocumentDelivery_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                lblDocumentDelivery.IsVisible = !lblDocumentDelivery.IsVisible;

                if (lblDocumentDelivery.IsVisible)
                {
                    imgDocumentDelivery.RotateTo(90, 250);
                }
                else
                {
                    imgDocumentDelivery.RotateTo(0, 250);
                }

            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

        void QualifyingCriteria_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                lblQualifyingCriteria.IsVisible = !lblQualifyingCriteria.IsVisible;

                if (lblQualifyingCriteria.IsVisible)
                {
                    imgQualifyingCriteria.RotateTo(90, 250);
                }
                else
                {
                    imgQualifyingCriteria.RotateTo(0, 250);
                }

            }
            catch (Exception ex) { ExceptionHandler.LogException(ex); }
        }

    }
}
