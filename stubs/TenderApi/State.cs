// Stands in for the app's back end: the tenders and the per-subscriber state it keeps in memory.

using System.Text.Json.Serialization;

namespace TenderApi
{
    /// <summary>
    /// A tender as the details page reads it. A missing closing or site-inspection date is sent
    /// as <see cref="TenderStore.NoDate"/> with the matching No...Date flag set.
    /// </summary>
    public class TenderDetail
    {
        public int TenderID { get; set; }
        public string TenderIDE { get; set; }
        public string CountryID { get; set; }
        public string RegionID { get; set; }
        public string ContractNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string QualifyingCriteria { get; set; }
        public string CIDBGrading { get; set; }
        public string IndustryTypeID { get; set; }
        public string SiteInspection { get; set; }
        public string SiteInspectionURL { get; set; }
        public DateTime ClosingDate { get; set; }
        public bool NoClosingDate { get; set; }
        public DateTime SiteInspectionDate { get; set; }
        public bool NoSiteInspectionDate { get; set; }
        public string ContactCompany { get; set; }
        public string DocumentCollection { get; set; }
        public string TenderDeposit { get; set; }
        public string DeliveryPoint { get; set; }
        public string TenderSource { get; set; }
        public DateTime PublishedDate { get; set; }
        public DateTime CapturedDate { get; set; }
        public string Name1 { get; set; }
        public string Phone1 { get; set; }
        public string Fax1 { get; set; }
        public string Email1 { get; set; }
        public string Name2 { get; set; }
        public string Phone2 { get; set; }
        public string Fax2 { get; set; }
        public string Email2 { get; set; }
        public string ContractValue { get; set; }
        public string Notes { get; set; }
        public int ViewedCount { get; set; }

        /// <summary>
        /// A copy to send, so a reply never shares the stored object.
        /// </summary>
        public TenderDetail Copy() => (TenderDetail)MemberwiseClone();
    }

    /// <summary>
    /// A tender as the data file writes it: its dates are days relative to the day the server
    /// starts, and a null closing or site-inspection day means the tender has none.
    /// </summary>
    public class TenderEntry : TenderDetail
    {
        public int CapturedDaysAgo { get; set; }
        public int? ClosingInDays { get; set; }
        public int? SiteInspectionInDays { get; set; }

        [JsonIgnore]
        public List<int> Countries { get; set; }

        [JsonIgnore]
        public List<int> Regions { get; set; }

        [JsonIgnore]
        public List<int> Categories { get; set; }
    }

    /// <summary>
    /// One subscriber with their single login (ALUID), package, preferences and lists.
    /// </summary>
    internal class Subscriber
    {
        public int UserID { get; set; }
        public int ALUID { get; set; }
        public string Username { get; set; }
        public byte[] PasswordSalt { get; set; }
        public byte[] PasswordHash { get; set; }
        public UserProfile Profile { get; set; }
        public int Package { get; set; }
        public bool IsPaid { get; set; }
        public List<int> Countries { get; set; } = new List<int>();
        public List<int> Regions { get; set; } = new List<int>();
        public List<int> Categories { get; set; } = new List<int>();
        public List<string> Keywords { get; set; } = new List<string>();
        public Preferences Settings { get; set; } = new Preferences();
        public List<SavedSearch> SearchProfiles { get; } = new List<SavedSearch>();
        public Dictionary<int, DateTime> TenderBox { get; } = new Dictionary<int, DateTime>();
        public Dictionary<int, DateTime> Viewed { get; } = new Dictionary<int, DateTime>();
        public HashSet<string> DeviceTokens { get; } = new HashSet<string>();
    }

    /// <summary>
    /// A named search profile: the criteria of a search form.
    /// </summary>
    internal class SavedSearch
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public SearchRequest Criteria { get; set; }
    }

    /// <summary>
    /// A payment order handed to the gateway page. Status is "pending" until the gateway declines
    /// it.
    /// </summary>
    internal class PaymentOrder
    {
        public string OrderToken { get; set; }
        public int UserID { get; set; }
        public int Package { get; set; }
        public int Amount { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// A mail the server would have sent.
    /// </summary>
    public record OutboxMail(string To, string Subject, string Body);
}
