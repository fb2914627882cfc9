/*
 * Shows a list of CommonPickerModel items in a popup, with a view model built from the items and a
 * selection name that decides how taps behave. For "RegistrationCountry", a tap closes the popup
 * and then broadcasts the chosen item through MessagingCenter, using the selection name as the
 * message key. For any other name, taps toggle IsSelected, keeping an "all" entry apart from the
 * single entries.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Tender.Common;
 using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Tender.Model;

namespace Tender.View.CommonView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerPopupPage : PopupPage
    {
        public PickerPopupPage(System.Collections.ObjectModel.ObservableCollection<CommonPickerModel> items, String selectionname)
        {
            InitializeComponent();
            BindingContext = new PickerPopupViewModel(items,selectionname);

        }
        async void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CollectionView collectionview = sender as CollectionView;
            bool Isselected = false;
            if (collectionview.SelectedItem != null)
            {
                var selectedItem = collectionview.SelectedItem as CommonPickerModel;
                // Clearing the selection lets the same row be tapped again; it fires this handler
                // once more with a null SelectedItem, which the check above skips.
                collectionview.SelectedItem = null;//Resetting selection
                if ((this.BindingContext as PickerPopupViewModel)._selectionName.Equals("RegistrationCountry"))
                {
                    await NavigationServices.ClosePopupPage(true);
                    MessagingCenter.Send(this.BindingContext as PickerPopupViewModel, (this.BindingContext as PickerPopupViewModel)._selectionName, selectedItem);
                }
                else
                {
                    // A name starting with "all " marks the catch-all entry, but "all countries"
                    // counts only when Id is 0, so "All Countries" with Id 5 is toggled as an
                    // ordinary item.
                    if (selectedItem.Name.ToLower().StartsWith("all ") && (!selectedItem.Name.ToLower().StartsWith("all countries") || selectedItem.Id == 0))
                    {
                        // Saving the state before clearing all items makes the catch-all either
                        // the only selection or leaves nothing selected.
                        Isselected = selectedItem.IsSelected;
                        (this.BindingContext as PickerPopupViewModel).ListItems.ForEach(x => x.IsSelected = false);
                        Isselected = !Isselected;
                    }
                    else
                    {
                        // Picking a single entry deselects the catch-all, so both are never
                        // selected together.
                        var allItem = (this.BindingContext as PickerPopupViewModel).ListItems.FirstOrDefault(x => x.Name.ToLower().StartsWith("all ") && (!x.Name.ToLower().StartsWith("all countries") || x.Id == 0));
                        if (allItem != null)
                        {
                            allItem.IsSelected = false;
                        }
                        Isselected = !selectedItem.IsSelected;
                    }
                    (this.BindingContext as PickerPopupViewModel).ListItems.FirstOrDefault(x => x.Name == selectedItem.Name).IsSelected = Isselected;

                }
               
            }
        }
    }
}
