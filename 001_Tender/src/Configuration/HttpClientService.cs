using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Tender.Common;
using Tender.Resources;
using Tender.View.Authentification;
using Xamarin.Forms;

namespace Tender.Configuration
{
    /// <summary>
    /// Posts a request as JSON to the API and reads the reply as T. A failed call gives null.
    /// </summary>
    public class HttpClientService<T> : IDisposable where T : class
    {
        private readonly HttpClient client;

        public HttpClientService() : this(string.Empty)
        {
        }

        /// <summary>
        /// The base address is the API setting unless another one is given.
        /// </summary>
        public HttpClientService(string baseUrl)
        {
            client = new HttpClient { BaseAddress = new Uri(string.IsNullOrEmpty(baseUrl) ? ApiConfig.BaseUrl : baseUrl) };
        }

        /// <summary>
        /// Sends the stored AccessToken as a Bearer header when there is one. On HTTP 401 the
        /// session-expired message is shown once, the stored values are cleared and the login
        /// screen is shown.
        /// </summary>
        public async Task<T> PostAPIAsync<TRequest>(string path, TRequest body)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, path)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
                };
                string token = LocalStorage.GetValue("AccessToken", string.Empty);
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        SessionExpired();
                        return null;
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        private static void SessionExpired()
        {
            if (CommonMethods.AutorizattionAlertShown)
            {
                return;
            }
            CommonMethods.AutorizattionAlertShown = true;
            CommonMethods.ClearUserValues();
            Device.BeginInvokeOnMainThread(() =>
            {
                AlertMessage.HideLoader();
                Application.Current.MainPage = new NavigationPage(new LoginScreen());
                AlertMessage.ShowOkAlert(Appresources.msg_SessionExpire, Appresources.lbl_message);
            });
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
