// Stands in for the Android WebView and Xamarin.Forms' WebViewRenderer: loads the page, follows
// redirects and raises Navigating and Navigated for each address.
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;

namespace TextPlatform
{
    /// <summary>
    /// Loads what web views show and keeps, per web view, the address and the page's title.
    /// </summary>
    public static class WebViewLoader
    {
        private const int MaxRedirects = 10;
        private static readonly ConditionalWeakTable<WebView, State> States = new ConditionalWeakTable<WebView, State>();
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            CookieContainer = new CookieContainer(),
        })
        {
            Timeout = TimeSpan.FromSeconds(15),
        };

        private static int loading;

        /// <summary>
        /// The number of web view loads in flight.
        /// </summary>
        public static int Loading => Volatile.Read(ref loading);

        /// <summary>
        /// Starts loading the web view's source when it changed since the last load; true when it did.
        /// </summary>
        public static bool Ensure(WebView webView)
        {
            var state = States.GetOrCreateValue(webView);
            if (ReferenceEquals(state.Source, webView.Source))
            {
                return false;
            }

            state.Source = webView.Source;
            state.Address = null;
            state.Shown = null;
            switch (webView.Source)
            {
                case UrlWebViewSource url:
                    Load(webView, state, url);
                    break;
                case HtmlWebViewSource html:
                    state.Address = "(html)";
                    state.Shown = Title(html.Html) ?? Brief(html.Html);
                    break;
            }

            return true;
        }

        /// <summary>
        /// What the screen shows for a web view: its address and the page's title, or why it failed.
        /// </summary>
        public static string Describe(WebView webView)
        {
            if (!States.TryGetValue(webView, out var state) || state.Source == null)
            {
                return "(blank)";
            }

            return (state.Address ?? "(no address)") + (state.Shown == null ? string.Empty : " - " + state.Shown);
        }

        private static async void Load(WebView webView, State state, UrlWebViewSource source)
        {
            Interlocked.Increment(ref loading);
            try
            {
                var address = source.Url;
                for (var hop = 0; hop <= MaxRedirects && address != null; hop++)
                {
                    if (!ReferenceEquals(state.Source, source) || !Phone.IsAttached(webView))
                    {
                        return;
                    }

                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, address);
                    webView.SendNavigating(navigating);
                    if (navigating.Cancel)
                    {
                        state.Shown = "navigation to " + address + " cancelled by the app";
                        return;
                    }

                    state.Address = address;
                    state.Shown = "loading";
                    string next = null;
                    WebNavigationResult result;
                    try
                    {
                        // Only absolute http and https addresses load in this stub, and any other
                        // kind of address is reported as a failed navigation. The Android WebView
                        // also opens other schemes, such as file, data and about addresses.
                        if (!Uri.TryCreate(address, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                        {
                            throw new HttpRequestException("the web view cannot open this address");
                        }

                        using (var response = await Http.GetAsync(uri))
                        {
                            var code = (int)response.StatusCode;
                            if (code >= 300 && code < 400 && response.Headers.Location != null)
                            {
                                next = new Uri(uri, response.Headers.Location).ToString();
                                state.Shown = "redirect " + code;
                            }
                            else
                            {
                                // The body is only read as text so that its title can be shown.
                                // The Android WebView instead renders the page, runs its
                                // JavaScript and loads the images, styles and scripts it refers
                                // to.
                                var body = await response.Content.ReadAsStringAsync();
                                var title = Title(body) ?? "(no title)";
                                state.Shown = code >= 400 ? "HTTP " + code + " " + title : title;
                            }
                        }

                        result = WebNavigationResult.Success;
                    }
                    catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException || e is UriFormatException)
                    {
                        state.Shown = "cannot be reached: " + e.Message;
                        result = WebNavigationResult.Failure;
                    }

                    if (!ReferenceEquals(state.Source, source))
                    {
                        return;
                    }

                    webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address, result));
                    address = next;
                }
            }
            finally
            {
                Interlocked.Decrement(ref loading);
            }
        }

        private static string Title(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return null;
            }

            var match = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return match.Success ? "\"" + WebUtility.HtmlDecode(match.Groups[1].Value).Trim() + "\"" : null;
        }

        private static string Brief(string html)
        {
            var text = Regex.Replace(html ?? string.Empty, "<[^>]*>", " ");
            text = Regex.Replace(WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
            return text.Length > 80 ? text.Substring(0, 80) + "..." : text;
        }

        private sealed class State
        {
            public WebViewSource Source { get; set; }

            public string Address { get; set; }

            public string Shown { get; set; }
        }
    }
}
