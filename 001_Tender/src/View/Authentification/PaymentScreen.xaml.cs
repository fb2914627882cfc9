/*
 * Shows a payment gateway page in a web view and switches the app's main page according to the
 * URLs it lands on. The constructor keeps the payment response, whose URL starts the flow and
 * which is passed on if payment fails.
 */
using System;
using Tender.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Tender.Resources;
using System.Dynamic;
using Newtonsoft.Json;
using Tender.Model.Request;
using Tender.Model;
using Syncfusion.SfCalendar.XForms;
using Tender.Model.Response;

namespace Tender.View.Authentification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentScreen : ContentPage
    {
        /// <summary>
        /// Replaced by the constructor's argument, so the unsuccessful screen gets the caller's
        /// payment response.
        /// </summary>
        ResponsePayment obj = new ResponsePayment();

        public PaymentScreen(ResponsePayment Order)
        {
            InitializeComponent();
            obj = Order;
            if (App.IsUserOnline)
            {
                // The loader stays up until webView_Navigated hides it after the first page loads.
                AlertMessage.ShowLoader("");
                webView.Source = obj.URL;
            }
            else
            {
                AlertMessage.ShowOkAlert("Payment gateway unavailable, please try again later", Appresources.NoInternet);
            }
        }

        //If the web view is trying to navigate to your different redirect urls, you will have to subscribe to the Navigating method
        private void webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            AlertMessage.ShowLoader("");
        }

        private void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            AlertMessage.HideLoader();
            // Checks run in order, so a URL containing both "approved" and "declined" counts as
            // approved. Other URLs keep this page.
            if (e.Url.ToLower().Contains("approved"))
            {
                App.Current.MainPage = new ThankyouScreen();
            }
            else if (e.Url.ToLower().Contains("cancelled"))
            {
                // Cancelled and declined both lead to the same screen with the stored payment.
                App.Current.MainPage = new paymentUnsuccessfull(obj);
            }
            else if (e.Url.ToLower().Contains("declined"))
            {
                App.Current.MainPage = new paymentUnsuccessfull(obj);
            }
        }
    }
}
