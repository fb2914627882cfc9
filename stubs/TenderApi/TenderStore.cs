// Stands in for the app's back end: subscribers, sessions, billing, preferences, profiles and
// the outbox of mails, all held in memory.

using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace TenderApi
{
    /// <summary>
    /// Everything the server knows. Each call takes the one lock, so requests never see half an
    /// update. A subscriber is paid only after <see cref="MarkPaid"/>, which no route calls.
    /// </summary>
    public partial class TenderStore
    {
        public const int PageSize = 10;

        private const string SupportAddress = "support@mailhost.example";

        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        // Package ids and prices as the app's registration offers them.
        private static readonly Dictionary<int, int> PackagePrices = new Dictionary<int, int>
        {
            { 1, 740 }, { 2, 8880 }, { 3, 1880 }, { 4, 22560 }, { 5, 440 }, { 6, 5280 }
        };

        private readonly object gate = new object();
        private readonly List<Subscriber> subscribers = new List<Subscriber>();
        private readonly Dictionary<string, Subscriber> sessions = new Dictionary<string, Subscriber>();
        private readonly Dictionary<string, PaymentOrder> orders = new Dictionary<string, PaymentOrder>();
        private readonly List<OutboxMail> outbox = new List<OutboxMail>();
        private int nextProfileId = 1;

        /// <summary>
        /// Reads the tenders from the data file, dating them from today.
        /// </summary>
        public TenderStore(string dataFile)
        {
            StartDay = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            tenders = JsonSerializer.Deserialize<List<TenderEntry>>(File.ReadAllText(dataFile), options);
            foreach (TenderEntry t in tenders)
            {
                Prepare(t);
            }
        }

        /// <summary>
        /// The day the server started; the data file's dates count from it.
        /// </summary>
        public DateTime StartDay { get; }

        /// <summary>
        /// Every mail the server would have sent, oldest first.
        /// </summary>
        public IReadOnlyList<OutboxMail> Outbox
        {
            get
            {
                lock (gate)
                {
                    return outbox.ToList();
                }
            }
        }

        /// <summary>
        /// Marks the subscriber's subscription paid, so their next login answers IsActive true.
        /// Returns false when no subscriber has that user name.
        /// </summary>
        public bool MarkPaid(string username)
        {
            lock (gate)
            {
                Subscriber user = ByUsername(username);
                if (user == null)
                {
                    return false;
                }
                user.IsPaid = true;
                return true;
            }
        }

        internal Subscriber BySession(string token)
        {
            lock (gate)
            {
                return token != null && sessions.TryGetValue(token, out Subscriber user) ? user : null;
            }
        }

        internal Subscriber ById(int userId, int aluid)
        {
            lock (gate)
            {
                return subscribers.FirstOrDefault(s => s.UserID == userId && s.ALUID == aluid);
            }
        }

        internal LoginReply Login(LoginRequest r)
        {
            lock (gate)
            {
                Subscriber user = ByUsername(r.Username);
                if (user == null || !PasswordMatches(user, r.Password))
                {
                    return new LoginReply { Code = 203, Message = "Invalid username or password" };
                }
                AddDevice(user, r.DeviceToken);
                return Session(user, "Login successful");
            }
        }

        internal Reply UsernameCheck(AccountLookupRequest r)
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(r.Username))
                {
                    return Reply.Refused("Please enter a username");
                }
                return ByUsername(r.Username) == null ? Reply.Ok("Username is available") : Reply.Refused("Username already exists");
            }
        }

        internal Reply EmailCheck(AccountLookupRequest r)
        {
            lock (gate)
            {
                if (!IsEmail(r.Email))
                {
                    return Reply.Refused("Please enter a valid e-mail address");
                }
                return ByEmail(r.Email) == null ? Reply.Ok("Email is available") : Reply.Refused("Email already registered");
            }
        }

        internal LoginReply Subscribe(SubscribeRequest r)
        {
            Registration s = r.Subscriber;
            if (s == null)
            {
                return new LoginReply { Code = 203, Message = "Subscriber details are missing" };
            }
            string missing = Missing(("Username", s.UserName), ("Password", s.Password), ("First name", s.FirstName),
                ("Last name", s.LastName), ("Company name", s.CompanyName), ("Cell", s.Cell), ("Postal address", s.PostalAddress));
            List<int> categories = Ids(s.IndustryTypes);
            string refusal = missing != null ? missing + " is required"
                : !IsEmail(s.Email) ? "Please enter a valid e-mail address"
                : categories.Count < 1 || categories.Count > 4 ? "Please choose between one and four categories"
                : !PackagePrices.ContainsKey(s.SubscriptionPackageTypeId) ? "Please choose a subscription package"
                : null;
            if (refusal != null)
            {
                return new LoginReply { Code = 203, Message = refusal };
            }

            lock (gate)
            {
                if (ByUsername(s.UserName) != null)
                {
                    return new LoginReply { Code = 203, Message = "Username already exists" };
                }
                if (ByEmail(s.Email) != null)
                {
                    return new LoginReply { Code = 203, Message = "Email already registered" };
                }
                var user = new Subscriber
                {
                    UserID = 1000 + subscribers.Count + 1,
                    ALUID = subscribers.Count + 1,
                    Username = s.UserName.Trim(),
                    Package = s.SubscriptionPackageTypeId,
                    Categories = categories,
                    Keywords = Words(s.KeyWords),
                    Regions = Ids(s.Regions).Where(IsRegion).ToList(),
                    // The South African packages cover South Africa only; the others cover the
                    // chosen country, or every country when none was chosen.
                    Countries = s.SubscriptionPackageTypeId <= 2 ? new List<int> { SouthAfrica } : Ids(s.RegionsCountry),
                    Settings = new Preferences { CategoryEmailSend = s.IndustryTypesDailyEmail, KeywordEmailSend = s.KeyWordsDailyEMail, SearchProfiles = "" },
                    Profile = new UserProfile
                    {
                        FirstName = s.FirstName, LastName = s.LastName, Email = s.Email, Telephone = s.Telephone, Cell = s.Cell,
                        PostalAddress = s.PostalAddress, PostalCode = s.PostalCode, CompanyName = s.CompanyName,
                        VarNumberOrIDNumber = s.VarNumberOrIDNumber, BD_SendAccountQueries = s.BD_SendAccountQueries,
                        BD_AccountsContactPerson = s.BD_AccountsContactPerson, BD_Telephone = s.BD_Telephone,
                        BD_EmailAddress = s.BD_EmailAddress
                    }
                };
                SetPassword(user, s.Password);
                AddDevice(user, r.DeviceToken);
                subscribers.Add(user);
                return Session(user, "Your profile has been created");
            }
        }

        internal Reply ForgotPassword(AccountLookupRequest r)
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(r.Username) && string.IsNullOrWhiteSpace(r.Email))
                {
                    return Reply.Refused("Please enter your username or e-mail");
                }
                Subscriber user = !string.IsNullOrWhiteSpace(r.Username) ? ByUsername(r.Username) : ByEmail(r.Email);
                if (user == null)
                {
                    return Reply.Refused("No account matches that username or e-mail");
                }
                outbox.Add(new OutboxMail(user.Profile.Email, "Password reset",
                    $"A password reset was asked for the account {user.Username}. Reply to this mail to choose a new password."));
                return Reply.Ok("Password reset instructions have been sent to your e-mail");
            }
        }

        internal Reply ChangePassword(Subscriber user, TextRequest r)
        {
            lock (gate)
            {
                if (!PasswordMatches(user, r.CurrentPassword))
                {
                    return Reply.Refused("Current password is incorrect");
                }
                if (string.IsNullOrEmpty(r.NewPassword))
                {
                    return Reply.Refused("Please enter a new password");
                }
                SetPassword(user, r.NewPassword);
                return Reply.Ok("Password changed successfully");
            }
        }

        internal Reply SaveDeviceToken(Subscriber user, TokenRequest r)
        {
            lock (gate)
            {
                AddDevice(user, r.DeviceToken);
                return Reply.Ok("Device token saved");
            }
        }

        /// <summary>
        /// Starts a payment when the body's token is a session of the user the body names.
        /// </summary>
        internal PaymentReply InitiatePayment(Subscriber user, TokenRequest r, string gatewayBase)
        {
            lock (gate)
            {
                if (BySession(r.Token) != user || user.UserID != r.UserID || user.ALUID != r.ALUID)
                {
                    return new PaymentReply { Code = 203, Message = "Invalid session" };
                }
                var order = new PaymentOrder
                {
                    OrderToken = Guid.NewGuid().ToString("N"),
                    UserID = user.UserID,
                    Package = user.Package,
                    Amount = PackagePrices[user.Package],
                    Status = "pending"
                };
                orders[order.OrderToken] = order;
                return new PaymentReply { Code = 200, Message = "Payment started", OrderToken = order.OrderToken, URL = gatewayBase + order.OrderToken };
            }
        }

        /// <summary>
        /// The gateway's answer to an order: it never approves one. Returns null for an unknown
        /// order.
        /// </summary>
        internal string DeclineOrder(string orderToken)
        {
            lock (gate)
            {
                if (!orders.TryGetValue(orderToken, out PaymentOrder order))
                {
                    return null;
                }
                order.Status = "declined";
                return order.Status;
            }
        }

        internal PaymentOrder Order(string orderToken)
        {
            lock (gate)
            {
                return orders.TryGetValue(orderToken, out PaymentOrder order) ? order : null;
            }
        }

        internal Preferences Settings(Subscriber user)
        {
            lock (gate)
            {
                Preferences p = user.Settings;
                return new Preferences
                {
                    Code = 200,
                    Message = "OK",
                    SubscriptionPackageTypeID = user.Package,
                    Categories = Csv(user.Categories),
                    Keywords = string.Join(",", user.Keywords),
                    Countries = user.Countries.ToList(),
                    Regions = Csv(user.Regions),
                    CategoryEmailSend = p.CategoryEmailSend,
                    CategoryEmailType = p.CategoryEmailType,
                    KeywordEmailSend = p.KeywordEmailSend,
                    KeywordEmailType = p.KeywordEmailType,
                    KeywordEmailWordType = p.KeywordEmailWordType,
                    SearchProfiles = p.SearchProfiles ?? "",
                    ReceiveKeywordPushNotifications = p.ReceiveKeywordPushNotifications,
                    ReceiveCategoryPushNotifications = p.ReceiveCategoryPushNotifications
                };
            }
        }

        internal Reply SaveSettings(Subscriber user, Preferences r)
        {
            lock (gate)
            {
                user.Categories = Ids(r.Categories);
                user.Regions = Ids(r.Regions).Where(IsRegion).ToList();
                user.Keywords = Words(r.Keywords);
                user.Settings = r;
                return Reply.Ok("Preferences saved");
            }
        }

        internal UserProfile Profile(Subscriber user)
        {
            lock (gate)
            {
                UserProfile p = user.Profile;
                return new UserProfile
                {
                    Code = 200, Message = "OK", UserID = user.UserID, ALUID = user.ALUID, Username = user.Username,
                    FirstName = p.FirstName ?? "", LastName = p.LastName ?? "", Email = p.Email ?? "", Telephone = p.Telephone ?? "",
                    Cell = p.Cell ?? "", PostalAddress = p.PostalAddress ?? "", PostalCode = p.PostalCode ?? "",
                    CompanyName = p.CompanyName ?? "", VarNumberOrIDNumber = p.VarNumberOrIDNumber ?? "",
                    BD_AccountsContactPerson = p.BD_AccountsContactPerson ?? "", BD_Telephone = p.BD_Telephone ?? "",
                    BD_EmailAddress = p.BD_EmailAddress ?? "", BD_SendAccountQueries = p.BD_SendAccountQueries
                };
            }
        }

        /// <summary>
        /// Stores the profile; the user name never changes.
        /// </summary>
        internal Reply SaveProfile(Subscriber user, UserProfile r)
        {
            string missing = Missing(("First name", r.FirstName), ("Last name", r.LastName), ("Company name", r.CompanyName),
                ("Cell", r.Cell), ("Postal address", r.PostalAddress));
            if (missing != null)
            {
                return Reply.Refused(missing + " is required");
            }
            if (!IsEmail(r.Email) || (!string.IsNullOrWhiteSpace(r.BD_EmailAddress) && !IsEmail(r.BD_EmailAddress)))
            {
                return Reply.Refused("Please enter a valid e-mail address");
            }
            lock (gate)
            {
                Subscriber owner = ByEmail(r.Email);
                if (owner != null && owner != user)
                {
                    return Reply.Refused("Email already registered");
                }
                r.Username = user.Username;
                user.Profile = r;
                return Reply.Ok("Profile updated successfully");
            }
        }

        internal Reply SaveSearchProfile(Subscriber user, SearchRequest r)
        {
            string name = r.ProfileName?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                return Reply.Refused("Please enter a profile name");
            }
            lock (gate)
            {
                if (user.SearchProfiles.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return Reply.Refused("A profile with this name already exists");
                }
                // Stored so the search form maps it back: status open, closed or all, and one
                // of the form's capture-day choices.
                r.TenderStatus = Status(r.TenderStatus);
                r.Days = new[] { 1, 4, 7, 14, 28, 90 }.FirstOrDefault(d => d >= r.Days && r.Days > 0, 90);
                user.SearchProfiles.Add(new SavedSearch { ID = nextProfileId++, Name = name, Criteria = r });
                return Reply.Ok("Search profile saved");
            }
        }

        internal ProfileListReply SearchProfiles(Subscriber user)
        {
            lock (gate)
            {
                List<ProfileName> names = user.SearchProfiles.Select(p => new ProfileName { ID = p.ID, Name = p.Name }).ToList();
                return new ProfileListReply { Code = 200, Message = names.Count == 0 ? "No saved profiles" : "OK", SearchProfiles = names };
            }
        }

        internal ProfileDataReply SearchProfile(Subscriber user, TextRequest r)
        {
            lock (gate)
            {
                SearchRequest c = user.SearchProfiles.FirstOrDefault(p => p.ID == r.ProfileID)?.Criteria;
                if (c == null)
                {
                    return new ProfileDataReply { Code = 203, Message = "Profile not found" };
                }
                return new ProfileDataReply
                {
                    Code = 200, Message = "OK", Scope = c.Scope ?? "", Regions = c.Regions ?? "", Countries = c.Countries ?? "",
                    Categories = c.Categories ?? "", Keywords = c.Keywords ?? "", KeywordType = c.KeywordType,
                    TenderStatus = c.TenderStatus, Days = c.Days, ContractNumber = c.ContractNumber ?? "",
                    Client = c.Client ?? "", TenderID = c.TenderID
                };
            }
        }

        internal Reply Support(Subscriber user, TextRequest r)
        {
            if (string.IsNullOrWhiteSpace(r.Message))
            {
                return Reply.Refused("Please enter query");
            }
            lock (gate)
            {
                outbox.Add(new OutboxMail(SupportAddress, $"Support query from {user.Username} (No: {user.UserID})", r.Message.Trim()));
                return Reply.Ok("Your query has been sent to support");
            }
        }

        private LoginReply Session(Subscriber user, string message)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            sessions[token] = user;
            return new LoginReply
            {
                Code = 200,
                Message = message,
                Token = token,
                UserID = user.UserID,
                ALUID = user.ALUID,
                FirstName = user.Profile.FirstName,
                IsActive = user.IsPaid
            };
        }

        private Subscriber ByUsername(string username)
        {
            string name = username?.Trim();
            return subscribers.FirstOrDefault(s => string.Equals(s.Username, name, StringComparison.OrdinalIgnoreCase));
        }

        private Subscriber ByEmail(string email)
        {
            string address = email?.Trim();
            return subscribers.FirstOrDefault(s => string.Equals(s.Profile.Email?.Trim(), address, StringComparison.OrdinalIgnoreCase));
        }

        private static void AddDevice(Subscriber user, string deviceToken)
        {
            if (!string.IsNullOrWhiteSpace(deviceToken) && deviceToken != "0")
            {
                user.DeviceTokens.Add(deviceToken);
            }
        }

        private static void SetPassword(Subscriber user, string password)
        {
            user.PasswordSalt = RandomNumberGenerator.GetBytes(16);
            user.PasswordHash = Hash(password, user.PasswordSalt);
        }

        private static bool PasswordMatches(Subscriber user, string password)
        {
            return password != null && CryptographicOperations.FixedTimeEquals(user.PasswordHash, Hash(password, user.PasswordSalt));
        }

        private static byte[] Hash(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA256, 32);
        }

        private static bool IsEmail(string value)
        {
            return value != null && EmailPattern.IsMatch(value.Trim());
        }

        /// <summary>
        /// The label of the first field left empty, or null.
        /// </summary>
        private static string Missing(params (string Label, string Value)[] fields)
        {
            return fields.FirstOrDefault(f => string.IsNullOrWhiteSpace(f.Value)).Label;
        }

        private static bool IsRegion(int id) => id >= 3450 && id <= 3458;

        /// <summary>
        /// The ids of a csv such as "3,7"; blanks and anything not a number are dropped.
        /// </summary>
        internal static List<int> Ids(string csv)
        {
            return (csv ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.TryParse(s, out int id) ? (int?)id : null)
                .Where(id => id.HasValue)
                .Select(id => id.Value)
                .Distinct()
                .ToList();
        }

        private static List<string> Words(string csv)
        {
            return (csv ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static string Csv(IEnumerable<int> ids) => string.Join(",", ids);
    }
}
