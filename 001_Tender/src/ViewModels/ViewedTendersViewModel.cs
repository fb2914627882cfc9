/*
 * Shows the tenders the user has viewed, fetched page by page from the "tenders/viewed" endpoint
 * and appended to TendersList after each item is given its icons and its new or closed status.
 * OnAppearing loads only while the list is empty, LoadmoreCommand fetches the page held in
 * PageNumber and appends it, and ListRefresh replaces the list with an empty one, resets
 * PageNumber to 1 and loads again. Row actions either add a tender to the tender box through
 * "tenderBox/add", updating the matching row on success, or open its details page. All requests
 * carry the "UserId" and "ALUID" values from LocalStorage, defaulting to 0.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Tender.Common;
using Tender.Configuration;
using Tender.Model.Request;
using Tender.Model.Response;
using Tender.Resources;
using Tender.View.Tenders;
using Xamarin.Forms;

namespace Tender.ViewModels
{
    public class ViewedTendersViewModel : ViewModelBase
    {
        /// <summary>
        /// _ListItems backs TendersList; assigning a different collection raises a property change,
        /// so bound views switch to the new collection.
        /// </summary>
        CustomObservableCollection<TendersModel> _ListItems;
        public CustomObservableCollection<TendersModel> TendersList
        {
            get
            {
                return _ListItems;
            }
            set
            {
                if (_ListItems != value)
                {
                    _ListItems = value;
                    OnPropertyChanged(nameof(TendersList));
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, IsRefreshing raises a change on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        bool _isRefreshing;
        public bool IsRefreshing 
        { 
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public System.Windows.Input.ICommand FilterCommand { get; set; }
        public Command LoadmoreCommand { get; set; }
        public Command ListRefreshCommand { get; set; }
        public Command cmdAddTenderBox { get; set; }
        public Command DetailCommand { get; set; }
        /// <summary>
        /// PageNumber starts at 1 and TendersList starts empty, which is the state OnAppearing
        /// treats as needing a first load.
        /// </summary>
        public ViewedTendersViewModel()
        {
            PageNumber = 1;
            TendersList = new CustomObservableCollection<TendersModel>();
            FilterCommand = new Command(FilterCall);
            // IsLoadingMore brackets the load. LoadTenders catches its own exceptions, so the flag
            // is always cleared after the await.
            LoadmoreCommand = new Command(async () => { IsLoadingMore = true; await LoadTenders(); IsLoadingMore = false; });
            ListRefreshCommand = new Command(ListRefresh);
            cmdAddTenderBox = new Command(CallForAddtoTenderBox);
            DetailCommand = new Command(CallDetailCommand);
        }
        /// <summary>
        /// Loads only when the list exists and is empty. A null TendersList makes the comparison
        /// false and skips the load, and a filled list is kept as it is when the page appears
        /// again.
        /// </summary>
        public async Task OnAppearing()
        {
            try
            {
                if (TendersList?.Count == 0)
                {
                    await LoadTenders();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        /// <summary>
        /// Swapping in a new collection drops all rows at once. Resetting PageNumber to 1 makes the
        /// next request ask for the first page, and because the new list is empty, that load also
        /// records TotalRecords. IsRefreshing is cleared after the await, which always completes
        /// because LoadTenders handles its own errors.
        /// </summary>
        async void ListRefresh()
        {
            IsRefreshing = true;
            this.TendersList = new CustomObservableCollection<TendersModel>();
            this.PageNumber = 1;
            await LoadTenders();
            IsRefreshing = false;
        }
        /// <summary>
        /// Requests the page held in PageNumber when online. A 200 reply with at least one tender
        /// appends every tender after decorating it; any other code, or a 200 with no tenders,
        /// shows the server's message. Both branches apply the same per-item setup, and only the
        /// first one, taken while the list is still empty, also stores TotalRecords from the reply.
        /// </summary>
        private async Task LoadTenders()
        {
            try
            {
                if (App.IsUserOnline)
                {
                    AlertMessage.ShowLoader();
                    using (HttpClientService<RootTender> clientService = new HttpClientService<RootTender>())
                    {
                        var TenderRequest = new SavedTenderRequest
                        {
                            Page = this.PageNumber,
                            ALUID = LocalStorage.GetValue("ALUID", 0),
                            UserID = LocalStorage.GetValue("UserId", 0)
                        };
                        var response = await clientService.PostAPIAsync("tenders/viewed", TenderRequest);
                        // The loader is hidden before any alert or list update; the finally block
                        // hides it again on every path.
                        AlertMessage.HideLoader();
                        if (response != null)
                        {
                            if (response.Code == 200 && response.Tenders.Count > 0)
                            {
                                if (this.TendersList.Count == 0)
                                {
                                    // TotalRecords is taken from the reply only when filling an
                                    // empty list, that is, on the first load after construction or
                                    // a refresh.
                                    this.TotalRecords = response.TotalRecords;
                                    for (int i = 0; i < response.Tenders.Count; i++)
                                    {
                                        TendersModel x = new TendersModel();
                                        x = response.Tenders.ElementAt(i);
                                        // IsAvailableDate mirrors GotClosingDate. The tender-box
                                        // icon follows IsInTenderBox, and the dot icon follows
                                        // IsViewed.
                                        x.IsAvailableDate = x.GotClosingDate;

                                        if (x.IsInTenderBox)
                                            x.TenderSeletedSource = ImageSource.FromFile("folder_tender_ic_s_9_h.png");
                                        else
                                            x.TenderSeletedSource = ImageSource.FromFile("folderplus.png");

                                        if (x.IsViewed)
                                            x.ViewedImageSource = ImageSource.FromFile("cirlerblue.png");
                                        else
                                            x.ViewedImageSource = ImageSource.FromFile("cirlergray.png");

                                        // To Set Tender model source
                                        if (x.ClosingDate < DateTime.Now)
                                        {
                                            // A past closing date takes precedence over the
                                            // capture date: the tender gets the closed icon and is
                                            // never marked new, however recently it was captured.
                                            x.TenderModeSource = ImageSource.FromFile("folder_close.png");
                                            x.IsNEw = false;
                                        }
                                        else
                                        {
                                            // For new Tender = if tender captured date is 48 hours or less then new
                                            TimeSpan diff1 = DateTime.Now.Subtract(x.CapturedDate);
                                            // Example with a closing date still ahead: a tender
                                            // captured 30 hours ago gives TotalHours 30, which is
                                            // at most 48, so it gets folder_arrow_h.png and IsNEw
                                            // true. One captured 50 hours ago gets open.png and
                                            // IsNEw false.
                                            if (diff1.TotalHours <= 48)
                                            {
                                                x.TenderModeSource = ImageSource.FromFile("folder_arrow_h.png");
                                                x.IsNEw = true;
                                            }
                                            else
                                            {

                                                x.TenderModeSource = ImageSource.FromFile("open.png");
                                                x.IsNEw = false;
                                            }
                                        }
                                        TendersList.Add(x);
                                    }
                                }
                                else
                                {
                                    // This applies the same decoration as above, appending after
                                    // the rows already present, while TotalRecords keeps its
                                    // earlier value.
                                    for (int i = 0; i < response.Tenders.Count; i++)
                                    {
                                        TendersModel x = new TendersModel();
                                        x = response.Tenders.ElementAt(i);
                                        x.IsAvailableDate = x.GotClosingDate;
                                        if (x.IsInTenderBox)
                                            x.TenderSeletedSource = ImageSource.FromFile("folder_tender_ic_s_9_h.png");
                                        else
                                            x.TenderSeletedSource = ImageSource.FromFile("folderplus.png");

                                        if (x.IsViewed)
                                            x.ViewedImageSource = ImageSource.FromFile("cirlerblue.png");
                                        else
                                            x.ViewedImageSource = ImageSource.FromFile("cirlergray.png");
                                        // To Set Tender model source
                                        if (x.ClosingDate < DateTime.Now)
                                        {
                                            x.TenderModeSource = ImageSource.FromFile("folder_close.png");
                                            x.IsNEw = false;
                                        }
                                        else
                                        {
                                            // For new Tender = if tender captured date is 48 hours or less then new
                                            TimeSpan diff1 = DateTime.Now.Subtract(x.CapturedDate);
                                            if (diff1.TotalHours <= 48)
                                            {
                                                x.TenderModeSource = ImageSource.FromFile("folder_arrow_h.png");
                                                x.IsNEw = true;
                                            }
                                            else
                                            {

                                                x.TenderModeSource = ImageSource.FromFile("open.png");
                                                x.IsNEw = false;
                                            }
                                        }
                                        TendersList.Add(x);
                                    }
                                }
                            }
                            else
                            {
                                AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message);
                            }
                        }
                    }
                }
                else
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
                AlertMessage.HideLoader();
            }
            finally
            {
                AlertMessage.HideLoader();
            }
        }
        /// <summary>
        /// Runs as a row's add command, with the row's TendersModel as parameter; any other
        /// parameter does nothing. A tender already marked IsInTenderBox is refused locally with an
        /// alert, and no request is sent. The server's message is shown for every non-null reply,
        /// success or not, but only a 200 marks the row as added.
        /// </summary>
        public async void CallForAddtoTenderBox(object obj)
        {
            try
            {
                if (obj is TendersModel Data)
                {
                    if (Data.IsInTenderBox == true)
                    {
                        AlertMessage.ShowOkAlert(Appresources.lbl_alreadyAddedTender, Appresources.lbl_message);
                        return;
                    }
                    // The request is built before the connectivity check; when offline it is
                    // discarded and the no-connectivity alert is shown.
                    var objTenderbox = new AddTenderBox
                    {
                        TenderID = Data.ID,
                        ALUID = LocalStorage.GetValue("ALUID", 0),
                        UserID = LocalStorage.GetValue("UserId", 0),
                    };
                    if (App.IsUserOnline)
                    {
                        AlertMessage.ShowLoader();
                        using (HttpClientService<Baseclass> clientService = new HttpClientService<Baseclass>())
                        {
                            var response = await clientService.PostAPIAsync("tenderBox/add", objTenderbox);
                            AlertMessage.HideLoader();
                            if (response != null)
                            {
                                if (response.Code == 200)
                                {
                                    // The matching row in TendersList is looked up and updated so
                                    // the icon changes in place; nothing changes if that row is no
                                    // longer in the list, for instance after a refresh.
                                    TendersList.Where(a => a.ID == Data.ID).FirstOrDefault()?.TenderSeletedSource = ImageSource.FromFile("folder_tender_ic_s_9_h.png");
                                    TendersList.Where(a => a.ID == Data.ID).FirstOrDefault()?.IsInTenderBox = true;
                                }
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
                AlertMessage.HideLoader();
            }
        }
        /// <summary>
        /// Writes 5 into the application resource dictionary under "TabSelectedIndex" before
        /// pushing TendersDetailsPage with the selected tender, so the value is already set when
        /// that page is created. A parameter that is not a TendersModel does nothing.
        /// </summary>
        public async void CallDetailCommand(object obj)
        {
            try
            {
                // Pass your data to Detail page
                if (obj is TendersModel data)
                {
                    Application.Current.Resources["TabSelectedIndex"] = 5;
                    await NavigationServices.OpenPage(new TendersDetailsPage(data));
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
        async void FilterCall()
        {
            
        }
    }
}
