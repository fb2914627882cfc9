using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace Tender.Tests
{
    /// <summary>
    /// The back end's rules, through HTTP as the app calls them.
    /// </summary>
    public class TenderApiTests : IClassFixture<ApiServer>
    {
        private static readonly HttpClient Client = new HttpClient();

        // The app's property names, as they are in C#.
        private static readonly JsonSerializerOptions Pascal = new JsonSerializerOptions();

        private readonly ApiServer server;

        public TenderApiTests(ApiServer server)
        {
            this.server = server;
        }

        [Fact]
        public async Task Search_KeepsToScopeRegionsAndCountries()
        {
            string token = (await Subscribe("places", 1, "4")).Token;
            List<JsonNode> all = await SearchAll(Query());
            List<JsonNode> southAfrica = await SearchAll(Query(scope: "south-africa"));

            Assert.All(southAfrica, r => Assert.Contains(209, Ids(r["Countries"])));
            Assert.InRange(southAfrica.Count, 1, all.Count - 1);

            List<JsonNode> gauteng = await SearchAll(Query(scope: "south-africa", regions: "3452"));
            Assert.NotEmpty(gauteng);
            foreach (JsonNode row in gauteng)
            {
                Assert.Contains(3452, Ids((await Detail(row, token))["RegionID"]));
            }
            Assert.Equal(southAfrica.Count, (await SearchAll(Query(scope: "south-africa", regions: "0"))).Count);

            List<JsonNode> allButSouthAfrica = await SearchAll(Query(countries: "302"));
            Assert.DoesNotContain(allButSouthAfrica, r => Ids(r["Countries"]).Contains(209));
            Assert.Equal(all.Count - southAfrica.Count, allButSouthAfrica.Count);

            List<JsonNode> kenya = await SearchAll(Query(countries: "122"));
            Assert.NotEmpty(kenya);
            Assert.All(kenya, r => Assert.Contains(122, Ids(r["Countries"])));

            int[] listed = { 28, 64, 84, 122, 131, 133, 140, 159, 160, 169, 190, 209, 217, 223, 234, 251, 252 };
            List<JsonNode> others = await SearchAll(Query(countries: "301"));
            Assert.NotEmpty(others);
            Assert.All(others, r => Assert.Contains(Ids(r["Countries"]), c => !listed.Contains(c)));
        }

        [Fact]
        public async Task Search_AppliesCategoryKeywordStatusDaysAndReferenceFilters()
        {
            string token = (await Subscribe("criteria", 1, "4")).Token;
            List<JsonNode> all = await SearchAll(Query());

            List<JsonNode> civil = await SearchAll(Query(categories: "4"));
            Assert.InRange(civil.Count, 1, all.Count - 1);
            foreach (JsonNode row in civil)
            {
                Assert.Contains(4, Ids((await Detail(row, token))["IndustryTypeID"]));
            }
            Assert.Equal(all.Count, (await SearchAll(Query(categories: "1,4"))).Count);

            List<JsonNode> anyWord = await SearchAll(Query(keywords: "water supply", keywordType: 1));
            List<JsonNode> everyWord = await SearchAll(Query(keywords: "water supply", keywordType: 0));
            List<JsonNode> phrase = await SearchAll(Query(keywords: "Water Treatment", keywordType: 2));
            Assert.NotEmpty(everyWord);
            Assert.True(anyWord.Count > everyWord.Count);
            Assert.All(everyWord, r => Assert.True(Text(r).Contains("water") && Text(r).Contains("supply")));
            Assert.NotEmpty(phrase);
            Assert.All(phrase, r => Assert.Contains("water treatment", Text(r)));

            DateTime now = DateTime.Now;
            List<JsonNode> open = await SearchAll(Query(status: "open tenders"));
            List<JsonNode> closed = await SearchAll(Query(status: "Closed"));
            List<JsonNode> fresh = await SearchAll(Query(status: "New"));
            Assert.Equal(all.Count, open.Count + closed.Count);
            Assert.All(open, r => Assert.True((bool)r["GotClosingDate"] || Date(r, "ClosingDate") >= now));
            Assert.All(closed, r => Assert.True(!(bool)r["GotClosingDate"] && Date(r, "ClosingDate") < now));
            Assert.NotEmpty(fresh);
            Assert.All(fresh, r => Assert.Contains(open, o => (int)o["ID"] == (int)r["ID"]));
            Assert.All(fresh, r => Assert.True(now - Date(r, "CapturedDate") <= TimeSpan.FromHours(48)));

            List<JsonNode> week = await SearchAll(Query(days: 7));
            Assert.InRange(week.Count, 1, all.Count - 1);
            Assert.All(week, r => Assert.True(Date(r, "CapturedDate") >= DateTime.Today.AddDays(-7)));

            JsonNode first = all[0];
            Assert.Equal(new[] { (int)first["ID"] }, (await SearchAll(Query(tenderId: (int)first["ID"]))).Select(r => (int)r["ID"]));
            string contract = (string)first["ContractNumber"];
            Assert.All(await SearchAll(Query(contractNumber: contract.ToLowerInvariant())), r => Assert.Equal(contract, (string)r["ContractNumber"]));
            List<JsonNode> municipal = await SearchAll(Query(client: "MUNICIPALITY"));
            Assert.NotEmpty(municipal);
            foreach (JsonNode row in municipal)
            {
                Assert.Contains("municipality", ((string)(await Detail(row, token))["ContactCompany"]).ToLowerInvariant());
            }
        }

        [Fact]
        public async Task Filter_SplitsBySiteInspectionAndCidbAndOrders()
        {
            string token = (await Subscribe("filters", 1, "4")).Token;
            List<JsonNode> all = await SearchAll(Query(), "tenders/filter");

            List<JsonNode> inspected = await SearchAll(Query(siteInspection: 2), "tenders/filter");
            List<JsonNode> notInspected = await SearchAll(Query(siteInspection: 3), "tenders/filter");
            Assert.NotEmpty(inspected);
            Assert.Equal(all.Count, inspected.Count + notInspected.Count);
            foreach (JsonNode row in notInspected)
            {
                JsonNode detail = await Detail(row, token);
                Assert.True((bool)detail["NoSiteInspectionDate"]);
                Assert.Equal("No Details", (string)detail["SiteInspection"]);
            }

            List<JsonNode> graded = await SearchAll(Query(cidb: 2), "tenders/filter");
            List<JsonNode> ungraded = await SearchAll(Query(cidb: 3), "tenders/filter");
            Assert.NotEmpty(graded);
            Assert.Equal(all.Count, graded.Count + ungraded.Count);
            Assert.All(graded, r => Assert.NotEqual("", (string)r["CIDB"]));
            Assert.All(ungraded, r => Assert.Equal("", (string)r["CIDB"]));

            List<DateTime> byClosing = (await SearchAll(Query(orderBy: 3), "tenders/filter")).Select(r => Date(r, "ClosingDate")).ToList();
            Assert.Equal(byClosing.OrderBy(d => d), byClosing);
            List<DateTime> byCapture = all.Select(r => Date(r, "CapturedDate")).ToList();
            Assert.Equal(byCapture.OrderByDescending(d => d), byCapture);
        }

        [Fact]
        public async Task Stats_EqualTheCountsOfTheStatTileSearches()
        {
            var users = new[]
            {
                await Subscribe("statsa", 1, "4,9,15"),
                await Subscribe("statsafrica", 3, "4,6,10", "122"),
                await Subscribe("statsall", 4, "4,8,11,17")
            };
            await Post("subscribers/savesettings", new { Categories = "3, 6,15", Regions = "3452, 3458", Keywords = "", SearchProfiles = "" }, users[0].Token);

            foreach ((string token, _, _) in users)
            {
                JsonNode stats = await Post("tenders/stats", new { }, token);
                JsonNode settings = await Post("subscribers/settings", new { }, token);
                List<int> countries = settings["Countries"].AsArray().Select(c => (int)c).ToList();
                Assert.Equal((string)settings["Categories"], (string)stats["Categories"]);
                int total = 0;
                foreach (string tile in new[] { "New", "Open", "Closed" })
                {
                    // Built as the Home stat tile builds it, with no user ids.
                    var search = new
                    {
                        Scope = (int)settings["SubscriptionPackageTypeID"] <= 2 || countries.SequenceEqual(new[] { 209 }) ? "south-africa" : "africa",
                        Regions = (string)settings["Regions"],
                        Categories = (string)settings["Categories"],
                        Keywords = "",
                        KeywordType = 0,
                        TenderStatus = tile,
                        Days = 30,
                        ContractNumber = "",
                        Client = "",
                        TenderID = 0,
                        Countries = string.Join(",", countries),
                        Page = 1
                    };
                    int found = (int)(await Post("tenders/search", search))["TotalRecords"];
                    Assert.Equal(found, (int)stats[tile]);
                    total += found;
                }
                Assert.True(total > 0);
            }
        }

        [Fact]
        public async Task Calendar_GroupsTheUsersTendersByMidnightOfTheirDate()
        {
            string token = (await Subscribe("calendar", 1, "3,4,6")).Token;
            JsonNode outside = (await SearchAll(Query(categories: "14"))).First(r => !(bool)r["GotClosingDate"]);
            await Post("tenderBox/add", new { TenderID = (int)outside["ID"] }, token);

            foreach ((string type, string dateField, string noDateField) in new[]
            {
                ("Closing Date", "ClosingDate", "NoClosingDate"),
                ("Site Inspection Date", "SiteInspectionDate", "NoSiteInspectionDate")
            })
            {
                JsonArray days = (await Post("tendercalendar/display", new { Type = type, Page = 1 }, token))["TenderCalendarDays"].AsArray();
                Assert.NotEmpty(days);
                List<DateTime> dates = days.Select(d => Date(d, "Date")).ToList();
                Assert.All(dates, d => Assert.Equal(TimeSpan.Zero, d.TimeOfDay));
                Assert.Equal(dates.Distinct().OrderBy(d => d), dates);
                foreach (JsonNode day in days)
                {
                    string ids = (string)day["TenderIds"];
                    List<JsonNode> listed = (await Post("tendercalendar/tenders", new { Type = ids, Page = 1 }, token))["Tenders"].AsArray().ToList();
                    Assert.Equal(Ids(day["TenderIds"]).OrderBy(i => i), listed.Select(r => (int)r["ID"]).OrderBy(i => i));
                    foreach (JsonNode row in listed)
                    {
                        JsonNode detail = await Detail(row, token);
                        Assert.False((bool)detail[noDateField]);
                        Assert.Equal(Date(day, "Date"), Date(detail, dateField).Date);
                        Assert.True(Ids(detail["IndustryTypeID"]).Intersect(new[] { 3, 4, 6 }).Any() || (bool)row["IsInTenderBox"]);
                    }
                }
            }
            Assert.Contains(Date(outside, "ClosingDate").Date, (await Post("tendercalendar/display", new { Type = "Closing Date", Page = 1 }, token))["TenderCalendarDays"].AsArray().Select(d => Date(d, "Date")));

            List<JsonNode> undated = (await Post("tendercalendar/tenders", new { Type = "No Closing Date", Page = 1 }, token))["Tenders"].AsArray().ToList();
            Assert.NotEmpty(undated);
            Assert.All(undated, r => Assert.True((bool)r["GotClosingDate"]));
        }

        [Fact]
        public async Task TenderBox_AddsATenderOnceAndDeletesIt()
        {
            string token = (await Subscribe("boxer", 1, "4")).Token;
            int id = (int)(await SearchAll(Query()))[3]["ID"];

            Assert.Equal(200, (int)(await Post("tenderBox/add", new { TenderID = id }, token))["Code"]);
            Assert.Equal(203, (int)(await Post("tenderBox/add", new { TenderID = id }, token))["Code"]);
            JsonNode box = await Post("tenderBox/display", new { Page = 1 }, token);
            Assert.Equal(1, (int)box["TotalRecords"]);
            Assert.True((bool)box["Tenders"][0]["IsInTenderBox"]);
            Assert.True((bool)(await SearchAll(Query(tenderId: id), token: token))[0]["IsInTenderBox"]);

            Assert.Equal(200, (int)(await Post("tenderBox/delete", new { TenderID = id }, token))["Code"]);
            Assert.Equal(203, (int)(await Post("tenderBox/delete", new { TenderID = id }, token))["Code"]);
            Assert.Equal(0, (int)(await Post("tenderBox/display", new { Page = 1 }, token))["TotalRecords"]);
            Assert.False((bool)(await SearchAll(Query(tenderId: id), token: token))[0]["IsInTenderBox"]);
        }

        [Fact]
        public async Task Login_RefusesAWrongPasswordAndTokensTheServerDidNotIssue()
        {
            await Subscribe("Lindiwe", 1, "4");

            JsonNode wrong = await Post("authentication/login", new { Username = "lindiwe", Password = "not-it", DeviceToken = "" });
            Assert.Equal(203, (int)wrong["Code"]);
            Assert.True(string.IsNullOrEmpty((string)wrong["Token"]));
            JsonNode right = await Post("authentication/login", new { Username = "LINDIWE", Password = "Secret-1", DeviceToken = "" });
            Assert.Equal(200, (int)right["Code"]);
            Assert.False((bool)right["IsActive"]);

            Assert.Equal(200, (int)(await Post("tenders/stats", new { }, (string)right["Token"]))["Code"]);
            foreach (string path in new[] { "tenders/stats", "tenders/search" })
            {
                using var request = new HttpRequestMessage(HttpMethod.Post, server.BaseUrl + path) { Content = JsonContent.Create(new { Page = 1 }, options: Pascal) };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)right["Token"] + "0");
                using HttpResponseMessage response = await Client.SendAsync(request);
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            }
        }

        [Fact]
        public async Task Payment_GatewayDeclinesAndOnlyTheStoreMarksPaid()
        {
            (string token, int userId, int aluid) = await Subscribe("payer", 2, "4");

            Assert.Equal(203, (int)(await Post("billing/InitiatePayment", new { UserID = userId, ALUID = aluid, Token = "forged", AppVersion = "" }, token))["Code"]);
            JsonNode payment = await Post("billing/InitiatePayment", new { UserID = userId, ALUID = aluid, Token = token, AppVersion = "" }, token);
            Assert.Equal(200, (int)payment["Code"]);

            using HttpResponseMessage page = await Client.GetAsync((string)payment["URL"]);
            string landed = page.RequestMessage.RequestUri.ToString().ToLowerInvariant();
            Assert.Contains("declined", landed);
            Assert.DoesNotContain("approved", landed);
            Assert.Contains("R8880", await page.Content.ReadAsStringAsync());

            var login = new { Username = "payer", Password = "Secret-1", DeviceToken = "" };
            Assert.False((bool)(await Post("authentication/login", login))["IsActive"]);
            Assert.True(server.Store.MarkPaid("PAYER"));
            Assert.True((bool)(await Post("authentication/login", login))["IsActive"]);
        }

        private async Task<(string Token, int UserID, int ALUID)> Subscribe(string username, int package, string categories, string country = "")
        {
            var registration = new
            {
                Subscriber = new
                {
                    UserName = username,
                    Password = "Secret-1",
                    FirstName = "Test",
                    LastName = "Subscriber",
                    Email = username + "@mail.example",
                    Cell = "0825550100",
                    PostalAddress = "PO Box 1",
                    CompanyName = "Builders",
                    SubscriptionPackageTypeId = package,
                    IndustryTypes = categories,
                    KeyWords = "",
                    Regions = country,
                    RegionsCountry = country
                },
                DeviceToken = ""
            };
            JsonNode reply = await Post("subscribers/subscribe", registration);
            Assert.Equal(200, (int)reply["Code"]);
            return ((string)reply["Token"], (int)reply["UserID"], (int)reply["ALUID"]);
        }

        private async Task<JsonNode> Post(string path, object body, string token = null)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, server.BaseUrl + path) { Content = JsonContent.Create(body, body.GetType(), options: Pascal) };
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            using HttpResponseMessage response = await Client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return JsonNode.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Every row of a search or filter, page by page; each page holds at most ten distinct
        /// rows and together they make up TotalRecords.
        /// </summary>
        private async Task<List<JsonNode>> SearchAll(Dictionary<string, object> query, string path = "tenders/search", string token = null)
        {
            var rows = new List<JsonNode>();
            int total;
            int page = 0;
            do
            {
                query["Page"] = ++page;
                JsonNode reply = await Post(path, query, token);
                Assert.Equal(200, (int)reply["Code"]);
                total = (int)reply["TotalRecords"];
                JsonArray tenders = reply["Tenders"].AsArray();
                Assert.Equal(Math.Min(10, total - rows.Count), tenders.Count);
                rows.AddRange(tenders);
            }
            while (rows.Count < total);
            Assert.Equal(rows.Count, rows.Select(r => (int)r["ID"]).Distinct().Count());
            return rows;
        }

        private static Dictionary<string, object> Query(string scope = "africa", string regions = "", string countries = "", string categories = "",
            string keywords = "", int keywordType = 0, string status = "All Tenders", int days = 0, string contractNumber = "", string client = "",
            int tenderId = 0, int siteInspection = 1, int cidb = 1, int orderBy = 1)
        {
            return new Dictionary<string, object>
            {
                ["Scope"] = scope, ["Regions"] = regions, ["Countries"] = countries, ["Categories"] = categories, ["Keywords"] = keywords,
                ["KeywordType"] = keywordType, ["TenderStatus"] = status, ["Days"] = days, ["ContractNumber"] = contractNumber,
                ["Client"] = client, ["TenderID"] = tenderId, ["SiteInspection"] = siteInspection, ["CIDBGrading"] = cidb,
                ["OrderBy"] = orderBy, ["UserID"] = 0, ["ALUID"] = 0
            };
        }

        private async Task<JsonNode> Detail(JsonNode row, string token)
        {
            JsonNode reply = await Post("tenders/tenderdetails", new { TenderID = (int)row["ID"] }, token);
            Assert.Equal(200, (int)reply["Code"]);
            return reply["Tender"];
        }

        private static List<int> Ids(JsonNode csv) => ((string)csv).Split(',').Select(int.Parse).ToList();

        private static DateTime Date(JsonNode node, string field) => node[field].GetValue<DateTime>();

        private static string Text(JsonNode row) => ((string)row["Description"] + " " + (string)row["ContractNumber"]).ToLowerInvariant();
    }
}
