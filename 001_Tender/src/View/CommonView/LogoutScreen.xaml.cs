/*
 * Popup that confirms logout. No only closes the popup. Yes closes it, clears stored user values
 * and makes a new login screen the app's root page. Errors in either handler are logged.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Tender.Common;

namespace Tender.View.CommonView
{
    public partial class LogoutScreen:PopupPage
    {
        public LogoutScreen()
        {
            InitializeComponent();
          
        }

        async void btn_NoClick(object sender, EventArgs e)
        {
            try
            {
                await NavigationServices.ClosePopupPage(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// As an async void handler, any exception thrown here could not be caught by its caller,
        /// so it is logged instead.
        /// </summary>
        async void btn_YesClick(object sender, EventArgs e)
        {
            try
            {
                await NavigationServices.ClosePopupPage(true);
                CommonMethods.ClearUserValues();
                // Replacing MainPage discards the old navigation stack, so Back cannot return to
                // logged-in pages.
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage( new Authentification.LoginScreen());
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
    }
}
