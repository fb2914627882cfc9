/*
 * Backs a tender search screen that keeps two parallel sets of filters. One set is for a South
 * Africa search by region, the other for an Africa search by country, and either set can be turned
 * into a SearchTendersRequest. The constructor wires each command to its handler, fills the fixed
 * picker lists and the region, category and country lists, and picks default values;
 * SetProfileData can later load a saved profile into whichever set its Scope names. Region,
 * category and country choices are made in a PickerPopupPage, whose reply comes back as a
 * MessagingCenter message that the handler subscribes to just before opening the popup and drops
 * once the reply arrives. The search commands build a request from one set and open
 * TendersListScreen with it, while SaveSearchProfile builds one from the set chosen by
 * IsSouthAfricaView and hands it to ProfileNameView. CategoryList items are shared by both sets,
 * so their IsSelected flags are recomputed from the relevant selection each time a picker opens.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Tender.Model;
using Syncfusion.SfCalendar.XForms;
using Tender.View.Tenders;
using Tender.Common;
using Tender.Resources;
using Tender.View.CommonView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Tender.Model.Request;
using Tender.Model.Response;

namespace Tender.ViewModels
{
    public class SearchTendersViewModel : ViewModelBase
    {
        /// <summary>
        /// Commands are created first so the view can bind to them. IsSouthAfricaView is set true
        /// before SetData, so SetData seeds the South Africa selections. SetProfileData(null)
        /// changes nothing, since its body only runs for a non-null profile. Any exception is
        /// logged, and the view model is then left only partly set up.
        /// </summary>
        public SearchTendersViewModel()
        {
            try
            {
                SearchCommand = new Command(SearchEvent);
                SearchAfricaCommand = new Command(SearchAfricaEvent);
                ResetCommand = new Command(ResetEvent);
                ResetAfricaCommand = new Command(ResetAfricaEvent);

                // Each form has a tap command, which removes one chip from a selection, and a
                // picker command, which opens a popup; the Africa-prefixed pairs below mirror
                // these two for the second form.
                TapCommand = new Command(TapCommandEvent);
                RegionCommand = new Command(RegionCommandEvent);

                CategoryTapCommand = new Command(TapCategoryCommandEvent);
                CategoryCommand = new Command(CategpryCommandEvent);

                AfricaTapCommand = new Command(AfricaTapCommandEvent);
                AfricaRegionCommand = new Command(AfricaRegionCommandEvent);

                AfricaCategoryTapCommand = new Command(AfricaTapCategoryCommandEvent);
                AfricaCategoryCommand = new Command(AfricaCategpryCommandEvent);

                // This must come before SetData, whose branch on this flag decides which
                // selections start from items already flagged IsSelected.
                IsSouthAfricaView = true;

                SetData();
                SetProfileData(null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        #region Binding Propoerties
        /// <summary>
        /// Entry text and status for the two forms. The Africa-prefixed fields mirror the South
        /// Africa ones field for field and are what GetAfricaRequest, ResetAfricaEvent and the
        /// Africa branch of SetProfileData work on.
        /// </summary>
        private string _SelectedStatus, _Keyword, _Client, _ContractNumber,
                                    _TenderId, _AfricaSelectedStatus, _AfricaKeyword, _AfricaClient, _AfricaContractNumber,_AfricaTenderId;

        /// <summary>
        /// These hold items chosen from CapturedDateList and KeywordList; their Id values become
        /// Days and KeywordType in a request.
        /// </summary>
        private CommonPickerModel _SelectedCaptureDate, _SelectedKeywordType, _AfricaSelectedCaptureDate, _AfricaSelectedKeywordType;

        /// <summary>
        /// Current region and category picks for the South Africa form. A picker reply or a profile
        /// replaces the collection wholesale, while ResetEvent and the tap handlers edit it in
        /// place. SetData creates both first thing.
        /// </summary>
        private CustomObservableCollection<CommonPickerModel> _SelectedRegion, _SelectedCategory;

        /// <summary>
        /// For the Africa form, the region collection holds countries taken from CountryList, and
        /// its Ids are sent as the request's Countries.
        /// </summary>
        private CustomObservableCollection<CommonPickerModel> _AfricaSelectedRegion, _AfricaSelectedCategory;

        /// <summary>
        /// Source lists for the pickers. SetData and SetProfileData fill selections with these same
        /// item objects, so an item's IsSelected flag is seen through every collection holding it.
        /// </summary>
        private ObservableCollection<CommonPickerModel> _RegionList;
        /// <summary>
        /// CategoryList serves both forms; KeywordList items carry the numeric KeywordType sent in
        /// a request.
        /// </summary>
        private ObservableCollection<CommonPickerModel> _CategoryList, _KeywordList;
        /// <summary>
        /// Display strings whose lower-cased forms a request sends as TenderStatus.
        /// </summary>
        private ObservableCollection<string> _StatusList;
        /// <summary>
        /// Each Id is a day count that a request uses directly as Days.
        /// </summary>
        private ObservableCollection<CommonPickerModel> _CapturedDateList;
        /// <summary>
        /// Starts with an "All Countries" entry of Id 0, followed by the countries from
        /// CommonMethods.
        /// </summary>
        private CustomObservableCollection<CommonPickerModel> _CountryList;
        private bool _IsSouthAfricaView;

        /// <summary>
        /// Like every bindable property here, the setter raises PropertyChanged only when the new
        /// value differs from the stored one, so assigning the same value again does not refresh
        /// the view.
        /// </summary>
        public string SelectedStatus
        {
            get { return _SelectedStatus; }
            set
            {
                if (_SelectedStatus != value)
                {
                    _SelectedStatus = value;
                    OnPropertyChanged(nameof(SelectedStatus));
                }
            }
        }
        public CommonPickerModel SelectedCaptureDate
        {
            get { return _SelectedCaptureDate; }
            set
            {
                if (_SelectedCaptureDate != value)
                {
                    _SelectedCaptureDate = value;
                    OnPropertyChanged(nameof(SelectedCaptureDate));
                }
            }
        }
        public CommonPickerModel SelectedKeywordType
        {
            get { return _SelectedKeywordType; }
            set
            {
                if (_SelectedKeywordType != value)
                {
                    _SelectedKeywordType = value;
                    OnPropertyChanged(nameof(SelectedKeywordType));
                }
            }
        }

        public string Keyword
        {
            get { return _Keyword; }
            set
            {
                if (_Keyword != value)
                {
                    _Keyword = value;
                    OnPropertyChanged(nameof(Keyword));
                }
            }
        }

        public string Client
        {
            get { return _Client; }
            set
            {
                if (_Client != value)
                {
                    _Client = value;
                    OnPropertyChanged(nameof(Client));
                }
            }
        }
        public string ContractNumber
        {
            get { return _ContractNumber; }
            set
            {
                if (_ContractNumber != value)
                {
                    _ContractNumber = value;
                    OnPropertyChanged(nameof(ContractNumber));
                }
            }
        }

        public string TenderId
        {
            get { return _TenderId; }
            set
            {
                if (_TenderId != value)
                {
                    _TenderId = value;
                    OnPropertyChanged(nameof(TenderId));
                }
            }
        }

        /// <summary>
        /// Assigning a new collection is how a picker reply or a profile updates the view.
        /// ResetEvent clears the existing instance instead, without raising this property.
        /// </summary>
        public CustomObservableCollection<CommonPickerModel> SelectedRegion
        {
            get { return _SelectedRegion; }
            set
            {
                if (_SelectedRegion != value)
                {
                    _SelectedRegion = value;
                   
                    OnPropertyChanged(nameof(SelectedRegion));
                }
            }
        }

        public CustomObservableCollection<CommonPickerModel> SelectedCategory
        {
            get { return _SelectedCategory; }
            set
            {
                if (_SelectedCategory != value)
                {
                    _SelectedCategory = value;
                   
                    OnPropertyChanged(nameof(SelectedCategory));
                }
            }
        }
       

        public string AfricaSelectedStatus
        {
            get { return _AfricaSelectedStatus; }
            set
            {
                if (_AfricaSelectedStatus != value)
                {
                    _AfricaSelectedStatus = value;
                    OnPropertyChanged(nameof(AfricaSelectedStatus));
                }
            }
        }
        public CommonPickerModel AfricaSelectedCaptureDate
        {
            get { return _AfricaSelectedCaptureDate; }
            set
            {
                if (_AfricaSelectedCaptureDate != value)
                {
                    _AfricaSelectedCaptureDate = value;
                    OnPropertyChanged(nameof(AfricaSelectedCaptureDate));
                }
            }
        }
        public CommonPickerModel AfricaSelectedKeywordType
        {
            get { return _AfricaSelectedKeywordType; }
            set
            {
                if (_AfricaSelectedKeywordType != value)
                {
                    _AfricaSelectedKeywordType = value;
                    OnPropertyChanged(nameof(AfricaSelectedKeywordType));
                }
            }
        }

        public string AfricaKeyword
        {
            get { return _AfricaKeyword; }
            set
            {
                if (_AfricaKeyword != value)
                {
                    _AfricaKeyword = value;
                    OnPropertyChanged(nameof(AfricaKeyword));
                }
            }
        }

        public string AfricaClient
        {
            get { return _AfricaClient; }
            set
            {
                if (_AfricaClient != value)
                {
                    _AfricaClient = value;
                    OnPropertyChanged(nameof(AfricaClient));
                }
            }
        }
        public string AfricaContractNumber
        {
            get { return _AfricaContractNumber; }
            set
            {
                if (_AfricaContractNumber != value)
                {
                    _AfricaContractNumber = value;
                    OnPropertyChanged(nameof(AfricaContractNumber));
                }
            }
        }

        public string AfricaTenderId
        {
            get { return _AfricaTenderId; }
            set
            {
                if (_AfricaTenderId != value)
                {
                    _AfricaTenderId = value;
                    OnPropertyChanged(nameof(AfricaTenderId));
                }
            }
        }

        /// <summary>
        /// Holds countries, not regions: AfricaRegionCommandEvent fills it from CountryList, and
        /// GetAfricaRequest sends its Ids as Countries.
        /// </summary>
        public CustomObservableCollection<CommonPickerModel> AfricaSelectedRegion
        {
            get { return _AfricaSelectedRegion; }
            set
            {
                if (_AfricaSelectedRegion != value)
                {
                    _AfricaSelectedRegion = value;
                   
                    OnPropertyChanged(nameof(AfricaSelectedRegion));
                }
            }
        }

        public CustomObservableCollection<CommonPickerModel> AfricaSelectedCategory
        {
            get { return _AfricaSelectedCategory; }
            set
            {
                if (_AfricaSelectedCategory != value)
                {
                    _AfricaSelectedCategory = value;
                   
                    OnPropertyChanged(nameof(AfricaSelectedCategory));
                }
            }
        }


        public ObservableCollection< CommonPickerModel > RegionList
        {
            get { return _RegionList; }
            set
            {
                if (_RegionList != value)
                {
                    _RegionList = value;
                    OnPropertyChanged(nameof(RegionList));
                }
            }
        }
        public ObservableCollection<CommonPickerModel> CategoryList
        {
            get { return _CategoryList; }
            set
            {
                if (_CategoryList != value)
                {
                    _CategoryList = value;
                    OnPropertyChanged(nameof(CategoryList));
                }
            }
        }
        public ObservableCollection<CommonPickerModel> KeywordList
        {
            get { return _KeywordList; }
            set
            {
                if (_KeywordList != value)
                {
                    _KeywordList = value;
                    OnPropertyChanged(nameof(KeywordList));
                }
            }
        }
        public ObservableCollection<string> StatusList
        {
            get { return _StatusList; }
            set
            {
                if (_StatusList != value)
                {
                    _StatusList = value;
                    OnPropertyChanged(nameof(StatusList));
                }
            }
        }
        public ObservableCollection<CommonPickerModel> CapturedDateList
        {
            get { return _CapturedDateList; }
            set
            {
                if (_CapturedDateList != value)
                {
                    _CapturedDateList = value;
                    OnPropertyChanged(nameof(CapturedDateList));
                }
            }
        }

        public CustomObservableCollection<CommonPickerModel> CountryList
        {
            get { return _CountryList; }
            set
            {
                if (_CountryList != value)
                {
                    _CountryList = value;
                    OnPropertyChanged(nameof(CountryList));
                }
            }
        }

        /// <summary>
        /// Chooses which form SaveSearchProfile reads and which selections SetData seeds. The
        /// search and reset commands each target one fixed form and ignore this flag.
        /// </summary>
        public bool IsSouthAfricaView
        {
            get { return _IsSouthAfricaView; }
            set
            {
                if (_IsSouthAfricaView != value)
                {
                    _IsSouthAfricaView = value;
                    OnPropertyChanged(nameof(IsSouthAfricaView));
                }
            }
        }

        /// <summary>
        /// Each command is assigned once in the constructor and bound from the view.
        /// </summary>
        public ICommand SearchCommand { get; set; }
        public ICommand SearchAfricaCommand { get; set; }
        public ICommand ResetCommand { get; set; }
        public ICommand ResetAfricaCommand { get; set; }
        public ICommand TapCommand { get; set; }
        public ICommand RegionCommand { get; set; }
        public ICommand CategoryTapCommand { get; set; }
        public ICommand CategoryCommand { get; set; }

        public ICommand AfricaTapCommand { get; set; }
        public ICommand AfricaRegionCommand { get; set; }
        public ICommand AfricaCategoryTapCommand { get; set; }
        public ICommand AfricaCategoryCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the fixed pickers and the lists from CommonMethods, then picks defaults: "Open
        /// Tenders", "All Words" and the last date entry, "Last 90 Days" (Id 90). The four empty
        /// selection collections are made first, so the later steps and the tap handlers have a
        /// collection to work on even when nothing is preselected.
        /// </summary>
        private void SetData()
        {
            try
            {
                SelectedRegion = new CustomObservableCollection<CommonPickerModel>();
                AfricaSelectedRegion = new CustomObservableCollection<CommonPickerModel>();
                SelectedCategory = new CustomObservableCollection<CommonPickerModel>();
                AfricaSelectedCategory = new CustomObservableCollection<CommonPickerModel>();

                // Order matters here: index 0 is the default, and SearchTenders lower-cases every
                // entry except the one starting with "All".
                StatusList =
                    new ObservableCollection<string>(new List<string>()
                    {

                        "Open Tenders", "Closed Tenders", "All Tenders"

                    });
                // Each Id is a day count, so choosing "Last 14 Days" sends Days = 14. The default
                // relies on Last() returning the 90-day entry, so that entry must stay at the end.
                CapturedDateList =
                    new ObservableCollection<CommonPickerModel>(new List<CommonPickerModel>()
                    {
                         new CommonPickerModel() {Name="Yesterday",Id=1},
                         new CommonPickerModel() {Name="Last 4 Days",Id=4},
                         new CommonPickerModel() {Name="Last 7 Days",Id=7},
                         new CommonPickerModel() {Name="Last 14 Days",Id=14},
                         new CommonPickerModel() {Name="Last 28 Days",Id=28},
                         new CommonPickerModel() {Name="Last 90 Days",Id=90}


                    });

                // Ids 0, 1 and 2 are what KeywordType carries. SetProfileData maps a stored
                // KeywordType back by Id; an unknown value leaves the picker null, and the request
                // builders then send 0.
                KeywordList =
                   new ObservableCollection<CommonPickerModel>(new List<CommonPickerModel>()
                   {
                         new CommonPickerModel() {Name="All Words",Id=0},
                          new CommonPickerModel() {Name="Any word",Id=1},
                          new CommonPickerModel() {Name="Exact Phrase",Id=2}


                   });
                RegionList = new ObservableCollection<CommonPickerModel>(CommonMethods.GetRegions());
                CategoryList = new ObservableCollection<CommonPickerModel>(CommonMethods.GetCategories());
                // The Id 0 entry comes first. Picking only this entry gives Countries = "0", which
                // SearchTenders turns into an empty country filter.
                CountryList = new CustomObservableCollection<CommonPickerModel>();
                CountryList.Add(new CommonPickerModel() { Id = 0, Name ="All Countries"});
                CountryList.AddRange(CommonMethods.GetCountries());
                // Both forms start from the same defaults, taken by index and position from the
                // lists built above.
                SelectedStatus = StatusList[0];
                AfricaSelectedStatus = StatusList[0];

                SelectedKeywordType = KeywordList[0];
                AfricaSelectedKeywordType = KeywordList[0];

                SelectedCaptureDate = CapturedDateList.Last();
                AfricaSelectedCaptureDate = CapturedDateList.Last();
                // The constructor sets IsSouthAfricaView true before calling this, so on that path
                // the first branch runs. The Africa form would seed its countries from CountryList
                // rather than RegionList.
                if(IsSouthAfricaView)
                {
                    SelectedCategory = new CustomObservableCollection<CommonPickerModel>(CategoryList.Where(x => x.IsSelected).ToList());
                    SelectedRegion = new CustomObservableCollection<CommonPickerModel>(RegionList.Where(x => x.IsSelected).ToList());
                }
                else
                {
                    AfricaSelectedCategory = new CustomObservableCollection<CommonPickerModel>(CategoryList.Where(x => x.IsSelected).ToList());
                    AfricaSelectedRegion = new CustomObservableCollection<CommonPickerModel>(CountryList.Where(x => x.IsSelected).ToList());
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Loads a saved profile into one form, chosen by Scope: exactly "south-africa" fills the
        /// South Africa fields, and any other scope fills the Africa ones. Id lists arrive as
        /// comma-separated strings and are matched against each item's Id as text, so Categories
        /// "3,12" selects the CategoryList items with Id 3 and 12, and Ids with no matching item
        /// are dropped. A null Regions, Categories, Countries or Scope throws before any field is
        /// assigned, and the exception is only logged.
        /// </summary>
        public void SetProfileData(TenderProfileDetailResponse objProfileDetail=null)
        {
            try
            {
                if(objProfileDetail!=null)
                {
                    // Split keeps surrounding spaces, so "3, 12" yields " 12", which matches no
                    // Id.
                    List<string> regions = objProfileDetail.Regions.Split(',').ToList();
                    List<string> categories = objProfileDetail.Categories.Split(',').ToList();
                    List<string> countries = objProfileDetail.Countries.Split(',').ToList();
                    // The first word of the stored status, "open" as well as the saved "open
                    // tenders", picks it; any other stored value, including null, shows "All
                    // Tenders".
                    string status = objProfileDetail.TenderStatus?.Split(' ')[0];
                    // string.Equals is an ordinal, case-sensitive comparison, so "South-Africa"
                    // goes to the Africa branch.
                    if(objProfileDetail.Scope.Equals("south-africa"))
                    {
                        Keyword = objProfileDetail.Keywords;
                        ContractNumber = objProfileDetail.ContractNumber;
                        TenderId = objProfileDetail.TenderID.ToString();
                        Client = objProfileDetail.Client;
                        // Categories for both forms come from the shared CategoryList, so the same
                        // item objects can sit in both selections.
                        SelectedCategory = new CustomObservableCollection<CommonPickerModel>(CategoryList.Where(x => categories.Contains(x.Id.ToString())).ToList());
                        SelectedRegion = new CustomObservableCollection<CommonPickerModel>(RegionList.Where(x=>regions.Contains(x.Id.ToString())).ToList());
                        SelectedKeywordType = KeywordList.FirstOrDefault(x=>x.Id==objProfileDetail.KeywordType);
                        SelectedStatus = status == "open" ? "Open Tenders" : (status == "closed" ? "Closed Tenders" : "All Tenders");
                        // If the stored day count is not one of 1, 4, 7, 14, 28 or 90, the picker
                        // shows the 90-day default.
                        SelectedCaptureDate = CapturedDateList.FirstOrDefault(x => x.Id == objProfileDetail.Days) ?? CapturedDateList.Last();
                    }
                    else
                    {
                        AfricaKeyword = objProfileDetail.Keywords;
                        AfricaContractNumber = objProfileDetail.ContractNumber;
                        AfricaTenderId = objProfileDetail.TenderID.ToString();
                        AfricaClient = objProfileDetail.Client;
                        AfricaSelectedCategory = new CustomObservableCollection<CommonPickerModel>(CategoryList.Where(x => categories.Contains(x.Id.ToString())).ToList());
                        // The stored Countries list, not Regions, seeds the Africa selection; a
                        // stored "0" selects the "All Countries" entry.
                        AfricaSelectedRegion = new CustomObservableCollection<CommonPickerModel>(CountryList.Where(x => countries.Contains(x.Id.ToString())).ToList());
                        AfricaSelectedKeywordType = KeywordList.FirstOrDefault(x => x.Id == objProfileDetail.KeywordType);
                        AfricaSelectedStatus = status == "open" ? "Open Tenders" : (status == "closed" ? "Closed Tenders" : "All Tenders");
                        AfricaSelectedCaptureDate = CapturedDateList.FirstOrDefault(x => x.Id == objProfileDetail.Days) ?? CapturedDateList.Last();

                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the request for the form chosen by IsSouthAfricaView, lower-cases its whole
        /// status and opens ProfileNameView with it. Because this is async void, callers cannot
        /// await it, and exceptions are handled inside.
        /// </summary>
        public async void SaveSearchProfile()
        {
            try
            {
                SearchTendersRequest reqeust = null;
                if(IsSouthAfricaView)
                {
                    reqeust = GetSouthAfricaRequest();
                }
                else
                {
                    reqeust = GetAfricaRequest();
                }
                // Unlike SearchTenders, this lower-cases "All Tenders" too, saving "all tenders";
                // SetProfileData reads the first word "all" back as "All Tenders". If the builder
                // returned null, this line throws, the catch only logs, and no popup opens.
                reqeust.TenderStatus = reqeust.TenderStatus.ToLower();
                await NavigationServices.ShowPopupPage(new ProfileNameView (reqeust), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Turns the South Africa form into a first-page request. Chosen Ids are joined with commas
        /// (regions 2 and 5 give "2,5", none gives an empty string), missing text becomes empty, a
        /// null keyword type becomes 0, and Countries is left empty. ALUID and UserId come from
        /// LocalStorage with 0 passed as the default.
        /// </summary>
        private SearchTendersRequest GetSouthAfricaRequest()
        {
            try
            {
                return new SearchTendersRequest()
                {
                    Scope = "south-africa",
                    Regions = SelectedRegion.Count > 0 ? string.Join(",", SelectedRegion.Select(x => x.Id)) : string.Empty,
                    Categories = SelectedCategory.Count > 0 ? string.Join(",", SelectedCategory.Select(x => x.Id)) : string.Empty,
                    Keywords = Keyword ?? string.Empty,

                    KeywordType = SelectedKeywordType != null ? SelectedKeywordType.Id : 0,
                    TenderStatus = SelectedStatus ?? string.Empty,
                    Days = SelectedCaptureDate.Id,
                    ContractNumber = ContractNumber ?? string.Empty,
                    Client = Client ?? string.Empty,
                    TenderID = string.IsNullOrEmpty(TenderId) ? 0 : Convert.ToInt32(TenderId),
                    Countries = string.Empty,
                    Page = 1,
                    ALUID = LocalStorage.GetValue("ALUID", 0),
                    UserID = LocalStorage.GetValue("UserId", 0)
                };
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                // TenderId must be digits within Int32 range. Other text makes Convert.ToInt32
                // throw, as does a null SelectedCaptureDate, and either failure ends here with a
                // null result that callers must cope with.
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetSouthAfricaRequest, but it reads the Africa fields, sends the selected
        /// countries as Countries and leaves Regions empty. Picking "All Countries" and country 9
        /// gives "0,9", which is sent as is, while "All Countries" alone gives "0". The same
        /// failing inputs reach the return null after the catch.
        /// </summary>
        private SearchTendersRequest GetAfricaRequest()
        {
            try
            {
                return new SearchTendersRequest()
                {
                    Scope = "africa",
                    Countries = AfricaSelectedRegion.Count > 0 ? string.Join(",", AfricaSelectedRegion.Select(x => x.Id)) : string.Empty,
                    Categories = AfricaSelectedCategory.Count > 0 ? string.Join(",", AfricaSelectedCategory.Select(x => x.Id)) : string.Empty,
                    Keywords = AfricaKeyword ?? string.Empty,
                    KeywordType = AfricaSelectedKeywordType != null ? AfricaSelectedKeywordType.Id : 0,
                    TenderStatus = AfricaSelectedStatus ?? string.Empty,
                    Days = AfricaSelectedCaptureDate.Id,
                    ContractNumber = AfricaContractNumber ?? string.Empty,
                    Client = AfricaClient ?? string.Empty,
                    TenderID = string.IsNullOrEmpty(AfricaTenderId) ? 0 :Convert.ToInt32(AfricaTenderId),
                    Regions = string.Empty,
                    Page = 1,
                    ALUID = LocalStorage.GetValue("ALUID", 0),
                    UserID = LocalStorage.GetValue("UserId", 0)

                };
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// A null request from a failed build is passed on and caught inside SearchTenders.
        /// </summary>
        private async void SearchEvent()
        {
            try
            {
                await SearchTenders(GetSouthAfricaRequest());
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        /// <summary>
        /// Searches with the Africa form regardless of IsSouthAfricaView.
        /// </summary>
        private async void SearchAfricaEvent()
        {
            try
            {
                await SearchTenders(GetAfricaRequest());
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Normalizes the request and opens the result list. A null request throws at its first
        /// access and goes straight to the catch.
        /// </summary>
        private async Task SearchTenders(SearchTendersRequest request)
        {
            try
            {
                // Any status not starting with "All" is lower-cased, so "Closed Tenders" becomes
                // "closed tenders" while "All Tenders" is sent unchanged.
                request.TenderStatus = !request.TenderStatus.StartsWith("All") ? request.TenderStatus.ToLower() : request.TenderStatus;
                // Only a selection of exactly the "All Countries" entry produces "0", and clearing
                // it sends no country filter. South Africa requests already carry an empty
                // Countries.
                if(request.Countries== "0")
                {
                    request.Countries = string.Empty;
                }
                // Writes 3 to the app-wide TabSelectedIndex resource before the list page is
                // created, so anything reading it during that page's setup sees the new value.
                Application.Current.Resources["TabSelectedIndex"] = 3;
                await NavigationServices.OpenPage(new TendersListScreen(request), false);
            }
            catch (Exception ex)
            {
                // Hides the loader so a failure here does not leave it showing, then logs the
                // exception.
                AlertMessage.HideLoader();
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Restores the South Africa form to the defaults SetData picks. The selection collections
        /// are cleared in place rather than replaced.
        /// </summary>
        private void ResetEvent()
        {
            try
            {
                SelectedRegion.Clear();
                SelectedCategory.Clear();
                Keyword = string.Empty;
                SelectedStatus = StatusList[0];
                SelectedKeywordType = KeywordList[0];
                SelectedCaptureDate = CapturedDateList.Last();
                Client = string.Empty;
                TenderId = string.Empty;
                ContractNumber = string.Empty;
                // These lines run only for their side effect. ToList forces the lazy Select to
                // execute, which clears every IsSelected flag; without ToList, no flag would
                // change.
                RegionList.Select(x => { x.IsSelected = false; return x; }).ToList();
                CategoryList.Select(x => { x.IsSelected = false; return x; }).ToList();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        /// <summary>
        /// Clears the flags on RegionList and CategoryList, but not on CountryList; country flags
        /// are recomputed from AfricaSelectedRegion when the country picker opens. Because
        /// CategoryList is shared, this also clears the flags of categories chosen on the South
        /// Africa form, and CategpryCommandEvent resets those the next time it opens.
        /// </summary>
        private void ResetAfricaEvent()
        {
            try
            {
                RegionList.Select(x => { x.IsSelected = false; return x; }).ToList();
                CategoryList.Select(x => { x.IsSelected = false; return x; }).ToList();
                AfricaSelectedRegion.Clear();
                AfricaSelectedCategory.Clear();
                AfricaKeyword = string.Empty;
                AfricaSelectedStatus = StatusList[0];
                AfricaSelectedKeywordType = KeywordList[0];
                AfricaSelectedCaptureDate = CapturedDateList.Last();
                AfricaClient = string.Empty;
                AfricaTenderId = string.Empty;
                AfricaContractNumber = string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Removes one region chip: the tapped item leaves SelectedRegion, and the RegionList item
        /// with the same Name loses its IsSelected flag. Items are matched by Name, not Id. If no
        /// RegionList item has that Name, or data is not a CommonPickerModel, a
        /// NullReferenceException is thrown and only logged; in the first case the removal has
        /// already happened.
        /// </summary>
        private void TapCommandEvent(object data)
        {
            try
            {
                if (data == null)
                    return;
                var item = data as CommonPickerModel;
                SelectedRegion.Remove(item);
                RegionList.FirstOrDefault(x => x.Name.Equals(item.Name)).IsSelected = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Subscribes before showing the popup, so the reply has a listener when it is sent. The
        /// key "RegionSelection" serves both as the message name and as the popup's argument. The
        /// handler replaces SelectedRegion with the received list and unsubscribes, so each opening
        /// accepts one reply.
        /// </summary>
        private async void RegionCommandEvent()
        {
            try
            {
                MessagingCenter.Subscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "RegionSelection", async (sender, arg)
                 =>
                {
                    SelectedRegion = new CustomObservableCollection<CommonPickerModel>(arg);
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "RegionSelection");
                }
                );
                // The side-effecting Select sets each RegionList item's flag from whether
                // SelectedRegion contains it, and ToList forces that to run. The popup gets a new
                // collection over those same item objects, so its checkmarks match the current
                // selection.
                await NavigationServices.ShowPopupPage(new PickerPopupPage(new ObservableCollection<CommonPickerModel>(RegionList.Select(x => { x.IsSelected = SelectedRegion.Contains(x); return x; }).ToList()), "RegionSelection"), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        /// <summary>
        /// Category counterpart of TapCommandEvent. Clearing the flag on the shared CategoryList
        /// item also affects the Africa form's view of that item until a picker recomputes it.
        /// </summary>
        private void TapCategoryCommandEvent(object data)
        {
            try
            {
                if (data == null)
                    return;
                var item = data as CommonPickerModel;
                SelectedCategory.Remove(item);
                CategoryList.FirstOrDefault(x => x.Name.Equals(item.Name)).IsSelected = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }

        }

        /// <summary>
        /// Category counterpart of RegionCommandEvent under the key "CategorySelection". Each
        /// picker uses a different key, so a reply only updates the selection whose picker was
        /// opened.
        /// </summary>
        private async void CategpryCommandEvent()
        {
            try
            {
                MessagingCenter.Subscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "CategorySelection", async (sender, arg)
                 =>
                {
                    SelectedCategory = new CustomObservableCollection<CommonPickerModel>(arg);
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "CategorySelection");
                }
                );
                await NavigationServices.ShowPopupPage(new PickerPopupPage(new ObservableCollection<CommonPickerModel>(CategoryList.Select(x => { x.IsSelected = SelectedCategory.Contains(x); return x; }).ToList()), "CategorySelection"), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Removes a country chip and clears the flag on the CountryList item with the same Name;
        /// the "All Countries" entry is handled like any other country.
        /// </summary>
        private void AfricaTapCommandEvent(object data)
        {
            try
            {
                if (data == null)
                    return;
                var item = data as CommonPickerModel;
                AfricaSelectedRegion.Remove(item);
                CountryList.FirstOrDefault(x => x.Name.Equals(item.Name)).IsSelected = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Country picker for the Africa form over the whole CountryList, including the "All
        /// Countries" entry, under the key "AfricaCountriesSelection".
        /// </summary>
        private async void AfricaRegionCommandEvent()
        {
            try
            {
                MessagingCenter.Subscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "AfricaCountriesSelection", async (sender, arg)
                 =>
                {
                    // The received list becomes the Africa country selection that GetAfricaRequest
                    // sends as Countries.
                    AfricaSelectedRegion = new CustomObservableCollection<CommonPickerModel>(arg);
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "AfricaCountriesSelection");
                }
                );
                await NavigationServices.ShowPopupPage(new PickerPopupPage(new ObservableCollection<CommonPickerModel>(CountryList.Select(x => { x.IsSelected = AfricaSelectedRegion.Contains(x); return x; }).ToList()), "AfricaCountriesSelection"), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        /// <summary>
        /// Africa counterpart of TapCategoryCommandEvent, working on the same shared CategoryList
        /// items.
        /// </summary>
        private void AfricaTapCategoryCommandEvent(object data)
        {
            try
            {
                if (data == null)
                    return;
                var item = data as CommonPickerModel;
                AfricaSelectedCategory.Remove(item);
                CategoryList.FirstOrDefault(x => x.Name.Equals(item.Name)).IsSelected = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Opens CategoryList under the key "AfricaCategorySelection" and recomputes each flag from
        /// AfricaSelectedCategory. The flags left by the South Africa form are overwritten, and
        /// CategpryCommandEvent sets them back from SelectedCategory when it next opens.
        /// </summary>
        private async void AfricaCategpryCommandEvent()
        {
            try
            {
                MessagingCenter.Subscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "AfricaCategorySelection", async (sender, arg)
                 =>
                {
                    AfricaSelectedCategory = new CustomObservableCollection<CommonPickerModel>(arg);
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "AfricaCategorySelection");
                }
                );
                await NavigationServices.ShowPopupPage(new PickerPopupPage(new ObservableCollection<CommonPickerModel>(CategoryList.Select(x => { x.IsSelected = AfricaSelectedCategory.Contains(x); return x; }).ToList()), "AfricaCategorySelection"), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        #endregion
    }
}
