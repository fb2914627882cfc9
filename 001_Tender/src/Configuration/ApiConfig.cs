namespace Tender.Configuration
{
    /// <summary>
    /// Settings of the back end the app talks to.
    /// </summary>
    public static class ApiConfig
    {
        /// <summary>
        /// Base address of the REST API; request paths are appended to it.
        /// </summary>
        public static string BaseUrl { get; set; } = "http://localhost:5080/api/";
    }
}
