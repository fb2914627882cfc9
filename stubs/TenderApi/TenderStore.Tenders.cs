// Stands in for the app's back end: search, stats, tender box, viewed tenders, calendar and daily
// e-mails, computed from the tenders and the caller's state.

using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace TenderApi
{
    public partial class TenderStore
    {
        /// <summary>
        /// The date sent for a tender with no closing or site-inspection date, far enough ahead
        /// that the app never shows such a tender as closed.
        /// </summary>
        public static readonly DateTime NoDate = new DateTime(2099, 12, 31);

        private const int SouthAfrica = 209;
        private const int AllButSouthAfrica = 302;
        private const int OtherAfrican = 301;

        // The countries the app lists by name; 301 stands for any other.
        private static readonly HashSet<int> ListedCountries = new HashSet<int>
        {
            28, 64, 84, 122, 131, 133, 140, 159, 160, 169, 190, 209, 217, 223, 234, 251, 252
        };

        private readonly List<TenderEntry> tenders;

        private static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

        /// <summary>
        /// One page of the tenders that match a search or filter body. The caller may be null:
        /// the row flags are then false.
        /// </summary>
        internal TenderListReply Search(Subscriber user, SearchRequest q)
        {
            lock (gate)
            {
                return Page(Match(q), q.Page, user, "No tenders found");
            }
        }

        /// <summary>
        /// The New, Open and Closed counts, each the number of tenders the matching stat tile's
        /// search finds.
        /// </summary>
        internal StatsReply Stats(Subscriber user)
        {
            lock (gate)
            {
                return new StatsReply
                {
                    Code = 200,
                    Message = "OK",
                    New = Match(TileSearch(user, "New", 30)).Count,
                    Open = Match(TileSearch(user, "Open", 30)).Count,
                    Closed = Match(TileSearch(user, "Closed", 30)).Count,
                    Categories = Csv(user.Categories)
                };
            }
        }

        internal TenderDetailReply Details(Subscriber user, TenderRequest r)
        {
            lock (gate)
            {
                TenderEntry t = tenders.FirstOrDefault(x => x.TenderID == r.TenderID);
                if (t == null)
                {
                    return new TenderDetailReply { Code = 203, Message = "Tender not found" };
                }
                t.ViewedCount++;
                user.Viewed[t.TenderID] = Now;
                return new TenderDetailReply { Code = 200, Message = "OK", Tender = t.Copy() };
            }
        }

        internal TenderListReply Viewed(Subscriber user, PageRequest r)
        {
            lock (gate)
            {
                IEnumerable<TenderEntry> viewed = user.Viewed.OrderByDescending(v => v.Value).Select(v => Tender(v.Key));
                return Page(viewed.ToList(), r.Page, user, "You have not viewed any tenders yet");
            }
        }

        internal Reply AddToBox(Subscriber user, TenderRequest r)
        {
            lock (gate)
            {
                if (Tender(r.TenderID) == null)
                {
                    return Reply.Refused("Tender not found");
                }
                if (user.TenderBox.ContainsKey(r.TenderID))
                {
                    return Reply.Refused("Tender is already added to saved");
                }
                user.TenderBox[r.TenderID] = Now;
                return Reply.Ok("Tender added to your saved tenders");
            }
        }

        internal Reply DeleteFromBox(Subscriber user, TenderRequest r)
        {
            lock (gate)
            {
                return user.TenderBox.Remove(r.TenderID) ? Reply.Ok("Tender removed from your saved tenders") : Reply.Refused("Tender is not in your saved tenders");
            }
        }

        internal TenderListReply Box(Subscriber user, PageRequest r)
        {
            lock (gate)
            {
                IEnumerable<TenderEntry> saved = user.TenderBox.OrderByDescending(b => b.Value).ThenByDescending(b => b.Key).Select(b => Tender(b.Key));
                return Page(saved.ToList(), r.Page, user, "You have no saved tenders");
            }
        }

        /// <summary>
        /// The user's tenders (their preference matches and their saved tenders) grouped by the
        /// midnight of their closing or site-inspection date.
        /// </summary>
        internal CalendarReply CalendarDays(Subscriber user, PageRequest r)
        {
            bool inspection = string.Equals(r.Type?.Trim(), "Site Inspection Date", StringComparison.OrdinalIgnoreCase);
            lock (gate)
            {
                List<CalendarDay> days = UserTenders(user)
                    .Where(t => inspection ? !t.NoSiteInspectionDate : !t.NoClosingDate)
                    .GroupBy(t => (inspection ? t.SiteInspectionDate : t.ClosingDate).Date)
                    .OrderBy(g => g.Key)
                    .Select(g => new CalendarDay { Date = g.Key, TenderIds = string.Join(",", g.Select(t => t.TenderID).OrderBy(id => id)) })
                    .ToList();
                return new CalendarReply { Code = 200, Message = days.Count == 0 ? "No dates found" : "OK", TenderCalendarDays = days };
            }
        }

        /// <summary>
        /// The user's tenders without a closing or site-inspection date, or the tenders whose ids
        /// the type lists.
        /// </summary>
        internal TenderListReply CalendarTenders(Subscriber user, PageRequest r)
        {
            string type = r.Type?.Trim() ?? "";
            lock (gate)
            {
                List<TenderEntry> list = type.Equals("No Closing Date", StringComparison.OrdinalIgnoreCase)
                    ? UserTenders(user).Where(t => t.NoClosingDate).ToList()
                    : type.Equals("No Site Inspection Date", StringComparison.OrdinalIgnoreCase)
                    ? UserTenders(user).Where(t => t.NoSiteInspectionDate).ToList()
                    : Ids(type).Select(Tender).Where(t => t != null).ToList();
                return Page(list, r.Page, user, "No tenders found");
            }
        }

        internal TenderListReply DailyTenders(Subscriber user, DailyEmailRequest r)
        {
            if (!TryDay(r.Date, out DateTime day))
            {
                return new TenderListReply { Code = 203, Message = "Invalid date", Tenders = new List<TenderRow>() };
            }
            lock (gate)
            {
                return Page(Daily(user, r, day), r.Page, user, $"No tenders found for {r.Date}");
            }
        }

        internal Reply SendDaily(Subscriber user, DailyEmailRequest r)
        {
            if (!TryDay(r.Date, out DateTime day))
            {
                return Reply.Refused("Invalid date");
            }
            lock (gate)
            {
                List<TenderEntry> list = Daily(user, r, day);
                if (list.Count == 0)
                {
                    return Reply.Refused($"No tenders found for {r.Date}");
                }
                var body = new StringBuilder();
                foreach (TenderEntry t in list)
                {
                    body.AppendLine($"{t.TenderID} {t.ContractNumber}: {t.Title} (closing {ClosingText(t)})");
                }
                outbox.Add(new OutboxMail(user.Profile.Email, $"Daily tenders for {r.Date}", body.ToString()));
                return Reply.Ok($"Daily e-mail for {r.Date} sent to {user.Profile.Email}");
            }
        }

        internal Reply SendTender(Subscriber user, TenderRequest r)
        {
            if (!IsEmail(r.Email))
            {
                return Reply.Refused("Please enter a valid e-mail address");
            }
            lock (gate)
            {
                TenderEntry t = Tender(r.TenderID);
                if (t == null)
                {
                    return Reply.Refused("Tender not found");
                }
                outbox.Add(new OutboxMail(r.Email.Trim(), $"Tender {t.TenderID}: {t.Title}",
                    $"{t.ContractNumber}\n{t.Description}\nClient: {t.ContactCompany}\nClosing: {ClosingText(t)}\nSent by {user.Username}"));
                return Reply.Ok($"Tender details sent to {r.Email.Trim()}");
            }
        }

        internal Reply DocumentCollection(Subscriber user, TenderRequest r)
        {
            if (!IsEmail(r.Email))
            {
                return Reply.Refused("Please enter a valid e-mail address");
            }
            if (string.IsNullOrWhiteSpace(r.PaymentMethod))
            {
                return Reply.Refused("Please choose a payment method");
            }
            lock (gate)
            {
                TenderEntry t = Tender(r.TenderID);
                if (t == null)
                {
                    return Reply.Refused("Tender not found");
                }
                outbox.Add(new OutboxMail(SupportAddress, $"Document collection for tender {t.TenderID} ({t.ContractNumber})",
                    $"Subscriber: {user.Username} (No: {user.UserID})\nE-mail: {r.Email.Trim()}\nContact number: {r.ContactNumber}\n" +
                    $"Delivery address: {r.DeliveryAddress}\nSpecial requirements: {r.SDR}\nPayment: {r.PaymentMethod}"));
                return Reply.Ok("Document collection request submitted");
            }
        }

        internal PrintReply Print(TenderRequest r)
        {
            lock (gate)
            {
                TenderEntry t = tenders.FirstOrDefault(x => string.Equals(x.TenderIDE, r.TenderIDE?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (t == null)
                {
                    return new PrintReply { Code = 203, Message = "Tender not found" };
                }
                var html = new StringBuilder();
                html.Append($"<html><head><title>Tender {t.TenderID}</title></head><body><h1>{Html(t.Title)}</h1><table>");
                foreach ((string label, string value) in new[]
                {
                    ("Contract number", t.ContractNumber), ("Description", t.Description), ("Client", t.ContactCompany),
                    ("Closing date", ClosingText(t)), ("Site inspection", t.SiteInspection), ("CIDB grading", t.CIDBGrading),
                    ("Qualifying criteria", t.QualifyingCriteria), ("Document collection", t.DocumentCollection),
                    ("Tender deposit", t.TenderDeposit), ("Delivery point", t.DeliveryPoint), ("Contact", $"{t.Name1} {t.Phone1} {t.Email1}")
                })
                {
                    html.Append($"<tr><th>{label}</th><td>{Html(value)}</td></tr>");
                }
                html.Append("</table></body></html>");
                return new PrintReply { Code = 200, Message = "OK", TenderHTML = html.ToString() };
            }
        }

        /// <summary>
        /// The search a Home stat tile sends for this user: their preference categories, with
        /// their regions in South Africa or their countries elsewhere.
        /// </summary>
        private static SearchRequest TileSearch(Subscriber user, string status, int days)
        {
            bool southAfrica = user.Package <= 2 || (user.Countries.Count == 1 && user.Countries[0] == SouthAfrica);
            return new SearchRequest
            {
                Scope = southAfrica ? "south-africa" : "africa",
                Regions = Csv(user.Regions),
                Categories = Csv(user.Categories),
                Countries = Csv(user.Countries),
                TenderStatus = status,
                Days = days,
                Page = 1
            };
        }

        /// <summary>
        /// The calendar's set: the user's preference matches of any date and status, and their
        /// saved tenders.
        /// </summary>
        private List<TenderEntry> UserTenders(Subscriber user)
        {
            return Match(TileSearch(user, "all", 0)).Union(user.TenderBox.Keys.Select(Tender)).ToList();
        }

        private List<TenderEntry> Match(SearchRequest q)
        {
            bool southAfrica = string.Equals(q.Scope?.Trim(), "south-africa", StringComparison.OrdinalIgnoreCase);
            List<int> regions = Selection(q.Regions, 0);
            List<int> countries = Selection(q.Countries, 0);
            List<int> categories = Selection(q.Categories, 1);
            string status = Status(q.TenderStatus);
            DateTime capturedFrom = Now.Date.AddDays(-q.Days);
            DateTime now = Now;

            IEnumerable<TenderEntry> found = tenders.Where(t =>
                (!southAfrica || (t.Countries.Contains(SouthAfrica) && (regions.Count == 0 || t.Regions.Intersect(regions).Any())))
                && (countries.Count == 0 || t.Countries.Any(c => countries.Any(s => CountryMatches(c, s))))
                && (categories.Count == 0 || t.Categories.Intersect(categories).Any())
                && KeywordsMatch(t, q.Keywords, q.KeywordType)
                && (q.Days <= 0 || t.CapturedDate >= capturedFrom)
                && StatusMatches(t, status, now)
                && Contains(t.ContractNumber, q.ContractNumber)
                && Contains(t.ContactCompany, q.Client)
                && (q.TenderID <= 0 || t.TenderID == q.TenderID)
                && Has(q.SiteInspection, !t.NoSiteInspectionDate || IsDetail(t.SiteInspection))
                && Has(q.CIDBGrading, IsDetail(t.CIDBGrading)));

            // Tenders without the date to order by sort last, as they carry the far date.
            IOrderedEnumerable<TenderEntry> ordered = q.OrderBy switch
            {
                2 => found.OrderBy(t => t.SiteInspectionDate),
                3 => found.OrderBy(t => t.ClosingDate),
                _ => found.OrderByDescending(t => t.CapturedDate)
            };
            return ordered.ThenByDescending(t => t.TenderID).ToList();
        }

        /// <summary>
        /// The tenders captured on the day in the e-mail's scope that match the user's categories
        /// or keywords.
        /// </summary>
        private List<TenderEntry> Daily(Subscriber user, DailyEmailRequest r, DateTime day)
        {
            bool southAfrica = string.Equals(r.Scope?.Trim(), "south-africa", StringComparison.OrdinalIgnoreCase);
            bool byKeyword = string.Equals(r.Type?.Trim(), "keyword", StringComparison.OrdinalIgnoreCase);
            List<int> otherCountries = user.Countries.Where(c => c != SouthAfrica).ToList();
            return tenders
                .Where(t => t.CapturedDate.Date == day)
                .Where(t => southAfrica
                    ? t.Countries.Contains(SouthAfrica) && (user.Regions.Count == 0 || t.Regions.Intersect(user.Regions).Any())
                    : t.Countries.Any(c => c != SouthAfrica && (otherCountries.Count == 0 || otherCountries.Contains(c))))
                .Where(t => byKeyword
                    ? user.Keywords.Any(k => KeywordMatches(t, k, user.Settings.KeywordEmailWordType))
                    : t.Categories.Intersect(user.Categories).Any())
                .OrderByDescending(t => t.CapturedDate)
                .ThenByDescending(t => t.TenderID)
                .ToList();
        }

        private TenderListReply Page(List<TenderEntry> all, int page, Subscriber user, string emptyMessage)
        {
            List<TenderRow> rows = all.Skip((Math.Max(page, 1) - 1) * PageSize).Take(PageSize).Select(t => Row(t, user)).ToList();
            return new TenderListReply
            {
                Code = 200,
                Message = rows.Count == 0 ? emptyMessage : $"{all.Count} tenders found",
                TotalRecords = all.Count,
                Tenders = rows
            };
        }

        private static TenderRow Row(TenderEntry t, Subscriber user)
        {
            return new TenderRow
            {
                ID = t.TenderID,
                CapturedDate = t.CapturedDate,
                ClosingDate = t.ClosingDate,
                GotClosingDate = t.NoClosingDate,
                ContractNumber = t.ContractNumber,
                Description = t.Description,
                CIDB = IsDetail(t.CIDBGrading) ? t.CIDBGrading : "",
                Countries = t.CountryID,
                IsClosed = !t.NoClosingDate && t.ClosingDate < Now,
                IsAllowed = user != null && (user.Countries.Count == 0 || t.Countries.Intersect(user.Countries).Any()),
                IsViewed = user != null && user.Viewed.ContainsKey(t.TenderID),
                IsInTenderBox = user != null && user.TenderBox.ContainsKey(t.TenderID)
            };
        }

        private TenderEntry Tender(int id) => tenders.FirstOrDefault(t => t.TenderID == id);

        /// <summary>
        /// Turns the data file's relative days into dates from the start day, and fills every
        /// text the app reads so none is null.
        /// </summary>
        private void Prepare(TenderEntry t)
        {
            t.CapturedDate = StartDay.AddDays(-t.CapturedDaysAgo).AddHours(7).AddMinutes(30);
            t.PublishedDate = t.CapturedDate.Date;
            t.NoClosingDate = t.ClosingInDays == null;
            t.ClosingDate = t.ClosingInDays == null ? NoDate : StartDay.AddDays(t.ClosingInDays.Value).AddHours(11);
            t.NoSiteInspectionDate = t.SiteInspectionInDays == null;
            t.SiteInspectionDate = t.SiteInspectionInDays == null ? NoDate : StartDay.AddDays(t.SiteInspectionInDays.Value).AddHours(10);
            t.Countries = Ids(t.CountryID);
            t.Regions = Ids(t.RegionID);
            t.Categories = Ids(t.IndustryTypeID);
            foreach (var p in typeof(TenderDetail).GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(t) == null))
            {
                p.SetValue(t, p.Name == nameof(TenderDetail.SiteInspection) ? "No Details" : "");
            }
        }

        /// <summary>
        /// The ids of a picker's csv; empty means no filter, as does the picker's "all" id.
        /// </summary>
        private static List<int> Selection(string csv, int allId)
        {
            List<int> ids = Ids(csv);
            return ids.Contains(allId) ? new List<int>() : ids;
        }

        private static bool CountryMatches(int country, int selected)
        {
            return selected switch
            {
                AllButSouthAfrica => country != SouthAfrica,
                OtherAfrican => !ListedCountries.Contains(country),
                _ => country == selected
            };
        }

        /// <summary>
        /// Keyword type 0 needs every word, 1 any word, 2 the exact phrase, in the title,
        /// description or contract number.
        /// </summary>
        private static bool KeywordsMatch(TenderEntry t, string keywords, int keywordType)
        {
            string phrase = keywords?.Trim() ?? "";
            if (phrase.Length == 0)
            {
                return true;
            }
            string[] words = phrase.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return keywordType switch
            {
                2 => KeywordMatches(t, phrase, false),
                1 => words.Any(w => KeywordMatches(t, w, false)),
                _ => words.All(w => KeywordMatches(t, w, false))
            };
        }

        private static bool KeywordMatches(TenderEntry t, string keyword, bool wholeWord)
        {
            string text = $"{t.Title} {t.Description} {t.ContractNumber}";
            return wholeWord
                ? Regex.IsMatch(text, $@"\b{Regex.Escape(keyword)}\b", RegexOptions.IgnoreCase)
                : text.Contains(keyword, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// "Open Tenders", "open" and "OPEN" all give "open"; anything not open, closed or new
        /// gives "all".
        /// </summary>
        private static string Status(string status)
        {
            string s = (status ?? "").Trim().ToLowerInvariant();
            s = s.EndsWith(" tenders") ? s[..^" tenders".Length].Trim() : s;
            return s == "open" || s == "closed" || s == "new" ? s : "all";
        }

        private static bool StatusMatches(TenderEntry t, string status, DateTime now)
        {
            bool closed = !t.NoClosingDate && t.ClosingDate < now;
            return status switch
            {
                "open" => !closed,
                "closed" => closed,
                "new" => !closed && t.CapturedDate >= now.AddHours(-48),
                _ => true
            };
        }

        /// <summary>
        /// A filter choice: 2 keeps the tenders that have the thing, 3 those that do not, any
        /// other value keeps all.
        /// </summary>
        private static bool Has(int choice, bool has) => choice == 2 ? has : choice == 3 ? !has : true;

        private static bool IsDetail(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && !text.Trim().Equals("No Details", StringComparison.OrdinalIgnoreCase);
        }

        private static bool Contains(string text, string part)
        {
            return string.IsNullOrWhiteSpace(part) || text.Contains(part.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool TryDay(string date, out DateTime day)
        {
            return DateTime.TryParseExact(date?.Trim(), "yyyy-MMM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
        }

        private static string ClosingText(TenderEntry t) => t.NoClosingDate ? "no closing date" : t.ClosingDate.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        private static string Html(string text) => WebUtility.HtmlEncode(text ?? "");
    }
}
