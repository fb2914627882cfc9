using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using Tender.Common;
using Tender.Droid.DependencyServices;

namespace Tender.Droid
{
    /// <summary>
    /// Starts the shared app after the libraries it uses are set up; SplashActivity opens it.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Id of the notification that MyFirebaseMessagingService shows.
        /// </summary>
        internal const int NOTIFICATION_ID = 100;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            UserDialogs.Init(this);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The shared code sends this as AppVersion.
            LocalStorage.AddValue("DeviceVersion", new VersionAndBuild_Android().GetVersionNumber());
            LoadApplication(new App());
        }

        /// <summary>
        /// Back goes to an open popup first, as the popup library asks.
        /// </summary>
        public override void OnBackPressed()
        {
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
