using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Current wizard stage, from 1 to 3. The Prev and Next handlers return early at the ends,
        /// so it stays in that range, and the label shown among lblStep1 to lblStep3 follows it.
        /// </summary>
        int step = 1;
        public MainPage()
        {
            InitializeComponent();
        }



        private void SiteInspection_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Switches between a three-line clamp and MaxLines -1, which removes the line
                // limit, so each tap expands or collapses the text.
                if (lblSiteInspection.MaxLines == 3)
                {
                    lblSiteInspection.MaxLines = -1;
                }
                else
                {
                    lblSiteInspection.MaxLines = 3;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed toggle leaves the label as it was.
                ExceptionHandler.LogException(ex);
            }

        }

        private void Button_Prev_Clicked(object sender, EventArgs e)
        {
            if (step == 1)
            {
                return;
            }
            else if (step == 2)
            {
                // Going back from 2 to 1 undoes what Next did: step2 turns gray again and step 1
                // loses its tick.
                step2.Color = (Color)Application.Current.Resources["LightGrayColorBrush"];
                imgStep2.Source = "gray_c";
                imgStep1.Source = "green_c";
                lblStep2.IsVisible = false;
                lblStep1.IsVisible = true;

            }
            else if (step == 3)
            {
                step3.Color = (Color)Application.Current.Resources["LightGrayColorBrush"];
                imgStep3.Source = "gray_c";
                imgStep2.Source = "green_c";
                lblStep2.IsVisible = true;
                lblStep3.IsVisible = false;
            }

            // Decremented after the visuals because each branch is keyed to the stage being left.
            step--;
        }

        private void Button_Next_Clicked(object sender, EventArgs e)
        {
            if (step == 3)
            {
                return;
            } 
            else if (step == 1)
            {
                // Going from 1 to 2 colors step2 green and ticks step 1.
                step2.Color = (Color)Application.Current.Resources["GreenColorBrush"];
                imgStep2.Source = "green_c";
                imgStep1.Source = "green_c_tick";
                lblStep2.IsVisible = true;
                lblStep1.IsVisible = false;

            }
            else if (step == 2)
            {
                step3.Color = (Color)Application.Current.Resources["GreenColorBrush"];
                imgStep3.Source = "green_c";
                imgStep2.Source = "green_c_tick";
                lblStep3.IsVisible = true;
                lblStep2.IsVisible = false;
            }

            // Incremented last, matching Prev, so each branch sees the stage before the move.
            step++;
        }
    }
}
