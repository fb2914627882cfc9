/*
 * Code-behind for the saved-tenders list page, which creates its own SavedTendersModel and hands
 * loading and paging to it. Appearing triggers the model's load, tapping an item opens its details
 * page, and reaching the last visible item asks for the next page. The image button closes the
 * page. Every handler except the close button catches and logs exceptions, so a failure never
 * escapes an async void handler.
 */
using System;
using System.Linq;
using Tender.Common;
using Tender.Model.Response;
using Tender.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Tenders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavedTenderScreen : ContentPage
    {
        public SavedTenderScreen()
        {
            InitializeComponent();

            // The handlers below cast BindingContext to this type, so it must stay a
            // SavedTendersModel.
            BindingContext = new ViewModels.SavedTendersModel();
        }
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                await ((ViewModels.SavedTendersModel)BindingContext).OnAppearing();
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
                var item = listView.SelectedItem;
                if (item != null)
                {
                    Xamarin.Forms.Application.Current.Resources["TabSelectedIndex"] = 2;
                    await NavigationServices.OpenPage(new TendersDetailsPage(listView.SelectedItem as TendersModel), false);
                    // Clearing the selection lets the same item be tapped again; the change fires
                    // this handler once more, and the null check skips it.
                    listView.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        private void listView_ItemAppearing(System.Object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                var item = e.Item as TendersModel;
                // Last() throws on an empty list; the catch below logs it.
                var lastItem = (((ViewModels.SavedTendersModel)BindingContext).TendersList.ToList()).Last();
                if (lastItem.ID == item.ID)
                {
                    // Paging runs only when pages remain and no load is in progress. With
                    // PageNumber 2 and TotalPages 3, PageNumber becomes 3 before the command runs.
                    if (((ViewModels.SavedTendersModel)BindingContext).TotalPages > ((ViewModels.SavedTendersModel)BindingContext).PageNumber && !((ViewModels.SavedTendersModel)BindingContext).IsLoadingMore)
                    {
                        ((ViewModels.SavedTendersModel)BindingContext).PageNumber = ((ViewModels.SavedTendersModel)BindingContext).PageNumber + 1;
                        ((ViewModels.SavedTendersModel)BindingContext).LoadmoreCommand.Execute(null);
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
