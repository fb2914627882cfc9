using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using TenderApi;
using Xunit;

namespace Tender.Tests
{
    /// <summary>
    /// The back-end stand-in started in this process on a free loopback port, for use as an xunit
    /// class or collection fixture. Each instance has its own empty store.
    /// </summary>
    public sealed class ApiServer : IAsyncLifetime
    {
        private WebApplication app;

        /// <summary>
        /// The API base URL, ending in "/api/", e.g. "http://127.0.0.1:41234/api/".
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// The server's store; MarkPaid is the only way to make a subscriber paid.
        /// </summary>
        public TenderStore Store { get; private set; }

        public async Task InitializeAsync()
        {
            app = Program.CreateApp(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" });
            await app.StartAsync();
            BaseUrl = app.Urls.First().TrimEnd('/') + "/api/";
            Store = app.Services.GetRequiredService<TenderStore>();
        }

        public async Task DisposeAsync()
        {
            await app.DisposeAsync();
        }
    }
}
