/*
 * Shows tender search results through a TendersViewModel built from the search request. When the
 * page appears, the view model loads its data. Reaching the last row requests the next page,
 * tapping a row opens its details page, and the image button closes the page. Errors in the
 * appearing, selection and scrolling handlers are logged rather than thrown.
 */
using System;
using System.Linq;
using Tender.Common;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Tenders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TendersListScreen : ContentPage
    {
        public TendersListScreen(Model.Request.SearchTendersRequest objSearchTendersRequest)
        {
            InitializeComponent();
            // The other handlers cast BindingContext back to TendersViewModel, so it must stay
            // that type.
            BindingContext = new TendersViewModel(objSearchTendersRequest);
        }
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // The await sits inside the try so a failed load in this async void method is
                // logged.
                await (BindingContext as TendersViewModel).OnAppearing();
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
                if (listView.SelectedItem != null)
                {
                    await NavigationServices.OpenPage(new TendersDetailsPage(listView.SelectedItem as Model.Response.TendersModel), false);
                    // Clearing the selection lets the same row be tapped again; the null check
                    // above ignores the event this raises.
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
                var item = e.Item as Model.Response.TendersModel;

                // Paging is triggered only when the row that appears has the same ID as the list's
                // last item.
                if ((this.BindingContext as TendersViewModel).TendersList.ToList().Last().ID == item.ID)
                {
                    // With TotalPages 3 and PageNumber 2, PageNumber becomes 3 and LoadmoreCommand
                    // runs. At PageNumber 3 nothing more loads, and while IsLoadingMore is true no
                    // second request starts.
                    if ((this.BindingContext as TendersViewModel).TotalPages > (this.BindingContext as TendersViewModel).PageNumber && !(this.BindingContext as TendersViewModel).IsLoadingMore)
                    {
                        (this.BindingContext as TendersViewModel).PageNumber = (this.BindingContext as TendersViewModel).PageNumber + 1;
                        (this.BindingContext as TendersViewModel).LoadmoreCommand.Execute(null);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            NavigationServices.ClosePage(false);
        }
    }
}
