/*
 * Shows the tenders for a DailyEmailRequestModel, with DailyEmailsTenderVM doing the loading and
 * this page wiring UI events to it. The view model gets this page's Navigation when it is built,
 * and its OnAppearing is awaited each time the page shows. Tapping an item opens its details page,
 * reaching the last loaded item asks for the next page, and the image button closes the page.
 */
using System;
using System.Linq;
using System.Net.Http;
using Tender.Common;
using Tender.Model.Request;
using Tender.View.Tenders;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyEmailsTenderScreen : ContentPage
    {
        public DailyEmailsTenderScreen(DailyEmailRequestModel obj)
        {
            InitializeComponent();
            BindingContext = new DailyEmailsTenderVM(obj)
            {
                Navigation = this.Navigation
            };
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // The cast assumes BindingContext is still the DailyEmailsTenderVM set in the
                // constructor; anything else throws InvalidCastException, which is logged.
                await ((DailyEmailsTenderVM)BindingContext).OnAppearing();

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
                ListView listView = sender as ListView;
                // Resetting SelectedItem to null below raises this event again, and this check
                // makes that second call do nothing.
                if (listView.SelectedItem != null)
                {
                    // The shared resource is written before the details page is created, so it is
                    // already set when that page is built.
                    Application.Current.Resources["TabSelectedIndex"] = 5;
                    await NavigationServices.OpenPage(new TendersDetailsPage(listView.SelectedItem as Model.Response.TendersModel), false);
                    // Clearing the selection lets the same tender be tapped again, since
                    // reselecting a selected item raises no event.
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
                // If the item is not a TendersModel, item is null and item.ID throws, which is
                // logged.
                var item = e.Item as Model.Response.TendersModel;
                // Pages only when the item just shown is the last one loaded, more pages remain
                // and no page is loading. PageNumber is raised before LoadmoreCommand runs, so the
                // command reads the next page. An empty TendersList makes Last() throw, which the
                // catch below logs.
                if ((((DailyEmailsTenderVM)BindingContext).TendersList.ToList()).Last().ID == item.ID && ((DailyEmailsTenderVM)BindingContext).TotalPages > ((DailyEmailsTenderVM)BindingContext).PageNumber && !((DailyEmailsTenderVM)BindingContext).IsLoadingMore)
                {
                    ((DailyEmailsTenderVM)BindingContext).PageNumber = ((DailyEmailsTenderVM)BindingContext).PageNumber + 1;
                    ((DailyEmailsTenderVM)BindingContext).LoadmoreCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one has no try/catch.
            NavigationServices.ClosePage(false);
        }
    }
}
