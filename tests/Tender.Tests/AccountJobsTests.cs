/*
 * Drives the app screen by screen through AppUser and Phone, against the back end shared by the
 * "App" collection, and checks the text of each returned screen with Contains. Each test begins
 * with AppUser.Start or AppUser.PaidUser, which clear the stored preferences and restart the
 * phone. The back end's store is not cleared between tests, so every test uses its own usernames.
 * Elements are addressed by the number Phone.NumberOf gives for a text, sometimes offset by one to
 * reach the neighbouring element. Message dialogs are dismissed with Phone.Run("ok") before the
 * next step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Tender.Common;
using Tender.View.Authentification;
using TextPlatform;
using Xamarin.Forms;
using Xunit;

namespace Tender.Tests
{
    /// <summary>
    /// The account jobs as a user does them on the phone stand-in against the in-process back end:
    /// log in, register, pay, passwords, profile, support, info pages, log out, session expiry.
    /// </summary>
    [Collection("App")]
    public class AccountJobsTests
    {
        /// <summary>
        /// One instance is shared by every test in the collection, so subscribers registered by one
        /// test remain in its store for the later tests.
        /// </summary>
        private readonly ApiServer api;

        public AccountJobsTests(ApiServer api)
        {
            this.api = api;
        }

        [Fact]
        public async Task LogIn_PaidReachesTheDashboard_UnpaidGoesToPayment()
        {
            // Registered before Start: Start clears the phone's stored values but leaves the back
            // end's store alone.
            await AppUser.Subscriber(api, "login_paid", true);
            await AppUser.Subscriber(api, "login_unpaid", false);
            AppUser.Start(api);

            var screen = AppUser.LogIn("login_paid");
            Assert.Contains("== HomeScreen", screen);
            Assert.Contains("Welcome,\nThandi", screen);

            // Restarting puts the second login on a fresh login screen with no stored values from
            // the first user.
            AppUser.Start(api);
            screen = AppUser.LogIn("login_unpaid");
            Assert.Contains("== ProceedPayment", screen);
        }

        [Fact]
        public async Task LogIn_EmptyFieldsAndWrongPassword_ShowTheirMessages()
        {
            await AppUser.Subscriber(api, "login_wrong", false);
            AppUser.Start(api);

            // Press matches an element listed as a Button, so a tab or link also labelled "Login"
            // that comes earlier is not tapped.
            Assert.Contains("Please enter your username", AppUser.Press("Login"));
            Phone.Run("ok");
            AppUser.Type("Username", "login_wrong");
            Assert.Contains("Please enter your password", AppUser.Press("Login"));
            Phone.Run("ok");
            // Subscriber registers every account with "Secret1!", so this password is refused.
            var screen = AppUser.LogIn("login_wrong", "Wrong1!");
            Assert.Contains("*** dialog: Message: Invalid username or password", screen);
            Assert.Contains("== LoginScreen", screen);
        }

        [Fact]
        public void Register_ThreeStepsSubscribeAndLeadToPayment()
        {
            // No Subscriber call here: FillAccount creates the account through the registration
            // screens.
            AppUser.Start(api);
            AppUser.Tap("Sign Up");
            FillAccount("reg_new");
            var screen = AppUser.Tap("Next");
            Assert.Contains("Search Profile", screen);

            // TapRow taps the element numbered one after the category's text.
            TapRow("Civil");
            TapRow("Consultants");
            AppUser.Tap("Key Words");
            // Add with an empty keyword field is refused with this message.
            Assert.Contains("Please Enter Atleast One Keyword", AppUser.Tap("Add"));
            Phone.Run("ok");
            AddKeyword("road");
            screen = AddKeyword("bridge");
            Assert.Contains("bridge", screen);
            // The element numbered just before "Back" removes the newest keyword, "bridge", and
            // keeps "road".
            screen = Phone.Run("tap " + (Phone.NumberOf("Back") - 1));
            Assert.DoesNotContain("bridge", screen);
            Assert.Contains("road", screen);
            // The element numbered just after "Back" moves on to the payment step.
            screen = Phone.Run("tap " + (Phone.NumberOf("Back") + 1));
            Assert.Contains("Payment Info", screen);

            // The single-country package: the country row shows, South Africa chosen at first.
            Assert.Contains("Select Your Country ?", screen);
            Assert.Contains("R740/month", screen);
            // Annual with Kenya chosen keeps the single-country package and shows the yearly
            // price.
            AppUser.Tap("Annual");
            AppUser.Tap("Select Your Country");
            screen = AppUser.Tap("Kenya");
            Assert.Contains("Tenders Single Country", screen);
            Assert.Contains("R5,280/year", screen);

            screen = AppUser.Tap("Submit");
            Assert.Contains("kindly confirm your acceptance of the terms", screen);
            Phone.Run("ok");
            // Checks the element numbered just before the "Terms & Condition" text; the first
            // Submit, without it, is refused.
            Phone.Run("check " + (Phone.NumberOf("Terms & Condition") - 1));
            screen = AppUser.Tap("Submit");
            Assert.Contains("== ProceedPayment", screen);
            Assert.Contains("Your profile has been created successfully", screen);
        }

        [Fact]
        public async Task Register_AccountStep_ChecksTakenNamesAndRequiredFields()
        {
            // reg_taken is already in the store, so the username is refused as soon as it is
            // typed, before Next.
            await AppUser.Subscriber(api, "reg_taken", false);
            AppUser.Start(api);
            AppUser.Tap("Sign Up");

            var screen = AppUser.Type("Username", "reg_taken");
            Assert.Contains("*** dialog: Message: Username already exists", screen);
            Phone.Run("ok");
            FillAccount("reg_free");
            AppUser.Type("Email", "reg_taken@mail.example");
            Phone.Run("ok");
            screen = AppUser.Tap("Next");
            Assert.Contains("Email already registered", screen);
            Phone.Run("ok");
            // After the duplicate e-mail message the app stays on the account step, so the fields
            // can be corrected in place.
            Assert.Contains("Contact info", Phone.Screen());

            AppUser.Type("Email", "not-an-email");
            Phone.Run("ok");
            Assert.Contains("Enter email address is invalid", AppUser.Tap("Next"));
            Phone.Run("ok");
            AppUser.Type("Email", "reg_free@mail.example");
            // Typing empty text clears the field.
            AppUser.Type("First Name", "");
            Assert.Contains("First Name is required", AppUser.Tap("Next"));
            Phone.Run("ok");
            AppUser.Type("First Name", "Ann");
            AppUser.Tap("Next");
            Assert.Contains("Please Select Atleast One Category", Phone.Run("tap " + (Phone.NumberOf("Back") + 1)));
            Phone.Run("ok");
            // Five categories are tapped, more than the three allowed, so the next step is
            // refused.
            foreach (var category in new[] { "Civil", "Consultants", "HR & Training", "IT & Telecoms", "Media & Marketing" })
            {
                TapRow(category);
            }
            Assert.Contains("You can Select Upto Three categories only", Phone.Run("tap " + (Phone.NumberOf("Back") + 1)));
        }

        [Fact]
        public void Register_SubscriptionStep_AfricaPackageAndTermsLink()
        {
            AppUser.Start(api);
            AppUser.Tap("Sign Up");
            FillAccount("reg_africa");
            AppUser.Tap("Next");
            TapRow("Civil");
            Phone.Run("tap " + (Phone.NumberOf("Back") + 1));

            // The element numbered just before the country row picks the Africa package, which
            // hides the country question.
            var screen = Phone.Run("tap " + (Phone.NumberOf("Select Your Country") - 1));
            Assert.Contains("Tenders Africa", screen);
            Assert.DoesNotContain("Select Your Country ?", screen);
            screen = AppUser.Tap("Annual");
            Assert.Contains("R22,560", screen);
            Assert.Contains("Tenders Africa", screen);

            screen = AppUser.Tap("Terms & Condition");
            Assert.Contains("== CommonWebviewScreen", screen);
            Assert.Contains("terms-and-conditions", screen);
        }

        [Fact]
        public async Task Pay_GatewayDeclines_RetryStartsANewPayment()
        {
            await AppUser.Subscriber(api, "pay_user", false);
            AppUser.Start(api);
            // Each time a PaymentScreen appears, the handler records the address of its WebView
            // named "webView". The cast expects a URL source; any other source type would throw
            // inside the handler.
            var gateways = new List<string>();
            Phone.Invoke(() => Application.Current.PageAppearing += (s, page) =>
            {
                if (page is PaymentScreen payment)
                {
                    gateways.Add(((UrlWebViewSource)payment.FindByName<WebView>("webView").Source).Url);
                }
            });
            AppUser.LogIn("pay_user");

            var screen = AppUser.Tap("Proceed");
            Assert.Contains("Payment is unsuccessfull", screen);
            screen = AppUser.Tap("Retry");
            Assert.Contains("Payment is unsuccessfull", screen);
            // Two recorded pages with different addresses show that Retry opened a new gateway
            // address rather than reloading the first.
            Assert.Equal(2, gateways.Count);
            Assert.NotEqual(gateways[0], gateways[1]);
        }

        [Fact]
        public async Task ForgotPassword_ByUsernameOrEmail_ShowsTheServersAnswer()
        {
            await AppUser.Subscriber(api, "forgot_user", false);
            AppUser.Start(api);
            AppUser.Tap("Forgot Password");

            Assert.Contains("Please enter your username or email", AppUser.Tap("Send"));
            Phone.Run("ok");
            AppUser.Type("Username", "forgot_user");
            var byName = AppUser.Tap("Send");
            Phone.Run("ok");
            // The username is cleared so the second request is made by e-mail alone.
            AppUser.Type("Username", "");
            AppUser.Type("Email", "forgot_user@mail.example");
            var byMail = AppUser.Tap("Send");
            Assert.Contains("Password reset instructions have been sent to your e-mail", byName);
            Assert.Contains("Password reset instructions have been sent to your e-mail", byMail);
        }

        [Fact]
        public async Task ChangePassword_ChecksFields_ThenOnlyTheNewPasswordLogsIn()
        {
            // PaidUser has already logged in with "Secret1!", so that is the current password.
            await AppUser.PaidUser(api, "pw_user");
            AppUser.Tap("Settings");
            AppUser.Tap("Change Password");

            Assert.Contains("Please enter old password", AppUser.Tap("Save"));
            Phone.Run("ok");
            AppUser.Type("Old Password", "Wrong1!");
            AppUser.Type("New Password", "Fresh2!");
            AppUser.Type("Confirm Password", "Other3!");
            // The old password is also wrong here, yet the mismatched confirmation is reported
            // first. The wrong old password is reported only once the confirmation matches.
            Assert.Contains("New password is different from old password", AppUser.Tap("Save"));
            Phone.Run("ok");
            AppUser.Type("Confirm Password", "Fresh2!");
            Assert.Contains("Current password is incorrect", AppUser.Tap("Save"));
            Phone.Run("ok");
            Assert.Contains("== ChangePasswordScreen", Phone.Screen());

            // With the correct old password, saving succeeds and dismissing the message returns to
            // Settings.
            AppUser.Type("Old Password", "Secret1!");
            AppUser.Tap("Save");
            Assert.Contains("== SettingsScreen", Phone.Run("ok"));

            // After the restart the old password no longer logs in: the app stays on the login
            // screen. The new one reaches the dashboard.
            AppUser.Start(api);
            Assert.Contains("== LoginScreen", AppUser.LogIn("pw_user"));
            Phone.Run("ok");
            Assert.Contains("== HomeScreen", AppUser.LogIn("pw_user", "Fresh2!"));
        }

        [Fact]
        public async Task Profile_ShowsTheStoredProfile_SavesEdits_ChecksFields()
        {
            await AppUser.PaidUser(api, "profile_user");
            AppUser.Tap("Settings");
            var screen = AppUser.Tap("Profile");
            // "Mokoena Works" is the company name that Subscriber registers.
            Assert.Contains("Entry \"Company Name\": Mokoena Works", screen);

            AppUser.Type("First Name", "");
            // On this screen, validation messages appear as toasts rather than dialogs, so no "ok"
            // is needed between edits.
            Assert.Contains("toast: First Name is required", AppUser.Tap("Save"));
            AppUser.Type("First Name", "Thandi");
            AppUser.Type("Email", "not-an-email");
            Assert.Contains("toast: Enter email address is invalid", AppUser.Tap("Save"));
            AppUser.Type("Email", "profile_user@mail.example");
            AppUser.Type("Company Name", "Mokoena Roads");
            Assert.Contains("Profile updated successfully", AppUser.Tap("Save"));
            Phone.Run("ok");
            // Reopening Profile shows the saved company name instead of the registered one.
            screen = AppUser.Tap("Profile");
            Assert.Contains("Entry \"Company Name\": Mokoena Roads", screen);
        }

        [Fact]
        public async Task Support_SendsTheQuery_AndHandsCallAndEmailToTheDevice()
        {
            await AppUser.PaidUser(api, "support_user");
            AppUser.Tap("Settings");
            AppUser.Tap("Support");

            Assert.Contains("Please enter query", AppUser.Tap("Submit"));
            Phone.Run("ok");
            AppUser.Type("Your message", "Where is my invoice?");
            Assert.Contains("Your query has been sent to support", AppUser.Tap("Submit"));
            // After the confirmation is dismissed, the message editor is empty again.
            Assert.Contains("Editor \"Your message\": \n", Phone.Run("ok"));

            // The rows hand the resource texts to the dialer and the composer.
            Assert.Contains("*** device: Dialled Telephone no", AppUser.Tap("Telephone no"));
            // The e-mail row is the element numbered just after the "Telephone no" text.
            Assert.Contains("*** device: E-mail composed to Email", Phone.Run("tap " + (Phone.NumberOf("Telephone no") + 1)));
        }

        [Fact]
        public async Task InfoPages_OpenTheirPage()
        {
            await AppUser.PaidUser(api, "info_user");
            AppUser.Tap("Settings");
            foreach (var (row, page) in new[] { ("About", "about-us"), ("How It Works?", "how-our-service-works"), ("FAQ's", "faq"), ("Terms & Condition", "terms-and-conditions"), ("Privacy Policy", "privacy-policy") })
            {
                // Each row opens the shared web view screen at the portal address ending in that
                // row's page name, and Back returns to Settings for the next row.
                var screen = AppUser.Tap(row);
                Assert.Contains("== CommonWebviewScreen", screen);
                Assert.Contains("  " + row + "\nWebView https://www.portal.example/internal/apps/" + page + ".html", screen);
                Assert.Contains("== SettingsScreen", Phone.Run("back"));
            }
        }

        [Fact]
        public async Task LogOut_NoKeepsTheUserIn_YesClearsAndShowsLogin()
        {
            await AppUser.PaidUser(api, "logout_user");
            AppUser.Tap("Settings");

            AppUser.Tap("Logout");
            // Answering No leaves the stored values in place, as the FirstName check shows.
            Assert.Contains("== SettingsScreen", AppUser.Tap("No"));
            Assert.Equal("Thandi", LocalStorage.GetValue("FirstName", string.Empty));
            AppUser.Tap("Logout");
            var screen = AppUser.Tap("Yes");
            Assert.Contains("== LoginScreen", screen);
            // Answering Yes empties both the stored token and the stored first name.
            Assert.Equal(string.Empty, LocalStorage.GetValue("AccessToken", string.Empty));
            Assert.Equal(string.Empty, LocalStorage.GetValue("FirstName", string.Empty));
        }

        [Fact]
        public async Task SessionExpiry_UnknownTokenLeadsToTheLoginScreen()
        {
            await AppUser.PaidUser(api, "expired_user");
            AppUser.Tap("Settings");
            // Replaces the stored token with one the server never issued, so the next server call,
            // made by opening Profile, is answered as an expired session.
            LocalStorage.AddValue("AccessToken", "never-issued");

            var screen = AppUser.Tap("Profile");
            Assert.Contains("Login Session has been expired, Please Login again.", screen);
            Assert.Contains("== LoginScreen", Phone.Run("ok"));
        }

        /// <summary>
        /// Types into every required field of the first registration step.
        /// </summary>
        private static void FillAccount(string username)
        {
            AppUser.Type("Username", username);
            AppUser.Type("Password", "Secret1!");
            AppUser.Type("First Name", "Ann");
            AppUser.Type("Last Name", "Lee");
            // The e-mail is built from the username, so each username gives a distinct e-mail.
            AppUser.Type("Email", username + "@mail.example");
            AppUser.Type("Company Name", "Lee Co");
            AppUser.Type("Mobile Number", "0820000000");
            AppUser.Type("Address", "1 Road");
        }

        /// <summary>
        /// Taps the element numbered one after the given text. For example, if NumberOf("Civil")
        /// returns 7, then element 8 is tapped.
        /// </summary>
        private static string TapRow(string text)
        {
            return Phone.Run("tap " + (Phone.NumberOf(text) + 1));
        }

        /// <summary>
        /// Returns the screen after Add, so callers can check the keyword list.
        /// </summary>
        private static string AddKeyword(string keyword)
        {
            AppUser.Type("Enter Keywords", keyword);
            return AppUser.Tap("Add");
        }


    }
}
