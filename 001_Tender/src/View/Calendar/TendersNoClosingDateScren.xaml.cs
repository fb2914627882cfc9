/*
 * Shows a list of tenders for one tender type, with a view model that loads the list each time the
 * page appears. The header comes either from the type or from the caller. Selecting a row opens
 * that tender's details page and then clears the selection. Scrolling to the last loaded row asks
 * for the next page when more pages remain and no load is running. Exceptions in these handlers
 * are logged, not rethrown.
 */
using System;
using System.Linq;
using Tender.Common;
using Tender.Model.Response;
using Tender.View.Tenders;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TendersNoClosingDateScren : ContentPage
    {
        public TendersNoClosingDateScren(string tenderType)
        {
            InitializeComponent();
            // Only the exact string "No Closing Date" gets the no-closing header; any other value,
            // null included, gets the no-inspection header.
            if (tenderType == "No Closing Date") 
            {
                lblTitle.Text = Tender.Resources.Appresources.header_NoClosing;
            }
            else
            {
                lblTitle.Text = Tender.Resources.Appresources.header_NoInspection;
            }
            // The view model gets this page's Navigation so its commands can push pages.
            this.BindingContext = new NocloSingDateTenderViewModel(tenderType) {Navigation = this.Navigation };
        }
        public TendersNoClosingDateScren(string header, string type)
        {
            InitializeComponent();
            lblTitle.Text = header;
            this.BindingContext = new NocloSingDateTenderViewModel(type) { Navigation = this.Navigation };
        }
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // The cast assumes BindingContext is still the view model set in a constructor; if
                // it is not, the exception is logged.
                await ((NocloSingDateTenderViewModel)BindingContext).OnAppearing();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private async void CollectionView_SelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;

                // Setting SelectedItem to null below raises this event again, and this check makes
                // that second call do nothing.
                if (listView.SelectedItem != null)
                {
                    Application.Current.Resources["TabSelectedIndex"] = 4;
                    await NavigationServices.OpenPage(new TendersDetailsPage(listView.SelectedItem as TendersModel), false);
                    listView.SelectedItem = null;

                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.LogException(ex);
            }

        }
        private void listView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {          

            try
            {
                var currentitem = e.Item as TendersModel;
                // Example: with PageNumber 2 and TotalPages 3, reaching the last row moves
                // PageNumber to 3 and runs LoadmoreCommand. An empty list makes Last() throw, and
                // the exception is logged.
                if (((NocloSingDateTenderViewModel)BindingContext).TendersList.ToList().Last().ID == currentitem.ID && ((NocloSingDateTenderViewModel)BindingContext).TotalPages > ((NocloSingDateTenderViewModel)BindingContext).PageNumber && !((NocloSingDateTenderViewModel)BindingContext).IsLoadingMore)
                {
                    ((NocloSingDateTenderViewModel)BindingContext).PageNumber = ((NocloSingDateTenderViewModel)BindingContext).PageNumber + 1;
                    ((NocloSingDateTenderViewModel)BindingContext).LoadmoreCommand.Execute(null);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Handles the page's image button by closing this page through the shared navigation
            // service.
            NavigationServices.ClosePage(false);
        }
    }
}
