/*
 * Drives the app through text commands as a paid subscriber to check the calendar pages, the daily
 * e-mail screen, tender lead preferences and saved search profiles. Each test first logs in a user
 * under its own name through AppUser.PaidUser against the shared ApiServer fixture. It then walks
 * the screens with AppUser.Tap, AppUser.Type and Phone.Run and asserts on the screen text each
 * call returns. Expected days come from api.Store.StartDay or from the clock. PickDay, Marked and
 * After turn dates and labels into the element numbers and patterns that commands and asserts
 * need, and After reads whatever screen is current, so it must run while the wanted page is shown.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Tender.Common;
using TextPlatform;
using Xunit;

namespace Tender.Tests
{
    /// <summary>
    /// Calendar, daily e-mails, preferences and search profiles, used by a paid subscriber.
    /// </summary>
    [Collection("App")]
    public class CalendarEmailPreferencesTests
    {
        /// <summary>
        /// Fixture shared by the "App" collection; these tests read its Store for StartDay and for
        /// the Outbox of sent mail.
        /// </summary>
        private readonly ApiServer api;

        public CalendarEmailPreferencesTests(ApiServer api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Calendar_MarksClosingDays_AMarkedDayListsItsTenders_AnEmptyDayDoesNothing()
        {
            await AppUser.PaidUser(api, "cep_closing");
            // The asserts below expect the day 21 days after StartDay to be marked and to list
            // GDRT/2026/014, while the day after it is not marked.
            var closing = api.Store.StartDay.AddDays(21);

            var screen = AppUser.Tap("Calendar");
            // The screen is passed as the message so a failure prints the whole calendar text.
            Assert.True(Marked(screen, closing), screen);
            // Picking the day after, which is not marked, leaves the app on CalendarPage: an empty
            // day opens nothing.
            Assert.Contains("== CalendarPage", PickDay(closing.AddDays(1)));

            screen = PickDay(closing);
            Assert.Contains("== TendersNoClosingDateScren", screen);
            Assert.Contains("GDRT/2026/014", screen);
        }

        [Fact]
        public async Task Calendar_InspectionTab_MarksInspectionDaysAndATapListsThem()
        {
            await AppUser.PaidUser(api, "cep_inspection");
            // The inspection day is seven days after StartDay, and the same tender is expected on
            // it.
            var inspection = api.Store.StartDay.AddDays(7);
            AppUser.Tap("Calendar");

            // Switching tabs changes which dates are marked, so Marked is given the screen
            // returned by this tap and not the earlier one.
            var screen = AppUser.Tap("By Inspection Date");
            Assert.Contains("Tenders Inspection Date", screen);
            Assert.True(Marked(screen, inspection), screen);

            screen = PickDay(inspection);
            Assert.Contains("GDRT/2026/014", screen);
        }

        [Fact]
        public async Task NoClosingDateLink_ListsTheUsersTendersWithoutAClosingDate()
        {
            await AppUser.PaidUser(api, "cep_noclosing");
            // Puts tender 30113 into the user's tender box through the API, using the ids read
            // from LocalStorage, so the no-closing-date list has an entry to show.
            await AppUser.Post(api, "tenderBox/add", new { TenderID = 30113, UserID = LocalStorage.GetValue("UserId", 0), ALUID = LocalStorage.GetValue("ALUID", 0) });
            AppUser.Tap("Calendar");

            var screen = AppUser.Tap("Tenders Closing Date");

            Assert.Contains("Result for Closing Date", screen);
            Assert.Contains("COJ/LEG/PNL/2026", screen);
            Assert.Contains("No Closing Date", screen);
        }

        [Fact]
        public async Task NoInspectionDateLink_WithNoneShowsTheServersMessageAndClosesThePage()
        {
            await AppUser.PaidUser(api, "cep_noinspection");
            AppUser.Tap("Calendar");
            AppUser.Tap("By Inspection Date");

            // This user has saved no tenders, so the result page opens with the server's message
            // as a dialog on top.
            var screen = AppUser.Tap("Tenders Inspection Date");
            Assert.Contains("*** dialog: Message: No tenders found", screen);
            Assert.Contains("Result for Inspection Date", screen);

            // Dismissing the dialog closes the result page as well, which brings back
            // CalendarPage.
            screen = Phone.Run("ok");
            Assert.Contains("== CalendarPage", screen);
        }

        [Fact]
        public async Task DailyEmail_DisplayListsTheDaysTenders_SavesAndOpensOne_AndSendMailsThem()
        {
            await AppUser.PaidUser(api, "cep_daily");
            AppUser.Tap("Settings");
            var screen = AppUser.Tap("Daily Email");
            // The screen opens on yesterday's date, taken here from DateTime.Now and written as
            // yyyy-MM-dd.
            var yesterday = DateTime.Now.AddDays(-1);
            Assert.Contains(yesterday.ToString("yyyy-MM-dd"), screen);
            // After returns the number of the first radio button below the "Other Africa" label,
            // so the choice is made by element number.
            Phone.Run("tap " + After("Other Africa", "RadioButton"));

            screen = AppUser.Tap("Display Tenders");
            Assert.Contains("== DailyEmailsTenderScreen", screen);
            Assert.Contains("KURA/DEV/2026/045", screen);
            // folderplus.png is the row's save button; its dialog has to be dismissed before the
            // row can be tapped.
            Assert.Contains("Tender added to your saved tenders", AppUser.Tap("folderplus.png"));
            Phone.Run("ok");
            Assert.Contains("Tender 30131", AppUser.Tap("KURA/DEV/2026/045"));
            // Two backs leave the details and the list and return to the daily e-mail screen.
            Phone.Run("back");
            Phone.Run("back");

            screen = AppUser.Tap("Send Email");
            // The dialog, subject and body use yyyy-MMM-dd, with the month as a three-letter name;
            // the invariant culture keeps that name English whatever the machine's culture.
            var day = yesterday.ToString("yyyy-MMM-dd", CultureInfo.InvariantCulture);
            Assert.Contains("*** dialog: Message: Daily e-mail for " + day + " sent to cep_daily@mail.example", screen);
            // The Outbox must hold a message that matches the recipient, the day in the subject
            // and the tender in the body.
            Assert.Contains(api.Store.Outbox, m => m.To == "cep_daily@mail.example" && m.Subject.Contains(day) && m.Body.Contains("KURA/DEV/2026/045"));
        }

        [Fact]
        public async Task DailyEmail_DatePickerAllowsNothingAfterYesterday_AndAnEmptyDayShowsTheServersMessage()
        {
            await AppUser.PaidUser(api, "cep_dailyempty");
            AppUser.Tap("Settings");
            AppUser.Tap("Daily Email");
            var yesterday = DateTime.Now.AddDays(-1);
            var earlier = yesterday.AddDays(-1);

            // Tapping the date label opens the picker.
            AppUser.Tap(yesterday.ToString("yyyy-MM-dd"));
            // Picking today is refused: the picker still reports yesterday as selected.
            Assert.Contains("selected " + yesterday.ToString("yyyy-MM-dd"), PickDay(DateTime.Now));
            PickDay(earlier);
            // Cancel after picking an earlier day leaves the label at yesterday.
            Assert.Contains(yesterday.ToString("yyyy-MM-dd"), AppUser.Tap("Cancel"));
            AppUser.Tap(yesterday.ToString("yyyy-MM-dd"));
            PickDay(earlier);
            // Done commits the earlier day to the label.
            Assert.Contains(earlier.ToString("yyyy-MM-dd"), AppUser.Tap("Done"));

            // The same message is expected twice: as the Send Email dialog and again on the
            // Display Tenders page.
            var message = "*** dialog: Message: No tenders found for " + earlier.ToString("yyyy-MMM-dd", CultureInfo.InvariantCulture);
            Assert.Contains(message, AppUser.Tap("Send Email"));
            Phone.Run("ok");
            var screen = AppUser.Tap("Display Tenders");
            Assert.Contains(message, screen);
            Assert.Contains("(no items)", screen);
        }

        [Fact]
        public async Task Preferences_SaveStoresCategoriesKeywordsAndOptions_AndTheDashboardFollows()
        {
            var home = await AppUser.PaidUser(api, "cep_prefs");
            // The word boundary keeps a count such as 12 from matching; the count should be 2 once
            // a category is added.
            Assert.Matches(@"Open\s+1\b", home);
            AppUser.Tap("Settings");
            AppUser.Tap("Tech Prefs");

            // After finds the first "[n] (tap)" element on the lines below this label, which opens
            // the category picker.
            Phone.Run("tap " + After("Choose a category that interests you", "(tap)"));
            AppUser.Tap("Accounting, Banking & Legal");
            AppUser.Tap("Done");
            Phone.Run("tap " + After("Key Words", "(tap)"));
            AppUser.Type("Enter Keywords", "water");
            AppUser.Tap("Add");
            // Deletes the existing keyword road through its delete image, leaving water as the
            // first keyword.
            Phone.Run("tap " + After("road", "Image delete.png"));
            AppUser.Tap("Done");
            // The check command turns each switch on; After picks the switch below each label.
            Phone.Run("check " + After("Email Categories", "Switch"));
            Phone.Run("check " + After("TenderPush", "Switch"));
            var screen = AppUser.Tap("Save");
            Assert.Contains("*** dialog: Message: Preferences saved", screen);

            Phone.Run("ok");
            Phone.Run("back");
            screen = AppUser.Tap("Home");
            // The added category raises the Open count to 2 and appears on the dashboard.
            Assert.Matches(@"Open\s+2\b", screen);
            Assert.Contains("Accounting, Banking & Legal", screen);
            screen = AppUser.Tap("Update Tender Lead Preferences");
            // The categories are shown as one comma list: the new one followed by Building &
            // Trades and Civil, which the user had before.
            Assert.Contains("Accounting, Banking & Legal, Building & Trades, Civil", screen);
            // Water must come directly after the Key Words element, so road is no longer first.
            Assert.Matches(@"Key Words\s+\[\d+\] \(tap\)\s+water\s", screen);
            Assert.Matches(@"Email Categories\s+\[\d+\] Switch on", screen);
            // TenderPush's switch sits one line below its label, so the pattern allows a line in
            // between.
            Assert.Matches(@"TenderPush\s+[^\n]+\s+\[\d+\] Switch on", screen);
        }

        [Fact]
        public async Task Preferences_KeywordPopupRefusesEmptyAndRepeated_AndCancelLeavesThem()
        {
            await AppUser.PaidUser(api, "cep_prefscancel");
            AppUser.Tap("Update Tender Lead Preferences");
            Phone.Run("tap " + After("Key Words", "(tap)"));
            // Add with an empty box is refused, and road, already in the list, is refused too;
            // each dialog is dismissed with ok.
            Assert.Contains("Please Enter Atleast One Keyword", AppUser.Tap("Add"));
            Phone.Run("ok");
            AppUser.Type("Enter Keywords", "road");
            Assert.Contains("Keywords is already added into List.", AppUser.Tap("Add"));
            Phone.Run("ok");
            AppUser.Tap("Done");
            Phone.Run("tap " + After("Choose a category that interests you", "(tap)"));
            AppUser.Tap("IT & Telecoms");
            AppUser.Tap("Done");

            // Cancel leaves without saving, so IT & Telecoms is missing both from the dashboard
            // and from the reopened form.
            var screen = AppUser.Tap("Cancel");
            Assert.Contains("== HomeScreen", screen);
            Assert.DoesNotContain("IT & Telecoms", screen);
            screen = AppUser.Tap("Update Tender Lead Preferences");
            Assert.Contains("Building & Trades, Civil", screen);
            Assert.DoesNotContain("IT & Telecoms", screen);
        }

        [Fact]
        public async Task SearchProfile_OptionsSaveAsksANameAndSavesTheForm()
        {
            await AppUser.PaidUser(api, "cep_saveprofile");
            AppUser.Tap("Search");
            AppUser.Type("Enter Keywords", "water");
            // Saved Profile opens the options, and Save Search Profile asks for a name.
            AppUser.Tap("Saved Profile");
            AppUser.Tap("Save Search Profile");
            AppUser.Type("Name", "Water works");

            var screen = AppUser.Tap("Save");
            Assert.Contains("*** dialog: Message: Search profile saved", screen);
            Assert.Contains("== SearchTendersPage", screen);
            // After saving, the name view is closed and the search page is shown again.
            Assert.DoesNotContain("ProfileNameView", screen);
        }

        [Fact]
        public async Task SearchProfile_EmptyNameShowsTheAppsMessage_ATakenNameTheServers()
        {
            await AppUser.PaidUser(api, "cep_profilename");
            AppUser.Tap("Search");
            AppUser.Tap("Saved Profile");
            AppUser.Tap("Save Search Profile");
            // An empty name is caught by the app as a toast, before any server reply.
            Assert.Contains("*** toast: Please enter profile name", AppUser.Tap("Save"));

            AppUser.Type("Name", "Mine");
            AppUser.Tap("Save");
            Phone.Run("ok");
            AppUser.Tap("Saved Profile");
            AppUser.Tap("Save Search Profile");
            AppUser.Type("Name", "Mine");
            var screen = AppUser.Tap("Save");
            // A second save of the name Mine is refused by the server, and the name view stays
            // open.
            Assert.Contains("*** dialog: Message: A profile with this name already exists", screen);
            Assert.Contains("== ProfileNameView", screen);
        }

        [Fact]
        public async Task SavedProfiles_ListedOnTheDashboardAndFromLoad_ATapFillsTheSearchForm_AndSearchRunsIt()
        {
            await AppUser.PaidUser(api, "cep_profiles");
            // Creates the profile through the API with the same fields as the search form; its
            // keyword, status and days are later expected on the form.
            await AppUser.Post(api, "subscribers/savesearchprofile", new
            {
                ProfileName = "Water 28 days", Scope = "south-africa", Keywords = "water", TenderStatus = "all tenders", Days = 28,
                Regions = "", Categories = "", Countries = "", ContractNumber = "", Client = "", Page = 1,
                UserID = LocalStorage.GetValue("UserId", 0), ALUID = LocalStorage.GetValue("ALUID", 0)
            });
            // The profile is created outside the app, so the test moves to Search and back to Home
            // before it expects the profile in the Saved Profile list.
            AppUser.Tap("Search");
            AppUser.Tap("Home");
            Assert.Contains("Water 28 days", AppUser.Tap("Saved Profile"));
            AppUser.Tap("Search");
            AppUser.Tap("Saved Profile");

            // Load Search Profile lands on HomeScreen with the profile listed, and tapping its
            // name fills the search form.
            var screen = AppUser.Tap("Load Search Profile");
            Assert.Contains("== HomeScreen", screen);
            Assert.Contains("Water 28 days", screen);
            screen = AppUser.Tap("Water 28 days");
            Assert.Contains("== SearchTendersPage", screen);
            Assert.Contains("Football\": water", screen);
            // The status and day pickers must show the values stored in the profile.
            Assert.Contains("Picker: All Tenders", screen);
            Assert.Contains("Picker: Last 28 Days", screen);

            screen = AppUser.Tap("Search");
            Assert.Contains("== TendersListScreen", screen);
            // Running the loaded form must return PLK/WS/2026/21 in the list.
            Assert.Contains("PLK/WS/2026/21", screen);
        }


        private static string PickDay(DateTime day)
        {
            // Picks the day on the element labelled Calendar, written as yyyy-MM-dd in the
            // invariant culture, and returns the screen that follows.
            return Phone.Run("pick " + Phone.NumberOf("Calendar") + " " + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// True when the calendar on the screen marks the day (in its month, or among other months).
        /// </summary>
        private static bool Marked(string screen, DateTime day)
        {
            // Reads the header month with the pattern MMMM yyyy, and throws if no header is found.
            // For a day in that month it looks in the "days with events" line for the day number
            // followed by " (". Otherwise it looks in a line that starts with yyyy-MM and lists
            // day numbers. For day 7 the patterns need \b7, so 17 does not match.
            var month = DateTime.ParseExact(Regex.Match(screen, @"Calendar (\w+ \d{4})").Groups[1].Value, "MMMM yyyy", CultureInfo.InvariantCulture);
            return month.Year == day.Year && month.Month == day.Month
                ? Regex.IsMatch(screen, @"days with events: [^\n]*\b" + day.Day + @" \(")
                : Regex.IsMatch(screen, day.ToString("yyyy-MM", CultureInfo.InvariantCulture) + @": [\d, ]*\b" + day.Day + @"\b");
        }

        /// <summary>
        /// The number of the first element of the kind shown after the line that holds the label.
        /// </summary>
        private static int After(string label, string kind)
        {
            // Finds the first line whose trimmed text starts with label, compared ordinally, then
            // scans the lines below it for "[n] kind" and returns n. The kind is escaped, so
            // "(tap)" matches literally. A missing label gives -1, so the scan starts at the first
            // line; if no element follows, First throws.
            var lines = Phone.Screen().Split('\n');
            var start = Array.FindIndex(lines, l => l.Trim().StartsWith(label, StringComparison.Ordinal));
            var found = lines.Skip(start + 1).Select(l => Regex.Match(l, @"\[(\d+)\] " + Regex.Escape(kind))).First(m => m.Success);
            return int.Parse(found.Groups[1].Value);
        }
    }
}
