using Tender.Model;
using Tender.Model.Response;
using Tender.View.Tenders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tender.View.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeTabbedPage : TabbedPage
    {
        public HomeTabbedPage()
        {
            // Builds the tabs declared in the XAML, so homePage and searchPage are usable only
            // after this call.
            InitializeComponent();
        }

        public void ChangeToSavedPage()
        {            
            CurrentPage = homePage;
            // The tab is switched first, then the message carries an empty string as its payload.
            MessagingCenter.Send(this, "ShowSavedProfile", "");
        }

        public void ChangeToSearchPage(TenderProfileDetailResponse response)
        {
            CurrentPage = searchPage;
            // Subscribers receive the response only if they registered with this sender type and
            // the TenderProfileDetailResponse argument type.
            MessagingCenter.Send(this, "ShowSearchProfile", response);
        }
    }
}
