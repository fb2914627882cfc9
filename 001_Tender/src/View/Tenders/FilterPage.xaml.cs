/*
 * A popup filter page that wraps the incoming request in a FilterViewModel and copies radio-button
 * choices into the view model's FilterModelRequest. Three handlers share one pattern: each reads
 * the sender's ClassId as an integer and writes it to a different field, which is SiteInspection,
 * CIDBGrading or OrderBy.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.Buttons;
using System;
using Tender.Helpers;
using Tender.Model;
using Tender.Model.Request;
using Tender.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Tender.Helpers.TendersEnum;

namespace Tender.View.Tenders
{
    public partial class FilterPage : PopupPage
    {
        public FilterPage(TenderFilterModelRequest tenderFilterModelRequest)
        {
            InitializeComponent();
            BindingContext = new FilterViewModel(tenderFilterModelRequest);
        }

        private void SfRadioButton_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            try
            {
                // ClassId carries each option's numeric value, so a checked button with ClassId
                // "3" stores 3.
                string id = ((SfRadioButton)sender).ClassId;

                // Buttons with no ClassId are ignored and change nothing.
                if (id is null) { return; }

                // StateChanged also fires on the button being unchecked, so only the newly checked
                // one writes.
                if (((SfRadioButton)sender).IsChecked.Value)
                {
                    (BindingContext as FilterViewModel).FilterModelRequest.SiteInspection = Convert.ToInt32(id);
                }
            }
            catch (Exception ex)
            {
                // A non-numeric ClassId makes Convert throw; it is logged here and the field keeps
                // its earlier value.
                ExceptionHandler.LogException(ex);

            }
        }

        /// <summary>
        /// Same flow as above, but the value goes to CIDBGrading.
        /// </summary>
        private void SfRadioButton_StateChanged_CIDB(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            try
            {
                string id = ((SfRadioButton)sender).ClassId;

                if (id is null) { return; }

                if (((SfRadioButton)sender).IsChecked.Value)
                {
                    (BindingContext as FilterViewModel).FilterModelRequest.CIDBGrading = Convert.ToInt32(id);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);

            }
        }

        /// <summary>
        /// Same flow, but the value sets OrderBy.
        /// </summary>
        private void SfRadioButton_StateChanged_Capture(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            try
            {
                string id = ((SfRadioButton)sender).ClassId;

                if (id is null) { return; }

                if (((SfRadioButton)sender).IsChecked.Value)
                {
                    (BindingContext as FilterViewModel).FilterModelRequest.OrderBy = Convert.ToInt32(id);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);

            }
        }
    }
}
