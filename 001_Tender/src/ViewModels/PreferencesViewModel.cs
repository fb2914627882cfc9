/*
 * Backs a preferences screen where the user picks categories, regions, keywords and email and
 * push-notification flags, which are loaded from and saved to the server. On its first appearance
 * it subscribes to three MessagingCenter messages, clears the selection text and posts to
 * subscribers/settings. The reply marks matching items in CategoryList and RegionList as selected
 * and builds comma-joined display strings and id lists. The edit commands open popups with copies
 * of the lists and a message key, and the selection comes back through the subscription for that
 * key, which rebuilds the same strings. Saving posts the id lists, keyword text and flags to
 * subscribers/savesettings, reuses SearchProfiles from the loaded reply, then refreshes tender
 * stats.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Tender.Common;
using Tender.Configuration;
using Tender.Model;
using Tender.Model.Request;
using Tender.Model.Response;
using Tender.Resources;
using Tender.View.CommonView;
using Xamarin.Forms;

namespace Tender.ViewModels
{
    public class PreferencesViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays null until a load returns code 200. OnAppearing treats null as meaning loading is
        /// still needed, and the save reads SearchProfiles from it.
        /// </summary>
        SettingsPrefResponse _objSettingsPrefResponse;
        ObservableCollection<CommonPickerModel> _CategoryList;
        ObservableCollection<CommonPickerModel> _RegionList;
        ObservableCollection<string> _KeywordsList;
        /// <summary>
        /// Each selection is kept twice: as a display string joined with ", " (e.g. "A, B") and,
        /// for categories and regions, as an id string joined with "," (e.g. "3,7"). The id strings
        /// and KeywordsString are what the save sends.
        /// </summary>
        string _CategoryString;
        string _CategoryId;
        string _KeywordsString;
        string _KeywordsId;
        string _LocationString;
        string _LocationId;
        /// <summary>
        /// The flags are copied from the settings reply in LoadSettings and sent back as they stand
        /// in CallForSavePreference.
        /// </summary>
        bool _CategoryEmailSend;
        bool _CategoryEmailType;
        bool _KeywordEmailSend;
        bool _KeywordEmailType;
        bool _KeywordEmailWordType;
        bool _ReceiveKeywordPushNotifications, _ReceiveCategoryPushNotifications;

        #region Properties        
        public SettingsPrefResponse objSettingsPrefResponse { get { return _objSettingsPrefResponse; } set { if (_objSettingsPrefResponse != value) { _objSettingsPrefResponse = value; OnPropertyChanged("objSettingsPrefResponse"); } } }
        public ObservableCollection<CommonPickerModel> CategoryList { get { return _CategoryList; } set { if (_CategoryList != value) { _CategoryList = value; OnPropertyChanged("CategoryList"); } } }
        public ObservableCollection<CommonPickerModel> RegionList { get { return _RegionList; } set { if (_RegionList != value) { _RegionList = value; OnPropertyChanged("RegionList"); } } }
        public ObservableCollection<string> KeywordsList { get { return _KeywordsList; } set { if (_KeywordsList != value) { _KeywordsList = value; OnPropertyChanged("KeywordsList"); } } }

        public string CategoryString { get { return _CategoryString; } set { if (_CategoryString != value) { _CategoryString = value; OnPropertyChanged("CategoryString"); } } }
        public string CategoryId { get { return _CategoryId; } set { if (_CategoryId != value) { _CategoryId = value; OnPropertyChanged("CategoryId"); } } }
        public string KeywordsString { get { return _KeywordsString; } set { if (_KeywordsString != value) { _KeywordsString = value; OnPropertyChanged("KeywordsString"); } } }
        public string KeywordsId { get { return _KeywordsId; } set { if (_KeywordsId != value) { _KeywordsId = value; OnPropertyChanged("KeywordsId"); } } }
        public string LocationString { get { return _LocationString; } set { if (_LocationString != value) { _LocationString = value; OnPropertyChanged("LocationString"); } } }
        public string LocationId { get { return _LocationId; } set { if (_LocationId != value) { _LocationId = value; OnPropertyChanged("LocationId"); } } }
        public bool CategoryEmailSend { get { return _CategoryEmailSend; } set { if (_CategoryEmailSend != value) { _CategoryEmailSend = value; OnPropertyChanged("CategoryEmailSend"); } } }
        public bool CategoryEmailType { get { return _CategoryEmailType; } set { if (_CategoryEmailType != value) { _CategoryEmailType = value; OnPropertyChanged("CategoryEmailType"); } } }
        public bool KeywordEmailSend { get { return _KeywordEmailSend; } set { if (_KeywordEmailSend != value) { _KeywordEmailSend = value; OnPropertyChanged("KeywordEmailSend"); } } }
        public bool KeywordEmailType { get { return _KeywordEmailType; } set { if (_KeywordEmailType != value) { _KeywordEmailType = value; OnPropertyChanged("KeywordEmailType"); } } }
        public bool KeywordEmailWordType { get { return _KeywordEmailWordType; } set { if (_KeywordEmailWordType != value) { _KeywordEmailWordType = value; OnPropertyChanged("KeywordEmailWordType"); } } }
        public bool ReceiveKeywordPushNotifications
        {
            get => _ReceiveKeywordPushNotifications;
            set
            {
                if (_ReceiveKeywordPushNotifications != value)
                {
                    _ReceiveKeywordPushNotifications = value;
                    OnPropertyChanged(nameof(ReceiveKeywordPushNotifications));
                }
            }
        }

        public bool ReceiveCategoryPushNotifications
        {
            get => _ReceiveCategoryPushNotifications;
            set
            {
                if (_ReceiveCategoryPushNotifications != value)
                {
                    _ReceiveCategoryPushNotifications = value;
                    OnPropertyChanged(nameof(ReceiveCategoryPushNotifications));
                }
            }
        }

        #endregion

        #region Commands
        public Command cmdCatedit { get; set; }
        public Command cmdRegionedit { get; set; }
        public Command cmdKeywordsedit { get; set; }
        public Command cmdSave { get; set; }
        public Command cmdCancel { get; set; }
        #endregion

        #region Constructor
        public PreferencesViewModel()
        {
            // Skip(1) leaves out the first entry from GetCategories, and the region list does the
            // same. The empty-selection handlers rebuild the lists in the same way, so the offered
            // choices stay in step.
            CategoryList = new ObservableCollection<CommonPickerModel>(CommonMethods.GetCategories().Skip(1));
            RegionList = new ObservableCollection<CommonPickerModel>(CommonMethods.GetRegions().Skip(1));
            KeywordsList = new ObservableCollection<string>();
            cmdCatedit = new Command(CallForEditCategory);
            cmdRegionedit = new Command(CallForEditRegion);
            cmdKeywordsedit = new Command(CallForEditKeywords);
            // Command takes a void action, so the Task-returning save is wrapped in an async
            // lambda; its errors are handled by the method's own try block.
            cmdSave = new Command(async () => await CallForSavePreference());
            cmdCancel = new Command(CallForBack);
        }


        #endregion

        public async Task OnAppearing()
        {
            try
            {
                // Loading runs only while no settings reply is stored, so after a successful load
                // later appearances keep the current selections. If a load fails the reply stays
                // null, and the next appearance subscribes and loads again.
                if (objSettingsPrefResponse == null)
                {
                    BindSelectedData();
                    // The strings are cleared before loading because LoadSettings appends to them;
                    // without the reset, a repeated load would add names onto the old text.
                    LocationString = string.Empty;
                    LocationId = string.Empty;
                    CategoryString = string.Empty;
                    CategoryId = string.Empty;
                    KeywordsList = new ObservableCollection<string>();
                    KeywordsString = string.Empty;
                    await LoadSettings();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #region Methods
        /// <summary>
        /// Registers this instance for three MessagingCenter messages whose keys must match the
        /// ones passed to the popups in the edit methods. Each handler turns the returned selection
        /// into the display and id strings.
        /// </summary>
        public void BindSelectedData()
        {
            // Only messages with this key sent by a PickerPopupViewModel reach the handler. The
            // argument is copied into a new list first.
            MessagingCenter.Subscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "PreferanceCategorySelection", async (sender, arg) =>
            {
                List<CommonPickerModel> SelectedCat = new List<CommonPickerModel>(arg);
                if (SelectedCat.Count > 0)
                {
                    CategoryString = string.Empty;
                    CategoryId = string.Empty;
                    // Example: selected ids 3 and 7 named A and B build "A, B, " and "3,7,", and
                    // the trims after the loop leave "A, B" and "3,7".
                    for (int i = 0; i < SelectedCat.Count(); i++)
                    {
                        // Each selected Id must exist in CategoryList because this line
                        // dereferences the match directly. The trim after the loop also needs at
                        // least one appended name.
                        CategoryList.Where(a => a.Id == SelectedCat.ElementAt(i).Id).FirstOrDefault().IsSelected = true;
                        var Item = CategoryList.Where(a => a.Id == SelectedCat.ElementAt(i).Id).FirstOrDefault();
                        if (Item != null)
                        {
                            CategoryString = CategoryString + Item.Name + ", ";
                            CategoryId = CategoryId + Item.Id + ",";
                        }
                    }
                    // Removes the trailing ", " (two characters), and the next line removes the
                    // trailing ",".
                    CategoryString = CategoryString.Remove((CategoryString.Length - 2), 2);
                    CategoryId = CategoryId.Remove((CategoryId.Length - 1), 1);
                }
                else
                {
                    // An empty selection replaces CategoryList with a freshly built list instead
                    // of clearing IsSelected item by item, and it empties both strings.
                    CategoryList = new ObservableCollection<CommonPickerModel>(CommonMethods.GetCategories().Skip(1));
                    CategoryString = string.Empty;
                    CategoryId = string.Empty;
                }
            });

            // Works like the category handler but uses RegionList and writes LocationString and
            // LocationId.
            MessagingCenter.Subscribe<PickerPopupViewModel, List<CommonPickerModel>>(this, "PreferanceRegionSelection", async (sender, arg) =>
            {
                List<CommonPickerModel> SelectedRegion = new List<CommonPickerModel>(arg);
                if (SelectedRegion.Count > 0)
                {
                    LocationString = string.Empty;
                    LocationId = string.Empty;
                    for (int i = 0; i < SelectedRegion.Count(); i++)
                    {
                        RegionList.Where(a => a.Id == SelectedRegion.ElementAt(i).Id).FirstOrDefault().IsSelected = true;
                        var Item = RegionList.Where(a => a.Id == SelectedRegion.ElementAt(i).Id).FirstOrDefault();
                        if (Item != null)
                        {
                            LocationString = LocationString + Item.Name + ", ";
                            LocationId = LocationId + Item.Id + ",";
                        }
                    }
                    LocationString = LocationString.Remove((LocationString.Length - 2), 2);
                    LocationId = LocationId.Remove((LocationId.Length - 1), 1);
                }
                else
                {
                    RegionList = new ObservableCollection<CommonPickerModel>(CommonMethods.GetRegions().Skip(1));
                    LocationString = string.Empty;
                    LocationId = string.Empty;
                }
            });

            // Accepts this key only from KeywordsViewModel. It replaces KeywordsList with the
            // returned strings in order and joins them into KeywordsString, so "road" and "bridge"
            // give "road, bridge". Unlike the load, these words are not trimmed.
            MessagingCenter.Subscribe<KeywordsViewModel, List<string>>(this, "PreferanceKeywordSelection", async (sender, arg) =>
            {
                List<string> SelectedKeyWord = new List<string>(arg);
                if (SelectedKeyWord.Count > 0)
                {
                    KeywordsString = string.Empty;
                    KeywordsList = new ObservableCollection<string>();
                    for (int i = 0; i < SelectedKeyWord.Count(); i++)
                    {
                        KeywordsList.Add(SelectedKeyWord.ElementAt(i));
                        KeywordsString = KeywordsString + SelectedKeyWord.ElementAt(i) + ", ";
                    }
                    KeywordsString = KeywordsString.Remove((KeywordsString.Length - 2), 2);
                }
                else
                {
                    KeywordsList = new ObservableCollection<string>();
                    KeywordsString = string.Empty;
                }
            });
        }

        /// <summary>
        /// Fetches the saved preferences for the user whose ALUID and UserId are in LocalStorage (0
        /// when absent), then maps them onto the flags, list selections and strings. A null
        /// response leads to nothing further, and a code other than 200 shows the server message.
        /// </summary>
        async Task LoadSettings()
        {
            try
            {
                // When offline, no request is made and only the connectivity alert appears.
                if (App.IsUserOnline)
                {
                    AlertMessage.ShowLoader("");
                    using (var clientService = new HttpClientService<SettingsPrefResponse>())
                    {
                        RequestBaseClass req = new RequestBaseClass { ALUID = LocalStorage.GetValue("ALUID", 0), UserID = LocalStorage.GetValue("UserId", 0) };
                        var response = await clientService.PostAPIAsync("subscribers/settings", req);
                        if (response != null)
                        {
                            if (response.Code == 200)
                            {
                                // Storing the reply first makes later OnAppearing calls skip
                                // loading.
                                objSettingsPrefResponse = response;
                                CategoryEmailSend = objSettingsPrefResponse.CategoryEmailSend;
                                CategoryEmailType = objSettingsPrefResponse.CategoryEmailType;
                                KeywordEmailSend = objSettingsPrefResponse.KeywordEmailSend;
                                KeywordEmailType = objSettingsPrefResponse.KeywordEmailType;
                                KeywordEmailWordType = objSettingsPrefResponse.KeywordEmailWordType;
                                ReceiveKeywordPushNotifications = objSettingsPrefResponse.ReceiveKeywordPushNotifications;
                                ReceiveCategoryPushNotifications = objSettingsPrefResponse.ReceiveCategoryPushNotifications;
                                if (!string.IsNullOrEmpty(objSettingsPrefResponse.Categories))
                                {
                                    // Categories arrives as ids joined by commas. Convert.ToInt32
                                    // throws on any part that is not a number, which lands in the
                                    // catch and shows the generic error alert.
                                    var catIds = objSettingsPrefResponse.Categories.Split(',').Select(n => Convert.ToInt32(n)).ToArray();
                                    for (int i = 0; i < catIds.Count(); i++)
                                    {
                                        // Ids with no match in CategoryList are skipped, so they
                                        // are left out of CategoryId and not sent on the next
                                        // save. Example: "3,99" with only 3 known, named A, gives
                                        // "A" and "3".
                                        if (CategoryList.Where(a => a.Id == catIds.ElementAt(i)).FirstOrDefault() != null)
                                        {
                                            CategoryList.Where(a => a.Id == catIds.ElementAt(i)).FirstOrDefault().IsSelected = true;
                                        }
                                        var Item = CategoryList.Where(a => a.Id == catIds.ElementAt(i)).FirstOrDefault();
                                        if (Item != null)
                                        {
                                            CategoryString = CategoryString + Item.Name + ", ";
                                            CategoryId = CategoryId + Item.Id + ",";
                                        }
                                    }
                                    // The Contains checks guard the trims: when no id matched, the
                                    // strings are still empty and there is nothing to remove.
                                    if (CategoryString.Contains(","))
                                    {
                                        CategoryString = CategoryString.Remove((CategoryString.Length - 2), 2);
                                    }
                                    if (CategoryId.Contains(","))
                                    {
                                        CategoryId = CategoryId.Remove((CategoryId.Length - 1), 1);
                                    }
                                }

                                if (!string.IsNullOrEmpty(objSettingsPrefResponse.Regions))
                                {
                                    // Regions are parsed and matched the same way as categories,
                                    // filling LocationString and LocationId from RegionList.
                                    var regionIds = objSettingsPrefResponse.Regions.Split(',').Select(n => Convert.ToInt32(n)).ToArray();
                                    if (regionIds.Count() > 0)
                                    {
                                        for (int i = 0; i < regionIds.Count(); i++)
                                        {
                                            if (RegionList.Where(a => a.Id == regionIds.ElementAt(i)).FirstOrDefault() != null)
                                            {
                                                RegionList.Where(a => a.Id == regionIds.ElementAt(i)).FirstOrDefault().IsSelected = true;
                                            }
                                            var Item = RegionList.Where(a => a.Id == regionIds.ElementAt(i)).FirstOrDefault();
                                            if (Item != null)
                                            {
                                                LocationString = LocationString + Item.Name + ", ";
                                                LocationId = LocationId + Item.Id + ",";
                                            }
                                        }
                                        if (LocationString.Contains(","))
                                        {
                                            LocationString = LocationString.Remove((LocationString.Length - 2), 2);
                                        }
                                        if (LocationId.Contains(","))
                                        {
                                            LocationId = LocationId.Remove((LocationId.Length - 1), 1);
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(objSettingsPrefResponse.Keywords))
                                {
                                    // Each keyword is trimmed for the list and for KeywordsString,
                                    // so "a, b" is saved again as "a, b".
                                    var keywords = objSettingsPrefResponse.Keywords.Split(',');
                                    for (int i = 0; i < keywords.Count(); i++)
                                    {
                                        // KeywordsList is not cleared here; OnAppearing gives it a
                                        // new empty collection before each load.
                                        KeywordsList.Add(keywords[i].Trim());
                                        KeywordsString = KeywordsString + keywords.ElementAt(i).Trim() + ", ";
                                    }
                                    if (KeywordsString.Contains(","))
                                    {
                                        KeywordsString = KeywordsString.Remove((KeywordsString.Length - 2), 2);
                                    }
                                }
                            }
                            else
                            {
                                // A non-200 code shows the server's message and leaves the flags,
                                // lists and strings unchanged.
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
                // The catch hides the loader and the finally hides it again, so the loader is
                // closed whether or not the load throws.
                ex.LogException();
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
                AlertMessage.HideLoader();
            }
            finally
            {
                AlertMessage.HideLoader();
            }
        }

        /// <summary>
        /// The picker gets a new collection holding the same CommonPickerModel objects, so any
        /// change the popup makes to an item's IsSelected also shows in CategoryList. The chosen
        /// items come back through the "PreferanceCategorySelection" subscription. Because this is
        /// async void, a failure is only logged.
        /// </summary>
        async void CallForEditCategory(object obj)
        {
            try
            {
                await NavigationServices.ShowPopupPage(new PickerPopupPage(new ObservableCollection<CommonPickerModel>(CategoryList), "PreferanceCategorySelection"));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Same as the category picker, but for RegionList and the "PreferanceRegionSelection" key.
        /// </summary>
        async void CallForEditRegion(object obj)
        {
            try
            {
                await NavigationServices.ShowPopupPage(new PickerPopupPage(new ObservableCollection<CommonPickerModel>(RegionList), "PreferanceRegionSelection"));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// The keyword popup gets its own copy of KeywordsList, so edits there leave this list
        /// untouched until the "PreferanceKeywordSelection" message replaces it.
        /// </summary>
        async void CallForEditKeywords(object obj)
        {
            try
            {
                await NavigationServices.ShowPopupPage(new KeywordPopupScreen(
                                new ObservableCollection<string>(KeywordsList), "PreferanceKeywordSelection"));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Sends the current selection to subscribers/savesettings: CategoryId and LocationId as
        /// comma-joined ids and KeywordsString as ", "-joined words, along with the flags.
        /// </summary>
        async Task CallForSavePreference()
        {
            try
            {
                if (App.IsUserOnline)
                {
                    AlertMessage.ShowLoader("");
                    using (var clientService = new HttpClientService<Baseclass>())
                    {
                        // SearchProfiles is read from the loaded reply, so a save needs a
                        // successful load first. With a null reply the access throws and the catch
                        // shows the generic error.
                        var RequestBody = new SavePreferencesRequest
                        {
                            ALUID = LocalStorage.GetValue("ALUID", 0),
                            UserID = LocalStorage.GetValue("UserId", 0),
                            Categories = CategoryId,
                            Keywords = KeywordsString,
                            Regions = LocationId,
                            CategoryEmailSend = CategoryEmailSend,
                            CategoryEmailType = CategoryEmailType,
                            KeywordEmailSend = KeywordEmailSend,
                            KeywordEmailType = KeywordEmailType,
                            KeywordEmailWordType = KeywordEmailWordType,
                            SearchProfiles = objSettingsPrefResponse.SearchProfiles,
                            ReceiveKeywordPushNotifications = ReceiveKeywordPushNotifications,
                            ReceiveCategoryPushNotifications = ReceiveCategoryPushNotifications
                        };
                        var response = await clientService.PostAPIAsync("subscribers/savesettings", RequestBody);
                        // Any non-null reply refreshes tender stats and then shows the server's
                        // message, whatever its code.
                        if (response != null)
                        {
                            await CommonMethods.CallforTenderStats();
                            AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message);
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
                // As in LoadSettings, the loader is hidden both here and in the finally, so it
                // closes whether or not the save throws.
                ex.LogException();
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
                AlertMessage.HideLoader();
            }
            finally
            {
                AlertMessage.HideLoader();
            }
        }

        /// <summary>
        /// Closes the page without sending anything. If closing throws, it logs the error, shows
        /// the generic alert and hides the loader.
        /// </summary>
        async void CallForBack()
        {
            try
            {
                await NavigationServices.ClosePage();
            }
            catch (Exception ex)
            {
                ex.LogException();
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
                AlertMessage.HideLoader();
            }
        }
        #endregion
    }
}
