/*
 * Shows the user's stored ID on a page for a failed payment and lets them retry. On a button tap
 * it checks connectivity, shows a loader, and posts a payment-initiation request built from values
 * kept in LocalStorage. A response with code 200 replaces the app's root page with PaymentScreen.
 * Any other code, a null result or an exception leads to an alert instead.
 */
using System;
using Tender.Common;
using Tender.Configuration;
using Tender.Model.Request;
using Tender.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Authentification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class paymentUnsuccessfull : ContentPage
    {
        public paymentUnsuccessfull(Model.Response.ResponsePayment Order)
        {
            InitializeComponent();
            // Falls back to 0 when no UserId is stored, giving "No: 0".
            SubscriptionNo.Text = "No: " + LocalStorage.GetValue("UserId", 0);
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!App.IsUserOnline)
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message);
                    return;
                }

                // The finally block hides this loader on every path out of the try, including the
                // early return above.
                AlertMessage.ShowLoader("");

                using (var clientService = new HttpClientService<Model.Response.ResponsePayment>(""))
                {
                    Model.Request.RequestPayment param = new RequestPayment();
                    // Missing keys yield 0 or an empty string rather than failing.
                    param.UserID = LocalStorage.GetValue("UserId", 0);
                    param.ALUID = LocalStorage.GetValue("ALUID",0);

                    param.Token = LocalStorage.GetValue("AccessToken", "");

                    param.AppVersion = LocalStorage.GetValue("DeviceVersion", "");

                    Model.Response.ResponsePayment result = await clientService.PostAPIAsync<RequestPayment>("billing/InitiatePayment", param);

                    if (result != null)
                    {
                        if (result.Code == 200)
                        {
                            // This sets Application.MainPage instead of pushing a page, so the
                            // navigation stack is replaced.
                            Xamarin.Forms.Application.Current.MainPage = new PaymentScreen(result);
                        }
                        else
                        {
                            AlertMessage.ShowOkAlert(result.Message, Appresources.lbl_message);
                            return;
                        }
                    }
                    else
                    {
                        AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including one inside the request, is logged and reported with
                // the same generic message as a null result.
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
            }
            finally
            {
                AlertMessage.HideLoader();
            }
        }
    }
}
