/*
 * Checks the app's start and that every concrete page type can be constructed by reflection. Also
 * covers how HttpClientService handles a failed call and a session the server rejects, the page
 * count of list view models, and typed reads from LocalStorage. The back end comes from the shared
 * "App" collection, and the test that points ApiConfig.BaseUrl elsewhere sets it back to that back
 * end before going on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Tender.Common;
using Tender.Configuration;
using Tender.Model.Request;
using Tender.Model.Response;
using Tender.ViewModels;
using TextPlatform;
using Xamarin.Forms;
using Xunit;

namespace Tender.Tests
{
    /// <summary>
    /// The app's start, its pages and the rules that every screen rests on.
    /// </summary>
    [Collection("App")]
    public class AppTests
    {
        private readonly ApiServer api;

        public AppTests(ApiServer api)
        {
            this.api = api;
        }

        [Fact]
        public void Start_OpensOnTheLoginScreen()
        {
            var screen = AppUser.Start(api);

            Assert.Contains("LoginScreen", screen);
            Assert.Contains("Forgot Password", screen, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void EveryPage_LoadsItsXamlWithTheApplicationResources()
        {
            AppUser.Start(api);
            var pages = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructors().Length > 0)
                .ToList();
            var failed = new List<string>();
            Phone.Invoke(() =>
            {
                foreach (var type in pages)
                {
                    // Uses the constructor with the fewest parameters and fills each parameter
                    // with Argument's placeholder value.
                    var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
                    try
                    {
                        ctor.Invoke(ctor.GetParameters().Select(p => Argument(p.ParameterType)).ToArray());
                    }
                    catch (TargetInvocationException e)
                    {
                        // Reflection wraps a constructor's exception in TargetInvocationException.
                        // Collecting the inner messages reports every failing page together
                        // instead of stopping at the first.
                        failed.Add(type.Name + ": " + e.InnerException.Message);
                    }
                }
            });

            // Guards against the type scan finding no pages, which would let the empty-failures
            // check pass with nothing tested.
            Assert.True(pages.Count > 30);
            Assert.Empty(failed);
        }

        [Fact]
        public async Task HttpClientService_GivesNullWhenTheCallFails_AndShowsTheSessionExpiryOnce()
        {
            AppUser.Start(api);
            // An address where the call cannot succeed: the service returns null instead of
            // throwing. The real back end is restored right after.
            ApiConfig.BaseUrl = "http://127.0.0.1:9/api/";
            Assert.Null(await new HttpClientService<Baseclass>().PostAPIAsync("tenders/stats", new CommonRequestClass()));
            ApiConfig.BaseUrl = api.BaseUrl;

            LocalStorage.AddValue("AccessToken", "not-issued");
            LocalStorage.AddValue("FirstName", "Thandi");
            Baseclass first = null, second = null;
            // Both calls run in one Phone.Invoke, and the unissued token is stored again between
            // them, so both calls are rejected by the server.
            Phone.Invoke(async () =>
            {
                first = await new HttpClientService<Baseclass>().PostAPIAsync("tenders/stats", new CommonRequestClass());
                LocalStorage.AddValue("AccessToken", "not-issued");
                second = await new HttpClientService<Baseclass>().PostAPIAsync("tenders/stats", new CommonRequestClass());
            });
            // Waits for the asynchronous calls and the navigation they cause to finish before the
            // screen is read.
            Phone.WaitIdle();

            Assert.Null(first);
            Assert.Null(second);
            Assert.Equal(string.Empty, LocalStorage.GetValue("FirstName", string.Empty));
            var screen = Phone.Screen();
            Assert.Contains("Login Session has been expired", screen);
            Assert.Contains("LoginScreen", screen);
            screen = Phone.Run("ok");
            // One "ok" leaves no expiry dialog behind, which shows that the two rejected calls
            // produced a single message.
            Assert.DoesNotContain("Login Session has been expired", screen);
        }

        [Fact]
        public void TotalPages_CountsWholePagesOfTenRows()
        {
            // Partial pages count as whole pages: 0 rows give 0 pages, 10 rows give 1 page, and 21
            // rows give 3 pages.
            Assert.Equal(0, new ViewModelBase { TotalRecords = 0 }.TotalPages);
            Assert.Equal(1, new ViewModelBase { TotalRecords = 10 }.TotalPages);
            Assert.Equal(3, new ViewModelBase { TotalRecords = 21 }.TotalPages);
        }

        [Fact]
        public void GetValue_ReadsTheStoredValueAsTheDefaultsType()
        {
            // Clears values left by earlier tests, so unset keys really fall back to their
            // defaults.
            Xamarin.Essentials.Preferences.Clear();
            LocalStorage.AddValue("UserId", 1001);
            LocalStorage.AddValue("AccessToken", "abc");

            Assert.Equal(1001, LocalStorage.GetValue("UserId", 0));
            Assert.Equal("abc", LocalStorage.GetValue("AccessToken", string.Empty));
            Assert.Equal(0, LocalStorage.GetValue("ALUID", 0));
            Assert.False(LocalStorage.GetValue("IsActive", false));
            LocalStorage.AddValue("Stamp", 5L);
            Assert.Equal(5L, LocalStorage.GetValue("Stamp", 0L));
        }

        /// <summary>
        /// Placeholder for a constructor parameter: an empty string, today's date, the zero value
        /// of other value types, or a new instance of a class with a parameterless constructor. Any
        /// other class gets null.
        /// </summary>
        private static object Argument(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Today;
            }
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }
    }
}
