/*
 * Shows the user profile: the constructor binds a fresh UserProfileViewModel, appearing hands off
 * to its async OnAppearing, and the image button closes the page; both async void handlers log
 * exceptions rather than rethrow them.
 */
using Newtonsoft.Json;
using System;
using Tender.Common;
using Tender.Model;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Settings
{
	public partial class ProfilePage : ContentPage
	{
       
		public ProfilePage ()
		{
			InitializeComponent ();
            this.BindingContext = new UserProfileViewModel();
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // If BindingContext has been replaced with another type, the as-cast yields null
                // and this call throws, which the catch below logs.
                await (this.BindingContext as UserProfileViewModel).OnAppearing();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                await NavigationServices.ClosePage(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
    }
}
