/*
 * Shows the stored user id as the subscription number for a payment order, and on a button tap
 * swaps the app's root page to the payment screen when online or shows an offline alert otherwise.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Authentification
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProceedPayment : ContentPage
	{
		#region Local Variables
        /// <summary>
        /// Holds the order that Button_Clicked hands to PaymentScreen; the constructor replaces
        /// this initial instance.
        /// </summary>
        Tender.Model.Response.ResponsePayment obj = new Model.Response.ResponsePayment();
		#endregion
		public ProceedPayment (Tender.Model.Response.ResponsePayment Order)
		{
			try
			{
				InitializeComponent ();
                obj = Order;
                Common.AlertMessage.ShowLoader("");
                SubscriptionNo.Text = "No: " + Common.LocalStorage.GetValue("UserId", 0);
            }
			catch (Exception ex)
			{
                ExceptionHandler.LogException(ex);
			}
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (App.IsUserOnline)
                {
                    // Assigning MainPage replaces the whole root page instead of pushing onto a
                    // navigation stack.
                    App.Current.MainPage = new PaymentScreen(obj);
                }
                else
                {
                    Common.AlertMessage.ShowOkAlert("Payment gateway unavailable, please try again later", Tender.Resources.Appresources.NoInternet);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so a failed tap leaves this page
                // showing.
                ExceptionHandler.LogException(ex);
            }
        }
    }
}
