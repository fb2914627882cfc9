using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Tender.Model.Request;
using TextPlatform;
using Xunit;

namespace Tender.Tests
{
    /// <summary>
    /// The app's tests share one phone and one back end, and run one at a time.
    /// </summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<ApiServer>
    {
    }

    /// <summary>
    /// A user's hands on the phone stand-in: the app started as its program starts it, against the
    /// back end started in this process, used through the elements' texts.
    /// </summary>
    public static class AppUser
    {
        /// <summary>
        /// A fresh install: no stored values, then the app's start.
        /// </summary>
        public static string Start(ApiServer api)
        {
            Environment.SetEnvironmentVariable("TENDER_API_URL", api.BaseUrl);
            Xamarin.Essentials.Preferences.Clear();
            Phone.Init();
            return Phone.Start();
        }

        public static string Tap(string text)
        {
            return Phone.Run("tap " + Phone.NumberOf(text));
        }

        /// <summary>
        /// Taps the button with this text (a tab or link of the same text may come first).
        /// </summary>
        public static string Press(string button)
        {
            var number = Regex.Match(Phone.Screen(), @"\[(\d+)\] Button """ + Regex.Escape(button) + @"""").Groups[1].Value;
            return Phone.Run("tap " + number);
        }

        public static string Type(string field, string text)
        {
            return Phone.Run("type " + Phone.NumberOf(field) + " " + text);
        }

        /// <summary>
        /// A subscriber registered through the back end, marked paid by the test's own call.
        /// </summary>
        public static async Task Subscriber(ApiServer api, string username, bool paid)
        {
            var body = new RootRegistrationRequest
            {
                Subscriber = new RegistrationRequest
                {
                    UserName = username, Password = "Secret1!", FirstName = "Thandi", LastName = "Mokoena",
                    Email = username + "@mail.example", Telephone = "0110000000", Cell = "0820000000",
                    PostalAddress = "1 Main Road", PostalCode = "2000", CompanyName = "Mokoena Works",
                    VarNumberOrIDNumber = "123", SubscriptionPackageTypeId = 1, IndustryTypes = "3,4",
                    Regions = "3452", RegionsCountry = "209", KeyWords = "road"
                }
            };
            await Post(api, "subscribers/subscribe", body);
            if (paid)
            {
                Assert.True(api.Store.MarkPaid(username));
            }
        }

        /// <summary>
        /// Posts a body straight to the back end, as the app would, and expects Code 200.
        /// </summary>
        public static async Task Post(ApiServer api, string path, object body)
        {
            using (var client = new HttpClient())
            {
                var reply = await client.PostAsync(api.BaseUrl + path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                Assert.Contains("\"Code\":200", await reply.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Logs in from the login screen.
        /// </summary>
        public static string LogIn(string username, string password = "Secret1!")
        {
            Type("Username", username);
            Type("Password", password);
            return Press("Login");
        }

        /// <summary>
        /// A fresh start, a paid subscriber of this name, logged in on the dashboard.
        /// </summary>
        public static async Task<string> PaidUser(ApiServer api, string username)
        {
            Start(api);
            await Subscriber(api, username, paid: true);
            var home = LogIn(username);
            Assert.Contains("== HomeScreen", home);
            return home;
        }
    }
}
