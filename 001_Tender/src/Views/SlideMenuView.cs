using Tender.View.Authentification;
using Xamarin.Forms;

namespace Tender.Views
{
    /// <summary>
    /// The start page: the login screen inside a navigation page, so that it can push pages.
    /// </summary>
    public class SlideMenuView : NavigationPage
    {
        public SlideMenuView() : base(new LoginScreen())
        {
        }
    }
}
