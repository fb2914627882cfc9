/*
 * Backs a tender detail screen that starts from a TendersModel summary and, on first appearance,
 * fetches the full detail from "tenders/tenderdetails". The load turns the comma-separated
 * category, region and country IDs into a category list and joined name strings, then sets
 * ShowDetails. The fetched TenderObject is shared state that the print, add-to-box, email,
 * document and site inspection commands all read, so they expect the detail to have loaded first.
 * The summary's IsInTenderBox flag picks the folder icon and blocks repeat adds. Network actions
 * check App.IsUserOnline, show a loader around the post and report problems through alert dialogs
 * and ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tender.Common;
using Tender.Configuration;
using Tender.DependencyServices;
using Tender.Model;
using Tender.Model.Request;
using Tender.Model.Response;
using Tender.Resources;
using Tender.View.CommonView;
using Tender.View.Tenders;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace Tender.ViewModels
{
    /// <summary>
    /// Holds one tender's detail and exposes commands for the detail page; each setter raises a
    /// change only when the value actually differs.
    /// </summary>
    public class TendersDetailViewModel:ViewModelBase
    {
		/// <summary>
		/// Stays false until a detail response succeeds, so the view can keep detail content hidden
		/// while loading or after a failed fetch.
		/// </summary>
		private bool _ShowDetails = false;
		public bool ShowDetails
		{
			get
			{
				return _ShowDetails;
			}

			set
			{
				if (_ShowDetails != value)
				{
					_ShowDetails = value;

					OnPropertyChanged("ShowDetails");
				}
			}
		}

		/// <summary>
		/// Rebuilt as a new collection on every successful load rather than edited in place, so
		/// assigning it raises the change notification.
		/// </summary>
		private CustomObservableCollection<CommonPickerModel> _LstCategories;

		public CustomObservableCollection<CommonPickerModel> LstCategories
		{
			get
			{
				return _LstCategories;
			}

			set
			{
				if (this._LstCategories != value)
				{
					this._LstCategories = value;
					this.OnPropertyChanged("LstCategories");
				}
			}
		}

		/// <summary>
		/// Null until LoadTenderDetail succeeds; OnAppearing uses that null to decide whether a
		/// fetch is still needed.
		/// </summary>
		private TenderDetailModel _TenderObject;

		public TenderDetailModel TenderObject
		{
			get
			{
				return this._TenderObject;
			}
			set
			{
				if (this._TenderObject != value)
				{
					this._TenderObject = value;
					this.OnPropertyChanged("TenderObject");
				}
			}
		}

		/// <summary>
		/// The summary given to the constructor; its ID keys the detail request and its
		/// IsInTenderBox flag is set after a successful add.
		/// </summary>
		private TendersModel _tender;

		public TendersModel tender
		{
			get
			{
				return this._tender;
			}
			set
			{
				if (this._tender != value)
				{
					this._tender = value;
					this.OnPropertyChanged("tender");
				}
			}
		}

		/// <summary>
		/// Text copy of the loaded tender's numeric TenderID.
		/// </summary>
		private string _TenderID;

		public string TenderID
		{
			get
			{
				return _TenderID;
			}
			set
			{
				if (_TenderID != value)
				{
					_TenderID = value;

					OnPropertyChanged("TenderID");
				}
			}
		}
		public Command PrintCommand { get; set; }
        public Command AddToTenderCommand { get; set; }
        public Command EmailCommand { get; set; }
        public Command DocumentCollectionCommand { get; set; }
        public Command cmdPhoneCall { get; set; }
        public Command cmdSendEmail { get; set; }
        public Command OpenSitenInspectionURLCommand { get; set; }

		/// <summary>
		/// Lookup lists filled once in the constructor so each load only filters them to map region
		/// and country IDs to names.
		/// </summary>
		List<CommonPickerModel> lstRegions = new List<CommonPickerModel>();
		List<CommonPickerModel> lstCountries = new List<CommonPickerModel>();
		public TendersDetailViewModel(TendersModel tenderobj)
        {
            tender = new TendersModel();
            tender = tenderobj;
            LstCategories = new CustomObservableCollection<CommonPickerModel>();
            PrintCommand= new Command(PrintEvent);
            AddToTenderCommand = new Command(AddToTenderEvent);
            EmailCommand = new Command(EmailEvent);
            DocumentCollectionCommand = new Command(DocumentCollectionEvent);
            OpenSitenInspectionURLCommand = new Command(OpenSiteInspectionURLEvent);
            lstRegions = CommonMethods.GetRegions();
            lstCountries = CommonMethods.GetCountries();
            // The command parameter is the number to dial and null is ignored; a value containing
            // a slash is never dialed, so "0123 / 4567" does nothing while "0123 4567" opens the
            // dialer.
            cmdPhoneCall = new Command((obj) =>
            {
                try
                {
                    if (obj == null)
                    {
                        return;
                    }


                    if (!obj.ToString().Contains("/"))
                    {
                        PhoneDialer.Open(obj.ToString());
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.LogException(ex);
                }
            });
            // Any non-null parameter opens the same support email draft; the parameter's own value
            // is not used, and the subject carries the stored UserId.
            cmdSendEmail = new Command(async (obj) =>
            {
                try
                {
                    if (obj == null)
                    {
                        return;
                    }

                    var message = new EmailMessage
                    {
                        Subject = "Subscriber Support Required " + LocalStorage.GetValue("UserId", 0),
                        Body = string.Empty,
                        To = new List<string>() { "support@mailhost.example" }
                    };

                    await Email.ComposeAsync(message);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.LogException(ex);
                }

            });

           
        }
        /// <summary>
        /// Fetches only while no detail is held, so returning to the page does not refetch; after a
        /// failed load TenderObject stays null and the next appearance tries again.
        /// </summary>
        public async Task OnAppearing()
        {
            try
            {
                if (TenderObject == null)
                {
                    await LoadTenderDetail();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// When offline, an alert is shown and no request is made; otherwise the summary ID is
        /// posted with the stored UserId and ALUID.
        /// </summary>
        private async Task LoadTenderDetail()
        {
            try
            {
                if (App.IsUserOnline)
                {
                    AlertMessage.ShowLoader("");
                    using (HttpClientService<TendersDetailsResponse> clientService = new HttpClientService<TendersDetailsResponse>())
                    {
                        var request = new TendersDetailRequest();
                        request.TenderID = tender.ID;
                        request.UserID = LocalStorage.GetValue("UserId", 0);
                        request.ALUID = LocalStorage.GetValue("ALUID", 0);
                        var response = await clientService.PostAPIAsync<TendersDetailRequest>("tenders/tenderdetails", request);
                        // The loader is hidden as soon as the post returns, so any alert below is
                        // not shown under it.
                        AlertMessage.HideLoader();
                        if (response != null)
                        {
                            // A 200 code without a Tender body counts as a failure and shows the
                            // server message instead.
                            if (response.Code == 200 && response.Tender != null)
                            {
                                TenderObject = response.Tender;
                                TenderID = TenderObject.TenderID.ToString();
                                // Copies the server's no-date flags into the fields the view binds
                                // to.
                                TenderObject.isClosingDate = TenderObject.NoClosingDate;
                                TenderObject.isInspectionDate = TenderObject.NoSiteInspectionDate;
                                // Chooses the folder icon from the summary's flag, not from the
                                // detail response.
                                if (tender.IsInTenderBox)
                                {
                                    TenderObject.TenderSeletedSource = "folder_tender_ic_s_9_h.png";
                                }
                                else
                                {
                                    TenderObject.TenderSeletedSource = "folderplus.png";
                                }

                                // A tender with no categories (a null IndustryTypeID) gets an empty
                                // category list.
                                var categories = (TenderObject.IndustryTypeID ?? string.Empty).Split(',').ToList();
                                // Keeps the categories whose ID string equals one of the split
                                // parts exactly; for "3,12" IDs 3 and 12 are kept but not 1 or 2.
                                LstCategories = new CustomObservableCollection<CommonPickerModel>(CommonMethods.GetCategories().Where((x) => categories.Contains(x.Id.ToString())));

                                // An empty value or "0" means no regions. Otherwise names are
                                // joined with ", " in the order of the lookup list, not of the
                                // IDs, so "5,2" still lists region 2 before region 5 if that is
                                // their lookup order.
                                if (!string.IsNullOrEmpty(TenderObject.RegionID) && TenderObject.RegionID != "0")
                                {
                                    var regions = TenderObject.RegionID.Split(',').ToList();
                                    TenderObject.Regions = string.Join(", ", lstRegions.Where((x) => regions.Contains(x.Id.ToString())).Select((x) => x.Name));
                                    TenderObject.IsRegions = true;
                                }
                                else
                                {
                                    TenderObject.IsRegions = false;
                                }

                                // Countries follow the same rule as regions: empty or "0" hides
                                // them, any other value maps IDs to names in lookup order.
                                if (!string.IsNullOrEmpty(TenderObject.CountryID) && TenderObject.CountryID != "0")
                                {
                                    var countries = TenderObject.CountryID.Split(',').ToList();
                                    TenderObject.Countries = string.Join(", ", lstCountries.Where((x) => countries.Contains(x.Id.ToString())).Select((x) => x.Name));
                                    TenderObject.IsCountry = true;
                                }
                                else
                                {
                                    TenderObject.IsCountry = false;
                                }
                                TenderObject.HasSiteInspectionURL = !string.IsNullOrEmpty(TenderObject.SiteInspectionURL);
                                // Set last, after every derived field is filled, so the view shows
                                // a complete detail.
                                ShowDetails = true;
                            }
                            else
                            {
                                // Covers both a non-200 code and a 200 with no tender body.
                                AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message, null);
                            }
                        }
                    }
                }
                else
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message, null);
                AlertMessage.HideLoader();
            }
            finally
            {
                AlertMessage.HideLoader();
            }

        }

        /// <summary>
        /// Posts the tender's TenderIDE and hands the returned HTML to the platform PDF converter,
        /// naming the file from TenderID, so TenderID 4711 gives "Tender_4711.pdf". Before a detail
        /// has loaded, reading TenderObject throws and ends in the catch with the generic alert.
        /// </summary>
        private async void PrintEvent()
        {
            try
            {
                if (App.IsUserOnline)
                {
                    AlertMessage.ShowLoader("");
                    using (HttpClientService<PrintTenderResponse> clientService = new HttpClientService<PrintTenderResponse>())
                    {
                        var request = new TenderPrintRequest();
                        request.TenderIDE = TenderObject.TenderIDE;
                        request.UserID = LocalStorage.GetValue("UserId", 0);
                        request.ALUID = LocalStorage.GetValue("ALUID", 0);
                        var response = await clientService.PostAPIAsync<TenderPrintRequest>("tenders/print", request);
                        AlertMessage.HideLoader();
                        if (response != null)
                        {
                            // An empty HTML body is treated like a failed request and shows the
                            // server message.
                            if (response.Code == 200 && !string.IsNullOrEmpty(response.TenderHTML))
                            {
                                string htmlCode = response.TenderHTML;
                                DependencyService.Get<IConvertToPDF>().StrartConverting(htmlCode, "Tender_" + TenderObject.TenderID.ToString() + ".pdf");
                            }
                            else
                            {
                                AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message, null);
                            }
                        }
                    }
                }
                else
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message, null);
                AlertMessage.HideLoader();
            }
            finally
            {
                AlertMessage.HideLoader();
            }

        }

        /// <summary>
        /// Checks connectivity first, then the summary flag; a tender already in the box only shows
        /// the already-added alert and sends no request.
        /// </summary>
        private async void AddToTenderEvent()
        {
            try
            {
                if (App.IsUserOnline)
                {
                    if(tender.IsInTenderBox)
                    {
                        AlertMessage.ShowOkAlert(Appresources.lbl_alreadyAddedTender, Appresources.lbl_message, null);
                        return;
                    }
                    AlertMessage.ShowLoader("");
                    using (HttpClientService<Baseclass> clientService = new HttpClientService<Baseclass>())
                    {
                        var request = new AddTenderBox();
                        request.TenderID = TenderObject.TenderID;
                        request.ALUID = LocalStorage.GetValue("ALUID", 0);
                        request.UserID = LocalStorage.GetValue("UserId", 0);
                        var response = await clientService.PostAPIAsync<AddTenderBox>("tenderBox/add", request);
                        AlertMessage.HideLoader();
                        if (response != null)
                        {
                            // On success the icon and the summary flag both change, so a second
                            // tap takes the already-added path; the server message is shown for
                            // success and failure alike.
                            if (response.Code == 200)
                            {
                                TenderObject.TenderSeletedSource = "folder_tender_ic_s_9_h.png";
                                tender.IsInTenderBox = true;
                                AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message, null);
                            }
                            else
                            {
                                AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message, null);
                            }
                        }
                    }
                }
                else
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message, null);
                AlertMessage.HideLoader();
            }
            finally
            {
                AlertMessage.HideLoader();
            }

        }

        /// <summary>
        /// Opens the email popup for the loaded tender's ID; any failure is only logged.
        /// </summary>
        private async void EmailEvent()
        {
            try
            {
                await NavigationServices.ShowPopupPage(new TenderDetailsByEmailPage(TenderObject.TenderID), true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Pushes the document collection page for the loaded tender's ID; any failure is only
        /// logged.
        /// </summary>
        private async void DocumentCollectionEvent()
        {
            try
            {
                await NavigationServices.OpenPage(new DocumentCollectionPage(TenderObject.TenderID), false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the site inspection URL in the system-preferred browser; HasSiteInspectionURL, set
        /// during the load, is the flag that marks whether one exists, and any exception here is
        /// only logged.
        /// </summary>
        private async void OpenSiteInspectionURLEvent()
        {
            try
            {
                await Browser.OpenAsync(TenderObject.SiteInspectionURL, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
    }
}
