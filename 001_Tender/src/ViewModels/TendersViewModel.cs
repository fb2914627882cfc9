/*
 * Drives a paged tender list screen: it posts either a search request or a filter request to the
 * server and turns each returned tender into a row with icon choices. The constructor takes a
 * search request, copies its criteria into a parallel filter request and builds the country picker
 * list. OnAppearing then loads the first page once. The isNormal flag picks which request
 * LoadTenders posts. The filter and country popups report back through MessagingCenter handlers
 * that update the shared requests, reset PageNumber to 1 and reload. Pull-to-refresh and load-more
 * go through the same LoadTenders, which appends to TendersList.
 */
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Tender.Common;
using Tender.Model;
using Tender.Model.Request;
using Tender.Configuration;
using Tender.Model.Response;
using Tender.Resources;
using Tender.View.Tenders;
using Tender.View.CommonView;
using System.Collections.ObjectModel;

namespace Tender.ViewModels
{
    public class TendersViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once the first load in OnAppearing finishes, so later calls to OnAppearing neither
        /// reload nor add duplicate rows.
        /// </summary>
        private bool IsAppeared;
        private CustomObservableCollection<TendersModel> _ListItems;
        /// <summary>
        /// Rows bound to the list. LoadTenders only appends, so a fresh load needs the list cleared
        /// first (ListRefresh, the country handler) or replaced (the filter handler).
        /// </summary>
        public CustomObservableCollection<TendersModel> TendersList
        {
            get { return _ListItems; }
            set
            {
                if (_ListItems != value)
                {
                    _ListItems = value;
                    OnPropertyChanged("TendersList");
                }
            }
        }

        private bool _isRefreshing;
        /// <summary>
        /// Raises a change on every set, even when the value is unchanged. ListRefresh sets it true
        /// before its load and false after.
        /// </summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; OnPropertyChanged("IsRefreshing"); }
        }

        private string _SelectedScope;
        /// <summary>
        /// Text summary of the chosen countries: the first name alone, or the first name plus "+N"
        /// for the rest.
        /// </summary>
        public string SelectedScope
        {
            get { return _SelectedScope; }
            set { _SelectedScope = value; OnPropertyChanged("SelectedScope"); }
        }

        private CustomObservableCollection<CommonPickerModel> _ScopeList;
        public CustomObservableCollection<CommonPickerModel> ScopeList
        {
            get { return _ScopeList; }
            set
            {
                if (_ScopeList != value)
                {
                    _ScopeList = value;
                    OnPropertyChanged("ScopeList");
                }
            }
        }

        /// <summary>
        /// Countries currently chosen, held as entries of ScopeList. Used to mark picker items as
        /// selected when the country popup opens.
        /// </summary>
        private CustomObservableCollection<CommonPickerModel> _SelectedScopeList;
        public CustomObservableCollection<CommonPickerModel> SelectedScopeList
        {
            get { return _SelectedScopeList; }
            set
            {
                if (_SelectedScopeList != value)
                {
                    _SelectedScopeList = value;
                    OnPropertyChanged("SelectedScopeList");
                }
            }
        }

        /// <summary>
        /// Selects the request LoadTenders posts. A value of 1, set in the constructor, posts
        /// objSearchTenders to tenders/search. Any other value, such as the 2 the filter handler
        /// sets, posts tenderFilterModelRequest to tenders/filter.
        /// </summary>
        private int _isNormal;
        public int isNormal
        {
            get
            {
                return _isNormal;
            }
            set
            {
                if (_isNormal != value)
                {
                    _isNormal = value;
                    OnPropertyChanged("isNormal");
                }
            }
        }

        /// <summary>
        /// Filter button icon: filter.png at start, then filter_h.png once a filter result has been
        /// received.
        /// </summary>
        private ImageSource _TenderFilterSeletedSource;
        public ImageSource TenderFilterSeletedSource
        {
            get
            {
                return _TenderFilterSeletedSource;
            }
            set
            {
                if (_TenderFilterSeletedSource != value)
                {
                    _TenderFilterSeletedSource = value;
                    OnPropertyChanged(nameof(TenderFilterSeletedSource));
                }
            }
        }

        public ICommand FilterCommand { get; set; }
        public Command LoadmoreCommand { get; set; }
        public Command ListRefreshCommand { get; set; }
        public Command cmdAddTenderBox { get; set; }
        public Command DetailCommand { get; set; }
        public Command CountryCommand { get; set; }

        /// <summary>
        /// Search criteria passed in by the caller. Page, Countries and Scope are written here as
        /// the user pages and picks countries.
        /// </summary>
        SearchTendersRequest objSearchTenders;
        /// <summary>
        /// Criteria for the tenders/filter endpoint. It starts as a copy of the search fields and
        /// is replaced by the popup's object when a filter is applied.
        /// </summary>
        TenderFilterModelRequest tenderFilterModelRequest;
        public TendersViewModel(SearchTendersRequest searchTendersRequest)
        {
            // Set before the requests are built, so the first request uses search mode and page 1.
            isNormal = 1;
            PageNumber = 1;
            objSearchTenders = searchTendersRequest;
            TenderFilterSeletedSource = "filter.png";
            TendersList = new CustomObservableCollection<TendersModel>();
            FilterCommand = new Command(FilterCall);
            // LoadTenders sends the current PageNumber, which the list screen raises before
            // load-more runs.
            LoadmoreCommand = new Command(async () => { IsLoadingMore = true; await LoadTenders(); IsLoadingMore = false; });
            ListRefreshCommand = new Command(ListRefresh);
            cmdAddTenderBox = new Command(CallForAddtoTenderBox);
            DetailCommand = new Command(CallDetailCommand);
            CountryCommand = new Command(CallCountryCommand);

            // Mirrors the search criteria so the filter popup opens with the same values.
            // SiteInspection, CIDBGrading and OrderBy start fixed at 1. ALUID is not set here; the
            // filter handler sets it.
            tenderFilterModelRequest = new TenderFilterModelRequest();
            tenderFilterModelRequest.Categories = objSearchTenders.Categories;
            tenderFilterModelRequest.Client = objSearchTenders.Client;
            tenderFilterModelRequest.ContractNumber = objSearchTenders.ContractNumber;
            tenderFilterModelRequest.Countries = objSearchTenders.Countries;
            tenderFilterModelRequest.Keywords = objSearchTenders.Keywords;
            tenderFilterModelRequest.KeywordType = objSearchTenders.KeywordType;
            tenderFilterModelRequest.Page = PageNumber;
            tenderFilterModelRequest.Regions = objSearchTenders.Regions;
            tenderFilterModelRequest.Scope = objSearchTenders.Scope;
            tenderFilterModelRequest.TenderID = objSearchTenders.TenderID;
            tenderFilterModelRequest.TenderStatus = objSearchTenders.TenderStatus;
            tenderFilterModelRequest.Days = objSearchTenders.Days;
            tenderFilterModelRequest.UserID = LocalStorage.GetValue("UserId", 0);
            tenderFilterModelRequest.SiteInspection = 1;
            tenderFilterModelRequest.CIDBGrading = 1;
            tenderFilterModelRequest.OrderBy = 1;
            // Runs last because it reads objSearchTenders.Scope and Countries to pick the initial
            // selection. Its exceptions are logged, not thrown.
            SetCountry();
        }

        public async Task OnAppearing()
        {
            try
            {
                // With no search request there is nothing to post, so nothing loads.
                if (objSearchTenders == null)
                {
                    return;
                }
                if (!IsAppeared)
                {
                    await LoadTenders();
                    IsAppeared = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        public void FilteredData()
        {
            // Drops any earlier subscription first, so calling this on each filter tap leaves one
            // handler and one reload per result.
            MessagingCenter.Unsubscribe<FilterViewModel, TenderFilterModelRequest>(this, "Filter");
            MessagingCenter.Subscribe<FilterViewModel, TenderFilterModelRequest>(this, "Filter", async (sender, arg) =>
                   {
                       // From here on LoadTenders uses the filter endpoint, starting again at page
                       // 1.
                       isNormal = 2;
                       PageNumber = 1;
                       TenderFilterSeletedSource = "filter_h.png";
                       // Takes the popup's request, then overwrites its search fields (categories,
                       // client, countries, keywords, scope and so on) with objSearchTenders.
                       // Those fields therefore follow the search and country choices, while the
                       // popup's other fields, Days among them, are kept.
                       tenderFilterModelRequest = arg;
                       tenderFilterModelRequest.UserID = LocalStorage.GetValue("UserId", 0);
                       tenderFilterModelRequest.ALUID = LocalStorage.GetValue("ALUID", 0);
                       tenderFilterModelRequest.Categories = objSearchTenders.Categories;
                       tenderFilterModelRequest.Client = objSearchTenders.Client;
                       tenderFilterModelRequest.ContractNumber = objSearchTenders.ContractNumber;
                       tenderFilterModelRequest.Countries = objSearchTenders.Countries;
                       tenderFilterModelRequest.Keywords = objSearchTenders.Keywords;
                       tenderFilterModelRequest.KeywordType = objSearchTenders.KeywordType;
                       tenderFilterModelRequest.Page = PageNumber;
                       tenderFilterModelRequest.Regions = objSearchTenders.Regions;
                       tenderFilterModelRequest.Scope = objSearchTenders.Scope;
                       tenderFilterModelRequest.TenderID = objSearchTenders.TenderID;
                       tenderFilterModelRequest.TenderStatus = objSearchTenders.TenderStatus;
                       tenderFilterModelRequest.UserID = LocalStorage.GetValue("UserId", 0);
                       // Removes itself after the first result, so later Filter messages are
                       // ignored until FilterCall subscribes again.
                       await Task.Run(() => { MessagingCenter.Unsubscribe<FilterViewModel, TenderFilterModelRequest>(this, "Filter"); });
                       // A new collection rather than Clear, so the bound list gets a property
                       // change. The empty list also lets LoadTenders record TotalRecords again.
                       TendersList = new CustomObservableCollection<TendersModel>();
                       await LoadTenders();
                   });
        }
        private void SetCountry()
        {
            try
            {
                // Builds the picker: countries sorted by name, then an entry with Id 0 standing
                // for all countries at index 0.
                List<CommonPickerModel> ItemsSourceList = CommonMethods.GetCountries().OrderBy(x => x.Name).ToList();
                ItemsSourceList.Insert(0, new CommonPickerModel { Id = 0, Name = "All African Countries" });
                // Moves the country with Id 209 to index 1, straight after the "All African
                // Countries" entry at index 0. The "south-africa" branch below relies on this,
                // because it takes index 1 as its selection. If no country has Id 209, southAfrica
                // is null: Remove does nothing and a null entry is inserted at index 1.
                var southAfrica = ItemsSourceList.FirstOrDefault(x => x.Id == 209);
                ItemsSourceList.Remove(southAfrica);
                ItemsSourceList.Insert(1, southAfrica);
                ScopeList = new CustomObservableCollection<CommonPickerModel>(ItemsSourceList);
                // Chooses the initial selection. Scope south-africa takes the entry at index 1. An
                // empty Countries takes the all-countries entry. Otherwise it takes every entry
                // whose Id is in the comma list. A null Scope throws here, and the catch below
                // logs it.
                if (objSearchTenders.Scope.Equals("south-africa"))
                {
                    SelectedScopeList = new CustomObservableCollection<CommonPickerModel>(ScopeList.Skip(1).Take(1));
                    SelectedScope = SelectedScopeList[0].Name;
                }
                else if (string.IsNullOrEmpty(objSearchTenders.Countries))
                {
                    SelectedScopeList = new CustomObservableCollection<CommonPickerModel>(ScopeList.Take(1));
                    SelectedScope = SelectedScopeList[0].Name;
                }
                else
                {
                    // Ids are compared as strings from Id.ToString(), with no trimming. Countries
                    // "12,5" selects the entries with Ids 12 and 5 in ScopeList order, giving
                    // "FirstName +1". One match gives the name followed by a space. With no
                    // matches SelectedScope is empty. Countries "0" selects the all-countries
                    // entry.
                    List<string> countries = objSearchTenders.Countries.Split(',').ToList();
                    SelectedScopeList = new CustomObservableCollection<CommonPickerModel>(ScopeList.Where(x => countries.Contains(x.Id.ToString())).ToList());
                    SelectedScope = SelectedScopeList.Count > 0 ? string.Format("{0} {1}", SelectedScopeList[0].Name, SelectedScopeList.Count == 1 ? "" : "+" + (SelectedScopeList.Count - 1).ToString()) : string.Empty;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Pull-to-refresh: resets the page to 1 in both requests and in PageNumber. It clears the
        /// rows so LoadTenders refills from the first page and takes TotalRecords again.
        /// </summary>
        async void ListRefresh()
        {
            IsRefreshing = true;
            objSearchTenders.Page = 1;
            PageNumber = 1;
            if (tenderFilterModelRequest != null) tenderFilterModelRequest.Page = 1;
            TendersList.Clear();
            await LoadTenders();
            IsRefreshing = false;
        }

        async Task LoadTenders()
        {
            try
            {
                // When offline it shows an alert and returns; the finally still calls HideLoader
                // although ShowLoader was not called.
                if (!App.IsUserOnline)
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message);
                    return;
                }
                AlertMessage.ShowLoader();

                using (var clientService = new HttpClientService<RootTender>())
                {
                    RootTender response = new RootTender();
                    // A Countries value of "0", the all-countries Id, is sent as empty. The change
                    // stays in objSearchTenders.
                    if (objSearchTenders.Countries == "0")
                    {
                        objSearchTenders.Countries = string.Empty;
                    }
                    if (isNormal == 1)
                    {
                        // The page number is written into whichever request is sent just before
                        // posting, so callers only need to set PageNumber.
                        objSearchTenders.Page = PageNumber;

                        response = await clientService.PostAPIAsync("tenders/search", objSearchTenders);
                    }
                    else
                    {
                        tenderFilterModelRequest.Page = PageNumber;
                        response = await clientService.PostAPIAsync("tenders/filter", tenderFilterModelRequest);
                    }

                    // A null response ends quietly; the finally hides the loader.
                    if (response == null)
                    {
                        return;
                    }
                    // A non-200 code or a page with no tenders shows the server's message. Asking
                    // for a page past the last one therefore also shows an alert.
                    if (response.Code == 200 && response.Tenders.Count > 0)
                    {
                        // TotalRecords is taken only while the list is empty, that is, on the
                        // first page of a fresh load.
                        if (TendersList.Count == 0)
                        {
                            TotalRecords = response.TotalRecords;
                        }

                        for (int i = 0; i < response.Tenders.Count; i++)
                        {
                            TendersModel tender = response.Tenders.ElementAt(i);
                            // Icons per row: the box icon follows IsInTenderBox, and the dot
                            // follows IsViewed.
                            tender.IsAvailableDate = tender.GotClosingDate;
                            if (tender.IsInTenderBox)
                            {
                                tender.TenderSeletedSource = "folder_tender_ic_s_9_h.png";
                            }
                            else
                            {
                                tender.TenderSeletedSource = "folderplus.png";
                            }
                            if (tender.IsViewed)
                            {
                                tender.ViewedImageSource = "cirlerblue.png";
                            }
                            else
                            {
                                tender.ViewedImageSource = "cirlergray.png";
                            }
                            // The closing date is checked first, so a tender captured an hour ago
                            // that has already closed shows as closed, not new. Otherwise,
                            // captured 30 hours ago gives 30 <= 48: arrow icon and IsNEw true.
                            // Captured 50 hours ago gives the open icon. Both checks use local
                            // DateTime.Now.
                            if (tender.ClosingDate < DateTime.Now)
                            {
                                tender.TenderModeSource = "folder_close.png";
                                tender.IsNEw = false;
                            }
                            else if ((DateTime.Now.Subtract(tender.CapturedDate)).TotalHours <= 48)
                            {
                                tender.TenderModeSource = "folder_arrow_h.png";
                                tender.IsNEw = true;
                            }
                            else
                            {
                                tender.TenderModeSource = "open.png";
                                tender.IsNEw = false;
                            }
                            TendersList.Add(tender);

                        }
                    }
                    else
                    {
                        AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
            }
            finally
            {
                AlertMessage.HideLoader();
            }
        }
        /// <summary>
        /// Adds the tapped tender to the user's tender box on the server. A parameter that is not a
        /// TendersModel is ignored. A tender already in the box only gets an alert and sends no
        /// request.
        /// </summary>
        public async void CallForAddtoTenderBox(object obj)
        {
            try
            {
                TendersModel TenderModel = obj as TendersModel;
                if (TenderModel != null)
                {
                    if (TenderModel.IsInTenderBox)
                    {
                        AlertMessage.ShowOkAlert(Appresources.lbl_alreadyAddedTender, Appresources.lbl_message);
                        return;
                    }
                    AddTenderBox addTenderBox = new AddTenderBox();
                    addTenderBox.TenderID = TenderModel.ID;
                    addTenderBox.ALUID = LocalStorage.GetValue("ALUID", 0);
                    addTenderBox.UserID = LocalStorage.GetValue("UserId", 0);
                    if (App.IsUserOnline)
                    {
                        AlertMessage.ShowLoader();
                        using (var clientService = new HttpClientService<Baseclass>())
                        {
                            var response = await clientService.PostAPIAsync("tenderBox/add", addTenderBox);
                            AlertMessage.HideLoader();
                            if (response != null)
                            {
                                if (response.Code == 200)
                                {
                                    // This looks up the row by ID in the current list. If the list
                                    // was replaced while the request was in flight, FirstOrDefault
                                    // returns null and no row changes.
                                    TendersList.AsQueryable().Where(a => a.ID == TenderModel.ID).FirstOrDefault()?.TenderSeletedSource = "folder_tender_ic_s_9_h.png";
                                    TendersList.AsQueryable().Where(a => a.ID == TenderModel.ID).FirstOrDefault()?.IsInTenderBox = true;
                                }
                                // The server message is shown for any non-null response, success
                                // or not. On success the row's icon and flag are updated first.
                                AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message);
                            }
                        }
                    }
                    else
                    {
                        AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
            }
            finally
            {
                // Runs on every path, including the early returns above.
                AlertMessage.HideLoader();
            }
        }
        /// <summary>
        /// Opens the details page for a tapped tender; any other parameter type does nothing.
        /// </summary>
        public async void CallDetailCommand(object obj)
        {
            try
            {
                TendersModel TenderModel = obj as TendersModel;
                if (TenderModel != null)
                {
                    await NavigationServices.OpenPage(new TendersDetailsPage(TenderModel), false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
            }
            finally
            {
                AlertMessage.HideLoader();
            }
        }

        /// <summary>
        /// The Filter subscription is in place before the popup opens, so the popup's result has a
        /// handler. The popup receives the current filter request.
        /// </summary>
        async void FilterCall()
        {
            try
            {
                await Task.Run(() => { FilteredData(); });
                await NavigationServices.ShowPopupPage(new FilterPage(tenderFilterModelRequest), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        /// <summary>
        /// Opens the country picker and reloads when the picker reports a choice.
        /// </summary>
        async void CallCountryCommand()
        {
            try
            {
                // The handler unsubscribes after a result arrives. If the popup closed without
                // sending, the old subscription is dropped here, so one choice reloads once.
                MessagingCenter.Unsubscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "CountrySelection");
                MessagingCenter.Subscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "CountrySelection", async (sender, arg) =>
                         {
                             // An empty choice shows the all-countries entry, while Countries
                             // becomes an empty string from joining no Ids.
                             SelectedScopeList = new CustomObservableCollection<CommonPickerModel>(arg);
                             if (arg.Count == 0)
                             {
                                 SelectedScopeList.Add(ScopeList[0]);
                                 SelectedScope = SelectedScopeList[0].Name;
                             }
                             else
                             {
                                 SelectedScope = SelectedScopeList.Count > 0 ? string.Format("{0} {1}", SelectedScopeList[0].Name, SelectedScopeList.Count == 1 ? "" : "+" + (SelectedScopeList.Count - 1).ToString()) : string.Empty;
                             }
                             PageNumber = 1;
                             // Both requests get scope africa and the chosen Ids, for example
                             // "12,5" for Ids 12 and 5. The next load uses them whichever request
                             // isNormal selects.
                             objSearchTenders.Scope = "africa";
                             objSearchTenders.Countries = string.Join(",", arg.Select(x => x.Id));
                             tenderFilterModelRequest.Scope = objSearchTenders.Scope;
                             tenderFilterModelRequest.Countries = objSearchTenders.Countries;
                             // Clears the rows so the reload starts from page 1 and takes
                             // TotalRecords again.
                             TendersList.Clear();
                             await LoadTenders();
                             MessagingCenter.Unsubscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "CountrySelection");
                         });
                // Marks each ScopeList entry IsSelected when SelectedScopeList contains it. The
                // entries then go to the popup with the CountrySelection key that the handler
                // above listens for.
                await NavigationServices.ShowPopupPage(new PickerPopupPage(new ObservableCollection<CommonPickerModel>(ScopeList.Select(x => { x.IsSelected = SelectedScopeList.Contains(x); return x; }).ToList()), "CountrySelection"), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

    }
}
