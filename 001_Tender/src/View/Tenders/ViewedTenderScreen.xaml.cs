/*
 * Shows a page of viewed tenders backed by a view model that the page creates itself. Appearing is
 * forwarded to the view model, tapping a row opens that tender's details page, and scrolling to
 * the last row asks for the next page of results. Each handler casts BindingContext back to
 * ViewedTendersViewModel.
 */
using System;
using System.Linq;
using Tender.Common;
using Tender.Model.Response;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Tenders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewedTenderScreen : ContentPage
    {
       
        public ViewedTenderScreen()
        {
            InitializeComponent();
            this.BindingContext = new ViewedTendersViewModel();
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // The method is async void, so awaiting inside the try is what lets a failing load
                // be logged here rather than escape the page.
                await ((ViewedTendersViewModel)this.BindingContext).OnAppearing();
            }
            catch (Exception err)
            {
                ExceptionHandler.LogException(err);
            }
        }

        private async void CollectionView_SelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var listView = sender as ListView;
                if (listView.SelectedItem != null)
                {
                    // The shared application resource TabSelectedIndex is set before the details
                    // page opens.
                    Application.Current.Resources["TabSelectedIndex"] = 5;
                    await NavigationServices.OpenPage(new TendersDetailsPage(listView.SelectedItem as
                           TendersModel), false);
                    // Clearing the selection after navigation lets the same row be tapped again.
                    // The handler fires again with a null item, which the null check skips.
                    listView.SelectedItem = null;
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.LogException(err);
            }
        }

        private void listView_ItemAppearing(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            try
            {
                var currentItem = e.Item as TendersModel;
                // More items load only when the row coming into view is the last one in the list,
                // more pages remain, and no load is running. For example, PageNumber 2 and
                // TotalPages 3 move to page 3, and at page 3 the check stops. An empty list makes
                // Last throw, which is logged.
                if (((ViewedTendersViewModel)this.BindingContext).TendersList.ToList().Last().ID == currentItem.ID && ((ViewedTendersViewModel)this.BindingContext).TotalPages > ((ViewedTendersViewModel)this.BindingContext).PageNumber && !((ViewedTendersViewModel)this.BindingContext).IsLoadingMore)
                {
                    ((ViewedTendersViewModel)this.BindingContext).PageNumber = ((ViewedTendersViewModel)this.BindingContext).PageNumber + 1;
                    ((ViewedTendersViewModel)this.BindingContext).LoadmoreCommand.Execute(null);
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.LogException(err);
            }
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The header button closes the current page.
            NavigationServices.ClosePage(false);
        }
    }
}
