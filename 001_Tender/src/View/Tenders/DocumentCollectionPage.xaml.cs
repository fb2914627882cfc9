using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Tenders
{
    /// <summary>
    /// Page for document collection.
    /// </summary>
    public partial class DocumentCollectionPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentCollectionPage"/> class.
        /// </summary>
        public DocumentCollectionPage(int id)
        {
            // InitializeComponent must run before the binding context is set, so the XAML bindings
            // exist when the view model is attached.
            InitializeComponent();
            // The tender id is handed to the view model, which loads and submits the collection
            // request for that tender.
            this.BindingContext = new ViewModels.DocumentCollectionVM(id); // Binding ViewModel with page
        }


        /// <summary>
        /// Occur when tap on back on non-navigation bar pages.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            //Closes the page when tap on back button.
            Common.NavigationServices.ClosePage(false);
        }
    }
}
