/*
 * Exercises the tender screens as a paid subscriber: dashboard tiles, search forms, result lists,
 * filter, details, saving, printing, e-mail, document collection, hand-offs to the device and
 * viewed history. Each test logs in through LogIn or AllTenders, and a static counter gives every
 * login in the run a new user name. Screens come back as text. Tab and Count read element numbers
 * and counts from that text with regular expressions, Rows counts list items, and Pick changes a
 * picker by its current label. One test points ApiConfig.BaseUrl elsewhere for a single tap and
 * then restores it to the fixture's URL.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Tender.Configuration;
using TextPlatform;
using Xunit;

namespace Tender.Tests
{
    /// <summary>
    /// The tender jobs as a paid subscriber does them on the phone: dashboard, search, results,
    /// filter, details, tender box, print, e-mail, document collection and viewed tenders.
    /// </summary>
    [Collection("App")]
    public class TenderJobsTests
    {
        /// <summary>
        /// Static, so the count spans every instance, since xUnit builds a new instance for each
        /// test; Interlocked keeps names distinct if increments overlap.
        /// </summary>
        private static int users;
        private readonly ApiServer api;

        public TenderJobsTests(ApiServer api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Dashboard_ShowsWelcomeCountsAndPreferredCategories_MoreAndLess()
        {
            var home = await LogIn();

            Assert.Contains("Welcome,", home);
            Assert.Contains("Thandi", home);
            // Count reads the number after the tile label; a new user is expected to have exactly
            // one new tender.
            Assert.Equal("1", Count(home, "New"));
            Assert.Matches(@"\d+", Count(home, "Closed"));
            Assert.Contains("Civil", home);
            Assert.DoesNotContain("Travel, Tourism, Hospitality", home);
            // Tapping less shows every category, including Travel, Tourism, Hospitality, and more
            // brings back the short list.
            var all = AppUser.Tap("less");
            Assert.Contains("Travel, Tourism, Hospitality", all);
            Assert.DoesNotContain("Travel, Tourism, Hospitality", AppUser.Tap("more"));
        }

        [Fact]
        public async Task CountTile_OpensAsManyTendersAsItCounts()
        {
            var home = await LogIn();
            foreach (var tile in new[] { "New", "Open" })
            {
                // A tile renders as a "[n] (tap)" element, an image line and its label; n is taken
                // from the first match.
                var list = Phone.Run("tap " + Regex.Match(home, @"\[(\d+)\] \(tap\)\s+Image \S+\s+" + tile + @"\s").Groups[1].Value);
                Assert.Contains("TendersListScreen", list);
                // The list must hold as many rows as the count shown on the tile.
                Assert.Equal(int.Parse(Count(home, tile)), Rows(list));
                // Back returns home, and that screen supplies the next tile's number.
                home = Phone.Run("back");
            }

            // With no back end the tile shows the error alone; its loader goes.
            ApiConfig.BaseUrl = "http://127.0.0.1:9/api/";
            // The URL is restored right after this tap, so later taps and tests reach the fixture
            // again.
            var failed = Phone.Run("tap " + Regex.Match(home, @"\[(\d+)\] \(tap\)\s+Image \S+\s+Open\s").Groups[1].Value);
            ApiConfig.BaseUrl = api.BaseUrl;
            Assert.Contains("Some error has been to occur", failed);
            // The failed load must not leave its loading indicator on screen.
            Assert.DoesNotContain("*** loading", failed);
        }

        [Fact]
        public async Task CategoryTile_OpensThatCategorysTenders()
        {
            await LogIn();
            var list = AppUser.Tap("Civil");

            Assert.Contains("DLM/CIV/2026/08", list);
            Assert.DoesNotContain("COJ/LEG/PNL/2026", list);
        }

        [Fact]
        public async Task SouthAfricaSearch_PicksChipsAndFields_SearchesAndResets()
        {
            await LogIn();
            Tab("Search");
            AppUser.Tap("Select");
            AppUser.Tap("Gauteng");
            AppUser.Tap("Eastern Cape");
            var form = AppUser.Tap("Done");
            Assert.Contains("Eastern Cape", form);
            // Each chosen region shows a close image after its name; tapping Eastern Cape's image
            // removes only that chip.
            form = Phone.Run("tap " + Regex.Match(form, @"Eastern Cape\s+\[(\d+)\] Image close").Groups[1].Value);
            Assert.DoesNotContain("Eastern Cape", form);
            // The last "(tap) Select" on the form opens the category picker; the first one opened
            // the regions.
            Phone.Run("tap " + Regex.Matches(form, @"\[(\d+)\] \(tap\)\s+Select").Last().Groups[1].Value);
            AppUser.Tap("Civil");
            AppUser.Tap("Done");
            AppUser.Type("Enter Keywords", "road");
            Pick("All Words", "Any word");
            Pick("Open Tenders", "All Tenders");
            Pick("Last 90 Days", "Last 28 Days");
            AppUser.Tap("More Search Options");
            AppUser.Type("Contract No", "GDRT");
            AppUser.Type("Client", "Roads");
            AppUser.Type("Tender ID", "30101");

            // With every field set, only GDRT/2026/014 should match.
            var list = AppUser.Press("Search");
            Assert.Equal(1, Rows(list));
            Assert.Contains("GDRT/2026/014", list);

            // Going back keeps the form as filled, so Gauteng stays until Reset.
            var reset = Phone.Run("back");
            Assert.Contains("Gauteng", reset);
            reset = AppUser.Press("Reset");
            Assert.DoesNotContain("Gauteng", reset);
            Assert.DoesNotContain("Civil", reset);
            // Reset puts the status picker back to Open Tenders and clears the Tender ID field.
            Assert.Contains("Picker: Open Tenders", reset);
            Assert.DoesNotContain("30101", reset);
        }

        [Fact]
        public async Task AfricaSearch_PicksCountries_SearchesAndResets()
        {
            await LogIn();
            Tab("Search");
            AppUser.Tap("Other Africa");
            AppUser.Tap("Select");
            AppUser.Tap("Kenya");
            AppUser.Tap("Done");
            var list = AppUser.Press("Search");

            Assert.Contains("Kenya", list);
            Assert.Contains("KURA/DEV/2026/045", list);
            Assert.DoesNotContain("GDRT/2026/014", list);
            Phone.Run("back");
            Assert.DoesNotContain("Kenya", AppUser.Press("Reset"));
        }

        [Fact]
        public async Task Results_ShowRowsPagesRefreshAndCountryHeader()
        {
            var list = await AllTenders();
            Assert.True(Rows(list) > 10);
            // Checks within one row the order of reference, save button, title, CIDB grading and a
            // closing date in this century.
            Assert.Matches(@"GDRT/2026/014\s+\[\d+\] Button ""folder_arrow_h.png""[\s\S]*Rehabilitation of road D1234[\s\S]*CIDB Grading\s+7CE\s+Closing Date\s+20\d\d-", list);

            AppUser.Tap("GDRT/2026/014");
            AppUser.Press("Save");
            Phone.Run("ok");
            list = Phone.Run("back");
            // After back the row still shows folderplus and a gray circle; only the pull refresh
            // that follows shows the saved image and a blue circle.
            Assert.Matches(@"GDRT/2026/014\s+\S+ Button ""\S+""\s+\S+ Button ""folderplus.png""\s+\S+ Button ""cirlergray", list);
            Assert.Matches(@"GDRT/2026/014\s+\S+ Button ""\S+""\s+\S+ Button ""folder_tender_ic_s_9_h.png""\s+\S+ Button ""cirlerblue", Phone.Run("pull"));

            AppUser.Tap("Filter");
            AppUser.Press("Apply");
            AppUser.Tap("Location");
            // Apply with no changes, and backing out of Location once, must still leave the
            // Location picker usable.
            Phone.Run("back");
            AppUser.Tap("Location");
            // Tapping South Africa deselects it and Kenya is added, so the list keeps only the
            // Kenyan tender.
            AppUser.Tap("South Africa");
            AppUser.Tap("Kenya");
            list = AppUser.Tap("Done");
            Assert.Contains("Kenya", list);
            Assert.Single(Regex.Matches(list, "KURA/DEV/2026/045"));
            Assert.DoesNotContain("GDRT/2026/014", list);
            Assert.Contains("Image filter_h.png", list);
        }

        [Fact]
        public async Task Filter_AppliesClearsAndShowsItIsOn()
        {
            // A tile's list asks for 30 days, which the filter's day list lacks.
            var home = await LogIn();
            Phone.Run("tap " + Regex.Match(home, @"\[(\d+)\] \(tap\)\s+Image \S+\s+Open\s").Groups[1].Value);
            AppUser.Tap("Filter");
            // Apply with the defaults still marks the filter as on for the tile's list.
            Assert.Contains("Image filter_h.png", AppUser.Press("Apply"));

            // The baseline row count comes from a fresh login's all-tenders search, which also
            // leaves the app on that list.
            var all = Rows(await AllTenders());
            AppUser.Tap("Filter");
            // These are element numbers on the filter form, so they follow its layout.
            Phone.Run("check 7");
            Phone.Run("check 10");
            Phone.Run("check 4");
            var list = AppUser.Press("Apply");

            Assert.Contains("Image filter_h.png", list);
            // Closing dates are read in screen order; for yyyy-MM-dd text order is date order, so
            // the equality proves the rows are sorted ascending.
            var dates = Regex.Matches(list, @"Closing Date\s+(20\d\d-\d\d-\d\d)").Select(m => m.Groups[1].Value).ToList();
            // The filter must drop some rows but not all of them.
            Assert.InRange(Rows(list), 1, all - 1);
            Assert.Equal(dates.OrderBy(d => d), dates);

            AppUser.Tap("Filter");
            var form = AppUser.Press("Clear");
            // Clear resets the radio groups to elements 2 and 6.
            Assert.Contains("[2] RadioButton (o)", form);
            Assert.Contains("[6] RadioButton (o)", form);
            Pick("Last 90 Days", "Last 28 Days");
            // After Clear and Last 28 Days the list must hold more rows than the filtered one and
            // at most the baseline count.
            Assert.InRange(Rows(AppUser.Press("Apply")), Rows(list) + 1, all);
        }

        [Fact]
        public async Task Details_ShowTheTenderExpandAndCountAsViewed()
        {
            await LogIn();
            AppUser.Tap("Civil");
            var details = AppUser.Tap("GDRT/2026/014");

            Assert.Contains("Tender 30101", details);
            Assert.Matches(@"CIDB Grading\s+7CE", details);
            Assert.Matches(@"Location\s+Gauteng", details);
            Assert.Contains("South Africa", details);
            Assert.Matches(@"(?m)^\s*Civil$", details);
            var before = details.Length;
            // Expanding Qualifying Criteria must lengthen the screen text.
            Assert.True(AppUser.Tap("Qualifying Criteria").Length > before);
            // The view count read on the first open must be one higher when the tender is opened
            // again.
            var views = int.Parse(Regex.Match(details, @"Tender Viewed\s+(\d+)").Groups[1].Value);
            Phone.Run("back");
            Assert.Matches(@"Tender Viewed\s+" + (views + 1), AppUser.Tap("GDRT/2026/014"));
        }

        [Fact]
        public async Task Save_FromRowAndDetails_SecondTimeSaysAlreadySaved()
        {
            await LogIn();
            var list = AppUser.Tap("Civil");
            Assert.Contains("Tender added to your saved tenders", AppUser.Press("folderplus.png"));
            // Dismissing the dialog shows the row's icon switched to the saved image.
            Assert.Contains("folder_tender_ic_s_9_h.png", Phone.Run("ok"));

            AppUser.Tap("GDRT/2026/014");
            // Saving the same tender from its details is refused as already saved, while another
            // tender saves normally.
            Assert.Contains("Tender is already added to saved", AppUser.Press("Save"));
            Phone.Run("ok");
            Phone.Run("back");
            AppUser.Tap("BCMM/WWTW/2026/07");
            Assert.Contains("Tender added to your saved tenders", AppUser.Press("Save"));
        }

        [Fact]
        public async Task TenderBox_ListsSavedTendersPaged_DeleteAsksYesNo()
        {
            var list = await AllTenders();
            // Taps the save buttons of the first 11 rows, dismissing each dialog.
            foreach (Match save in Regex.Matches(list, @"\[(\d+)\] Button ""folderplus.png""").Take(11))
            {
                Phone.Run("tap " + save.Groups[1].Value);
                Phone.Run("ok");
            }

            var box = Tab("Saved");
            Assert.Equal(11, Rows(box));
            Assert.Contains("Are you sure you want to delete", AppUser.Press("delete.png"));
            // Choosing No keeps all 11 rows; Yes removes one, leaving 10 after the dialog is
            // dismissed.
            Assert.Equal(11, Rows(Phone.Run("choose No")));
            AppUser.Press("delete.png");
            Assert.Contains("Tender removed from your saved tenders", Phone.Run("choose Yes"));
            Assert.Equal(10, Rows(Phone.Run("ok")));
        }

        [Fact]
        public async Task Print_HandsTheTenderToThePrinterAsPdf()
        {
            await LogIn();
            AppUser.Tap("Civil");
            AppUser.Tap("GDRT/2026/014");

            Assert.Contains("printed: Tender_30101.pdf", AppUser.Press("Print"));
        }

        [Fact]
        public async Task EmailTender_ChecksTheAddressAndSends()
        {
            await LogIn();
            AppUser.Tap("Civil");
            AppUser.Tap("GDRT/2026/014");
            AppUser.Press("Email");

            // The address is checked in order: missing, then badly formed, and only then sent.
            Assert.Contains("Email is required", AppUser.Press("Send"));
            Phone.Run("ok");
            AppUser.Type("Email", "not-an-address");
            Assert.Contains("Enter email address is invalid", AppUser.Press("Send"));
            Phone.Run("ok");
            AppUser.Type("Email", "me@mail.example");
            var sent = AppUser.Press("Send");
            Assert.Contains("Tender details sent to me@mail.example", sent);
            // After sending, the e-mail page is closed.
            Assert.DoesNotContain("TenderDetailsByEmailPage", sent);
        }

        [Fact]
        public async Task DocumentCollection_ValidatesAndSends()
        {
            await LogIn();
            AppUser.Tap("Civil");
            AppUser.Tap("GDRT/2026/014");
            AppUser.Press("Document Collection");

            Assert.Contains("toast: Email is required", AppUser.Press("Submit"));
            AppUser.Type("Email", "me@mail.example");
            AppUser.Type("Cell no", "0821234567");
            // The address box is an Editor without a label, so its number is read from the current
            // screen.
            Phone.Run("type " + Regex.Match(Phone.Screen(), @"\[(\d+)\] Editor").Groups[1].Value + " 1 Main Road, Pretoria");
            Pick("Payment Method", "Skynet Account");
            // With Skynet Account as the payment method, a Skynet number is required before the
            // form is submitted.
            Assert.Contains("toast: Please enter skynet Number", AppUser.Press("Submit"));
            AppUser.Type("Skynet Account No", "SKY123");
            Assert.Contains("Document collection request submitted", AppUser.Press("Submit"));
            Assert.Contains("Tender 30101", Phone.Run("ok"));
        }

        [Fact]
        public async Task SiteInspectionLinkCallAndEmail_AreHandedToTheDevice()
        {
            await AllTenders();
            AppUser.Tap("ECDOE/INF/2026/03");

            // Each link opens a device action, which the screen reports as a line of text.
            Assert.Contains("Browser opened https://tenders.example/briefings/30104", AppUser.Tap("briefings/30104"));
            Assert.Contains("Dialled +27 12 555 1004", AppUser.Tap("Tel:"));
            Assert.Contains("E-mail composed to", AppUser.Tap("procurement@"));
        }

        [Fact]
        public async Task ViewedTenders_ListsTheOpenedTendersNewestFirst()
        {
            await LogIn();
            AppUser.Tap("Civil");
            AppUser.Tap("GDRT/2026/014");
            Phone.Run("back");
            // The pause separates the two views in time so that newest-first order can tell them
            // apart.
            Thread.Sleep(20);
            AppUser.Tap("DLM/CIV/2026/08");
            Phone.Run("back");
            Tab("Settings");
            var viewed = AppUser.Tap("View Tender");

            Assert.Equal(2, Rows(viewed));
            // DLM/CIV/2026/08, opened last, must be listed above GDRT/2026/014.
            Assert.True(viewed.IndexOf("DLM/CIV/2026/08") < viewed.IndexOf("GDRT/2026/014"));
        }

        [Fact]
        public async Task BottomTabs_SwitchPages()
        {
            await LogIn();

            Assert.Contains("SavedTenderScreen", Tab("Saved"));
            // The empty tender box opens with a message dialog, which must be dismissed before the
            // next tab.
            Phone.Run("ok");
            Assert.Contains("SearchTendersPage", Tab("Search"));
            Assert.Contains("CalendarPage", Tab("Calendar"));
            Assert.Contains("SettingsScreen", Tab("Settings"));
            Assert.Contains("HomeScreen", Tab("Home"));
        }

        [Fact]
        public async Task EmptyResults_ShowTheServersMessage()
        {
            await LogIn();
            Tab("Search");
            AppUser.Type("Enter Keywords", "zzqxqz");
            Assert.Contains("Message: No tenders found", AppUser.Press("Search"));
            Phone.Run("ok");
            Assert.Contains("Message: You have no saved tenders", Tab("Saved"));
            Phone.Run("ok");
            Tab("Settings");
            Assert.Contains("Message: You have not viewed any tenders yet", AppUser.Tap("View Tender"));
        }

        private Task<string> LogIn()
        {
            // Each call registers the paid user tenderjobs followed by the next counter value and
            // returns its home screen.
            return AppUser.PaidUser(api, "tenderjobs" + Interlocked.Increment(ref users));
        }

        private async Task<string> AllTenders()
        {
            await LogIn();
            Tab("Search");
            // Changes the status picker from Open Tenders to All Tenders before searching.
            Pick("Open Tenders", "All Tenders");
            return AppUser.Press("Search");
        }


        private static string Tab(string name)
        {
            // A tab is a "[n] (tap)" element, an image line and its name at the end of a line;
            // Multiline lets $ match each line end. A missing tab gives an empty number in the tap
            // command.
            var number = Regex.Match(Phone.Screen(), @"\[(\d+)\] \(tap\)\s+Image \S+\s+" + name + @"\s*$", RegexOptions.Multiline).Groups[1].Value;
            return Phone.Run("tap " + number);
        }

        private static string Pick(string current, string item)
        {
            return Phone.Run("pick " + Phone.NumberOf(current) + " " + item);
        }

        private static string Count(string home, string tile)
        {
            // Takes the digits after the label, so "New 1" gives "1"; an absent tile gives an
            // empty string.
            return Regex.Match(home, @"\s" + tile + @"\s+(\d+)").Groups[1].Value;
        }

        private static int Rows(string screen)
        {
            // Counts the "] (item)" markers, one for each list row on the screen.
            return Regex.Matches(screen, @"\] \(item\)").Count;
        }
    }
}
