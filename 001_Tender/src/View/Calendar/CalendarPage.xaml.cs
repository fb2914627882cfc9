/*
 * Shows tenders on a calendar by either closing date or site inspection date, and opens a list of
 * the tenders on a tapped day. The constructor sets a CalanderVM as the binding context, and the
 * handlers below reach it by casting BindingContext. Tapping a section recolours the two tabs,
 * sets the view model's DateType and title, and reloads its data. Tapping a day filters the view
 * model's LstTendersList to that date, joins the matching TenderIds into the TenderIds field and
 * opens TendersNoClosingDateScren with them. Exceptions in each handler are logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.SfCalendar.XForms;
using Tender.Common;
using Tender.Model.Response;
using Tender.Resources;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Holds the comma-separated tender ids built by the last calendar tap; it lives across
        /// taps, so OnAppearing clears it.
        /// </summary>
        string TenderIds;

        public CalendarPage()
        {
            TenderIds = string.Empty;
            InitializeComponent();
            lblTitle.Text = Appresources.lbl_TendersClosingDate;
            // Hands the page's Navigation to the view model when the view model is created.
            BindingContext = new CalanderVM()
            {
                Navigation = this.Navigation
            };
        }

        protected async override void OnAppearing()
        {
            try
            {

                base.OnAppearing();
                TenderIds = string.Empty;
                // Uses an "as" cast, so a binding context of another type gives null here; the
                // resulting exception is caught and logged below.
                await (this.BindingContext as CalanderVM).OnAppearing();


            }
            catch (Exception ex)
            {

                ExceptionHandler.LogException(ex);
            }
        }


        private async void StkSection_Chaned(object sender, EventArgs e)
        {

            try
            {
                // Only a ClassId of "1" selects the closing-date tab; any other ClassId falls to
                // the site-inspection branch.
                if ((sender as StackLayout).ClassId == "1")
                {
                    stkClosing.TextColor = (Color)Application.Current.Resources["LoginBodySelectedColorBrush"];
                    lineClosing.Color = (Color)Application.Current.Resources["PrimaryColorBrush"];

                    stkInspection.TextColor = (Color)Application.Current.Resources["LoginBodyColorBrush"];
                    lineInspection.Color = (Color)Application.Current.Resources["LightGrayColorBrush"];
                    ((CalanderVM)BindingContext).DateType = "Closing Date";
                    lblTitle.Text = Appresources.lbl_TendersClosingDate;
                    // DateType and the title are set before this reload is awaited.
                    await ((CalanderVM)BindingContext).CallforCalenderData(true);
                }
                else
                {
                    stkClosing.TextColor = (Color)Application.Current.Resources["LoginBodyColorBrush"];
                    lineClosing.Color = (Color)Application.Current.Resources["LightGrayColorBrush"];

                    stkInspection.TextColor = (Color)Application.Current.Resources["LoginBodySelectedColorBrush"];
                    lineInspection.Color = (Color)Application.Current.Resources["PrimaryColorBrush"];
                    ((CalanderVM)BindingContext).DateType = "Site Inspection Date";
                    lblTitle.Text = Appresources.lbl_TendersInspectionDate;
                    await ((CalanderVM)BindingContext).CallforCalenderData(true);

                }

            }
            catch (Exception ex)
            {

                ExceptionHandler.LogException(ex);
            }

        }

        async private void Calendar_SelectionChanged(object sender, Syncfusion.SfCalendar.XForms.SelectionChangedEventArgs e)
        {
        }

        private async void Calendar_OnCalendarTapped(object sender, CalendarTappedEventArgs e)
        {


            try
            {
                var calendar = sender as SfCalendar;
                var selectedDate = calendar.SelectedDate;
                // A tap that leaves no selected date returns without building ids or navigating.
                if (selectedDate == null)
                    return;

                DateTime newdate = selectedDate.Value;

                // Compares full DateTime values, so an entry only matches when its Date equals the
                // selected value exactly, time part included.
                List<CalanderResponse> result = ((CalanderVM)this.BindingContext).LstTendersList.Where(a => a.Date == newdate).ToList();
                if (result.Count > 0)
                {
                    for (var x = 0; x < result.Count; x++)
                    {
                        // Appends to the field rather than a local, so the list is only correct
                        // when TenderIds starts empty; OnAppearing resets it on each return to the
                        // page. Tapping two dates without leaving the page concatenates both days'
                        // ids.
                        TenderIds = TenderIds + result.ElementAt(x).TenderIds + ",";
                    }

                    // Drops the trailing comma left by the loop. Safe only because result.Count >
                    // 0 guarantees at least one "," was appended; with ids "12" and "40" the
                    // string goes from "12,40," to "12,40".
                    TenderIds = TenderIds.Remove(TenderIds.Length - 1, 1);


                    await NavigationServices.OpenPage(new TendersNoClosingDateScren("Tenders", TenderIds), false);
                }


            }
            catch (Exception ex)
            {

                ExceptionHandler.LogException(ex);
            }


        }




    }
}
