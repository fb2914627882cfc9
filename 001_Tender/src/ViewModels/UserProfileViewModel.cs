/*
 * Loads the signed-in subscriber's profile from the "subscribers/profile" endpoint into bindable
 * properties, and posts the edited values back to "subscribers/saveprofile". OnAppearing calls
 * LoadProfileDetail only while ObjUserProfileResponse is still null, so a successful load happens
 * once per view model and a failed one is tried again on the next appearance. LoadProfileDetail
 * copies each response field into its own property, the page edits those properties, and
 * SaveUserProfileData trims, validates and sends them, closing the page once the user acknowledges
 * a successful save. Both requests identify the user by the "UserId" and "ALUID" values in
 * LocalStorage, with 0 as the fallback when a value is absent.
 */
using System;
using System.Threading.Tasks;
using Tender.Common;
using Tender.Configuration;
using Tender.Model.Response;
using Tender.Resources;
using Xamarin.Forms;

namespace Tender.ViewModels
{
    /// <summary>
    /// Every bindable property below follows one pattern: the setter stores the value and raises
    /// OnPropertyChanged only when it differs, so assigning an equal string again causes no change
    /// notification.
    /// </summary>
    public class UserProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the last successful profile response; while it is null, OnAppearing treats the
        /// profile as not loaded and fetches it.
        /// </summary>
        UserProfileResponse _ObjUserProfileResponse;
        public UserProfileResponse ObjUserProfileResponse
        {
            get
            {
                return _ObjUserProfileResponse;
            }
            set
            {
                if (_ObjUserProfileResponse != value)
                {
                    _ObjUserProfileResponse = value;
                    OnPropertyChanged(nameof(ObjUserProfileResponse));
                }
            }
        }
        /// <summary>
        /// UserId is filled from LocalStorage and not from the server reply, and is kept as text.
        /// </summary>
        string _UserId;
        public string UserId
        {
            get
            {
                return _UserId;
            }
            set
            {
                if (_UserId != value)
                {
                    _UserId = value;
                    OnPropertyChanged(nameof(UserId));
                }
            }
        }
        /// <summary>
        /// Username is loaded and sent back on save, but it is neither trimmed nor validated.
        /// </summary>
        string _Username;
        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                if (_Username != value)
                {
                    _Username = value;
                    OnPropertyChanged(nameof(Username));
                }
            }
        }
        string _FirstName;
        public string FirstName
        {
            get
            {
                return _FirstName;
            }
            set
            {
                if (_FirstName != value)
                {
                    _FirstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }
        string _LastName;
        public string LastName
        {
            get
            {
                return _LastName;
            }
            set
            {
                if (_LastName != value)
                {
                    _LastName = value;
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }
        string _Email;
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                if (_Email != value)
                {
                    _Email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }
        string _Telephone;
        public string Telephone
        {
            get
            {
                return _Telephone;
            }
            set
            {
                if (_Telephone != value)
                {
                    _Telephone = value;
                    OnPropertyChanged(nameof(Telephone));
                }
            }
        }
        string _Cell;
        public string Cell
        {
            get
            {
                return _Cell;
            }
            set
            {
                if (_Cell != value)
                {
                    _Cell = value;
                    OnPropertyChanged(nameof(Cell));
                }
            }
        }
        string _PostalAddress;
        public string PostalAddress
        {
            get
            {
                return _PostalAddress;
            }
            set
            {
                if (_PostalAddress != value)
                {
                    _PostalAddress = value;
                    OnPropertyChanged(nameof(PostalAddress));
                }
            }
        }
        string _PostalCode;
        public string PostalCode
        {
            get
            {
                return _PostalCode;
            }
            set
            {
                if (_PostalCode != value)
                {
                    _PostalCode = value;
                    OnPropertyChanged(nameof(PostalCode));
                }
            }
        }
        string _CompanyName;
        public string CompanyName
        {
            get
            {
                return _CompanyName;
            }
            set
            {
                if (_CompanyName != value)
                {
                    _CompanyName = value;
                    OnPropertyChanged(nameof(CompanyName));
                }
            }
        }
        /// <summary>
        /// Optional on save: sent as loaded or edited, without trimming or validation.
        /// </summary>
        string _VarNumberOrIDNumber;
        public string VarNumberOrIDNumber
        {
            get
            {
                return _VarNumberOrIDNumber;
            }
            set
            {
                if (_VarNumberOrIDNumber != value)
                {
                    _VarNumberOrIDNumber = value;
                    OnPropertyChanged(nameof(VarNumberOrIDNumber));
                }
            }
        }
        /// <summary>
        /// The BD_ properties are copied from and back to the same-named response fields; of these,
        /// only BD_EmailAddress is checked on save, and only when it is non-empty.
        /// </summary>
        bool _BD_SendAccountQueries;
        public bool BD_SendAccountQueries
        {
            get
            {
                return _BD_SendAccountQueries;
            }
            set
            {
                if (_BD_SendAccountQueries != value)
                {
                    _BD_SendAccountQueries = value;
                    OnPropertyChanged(nameof(BD_SendAccountQueries));
                }
            }
        }
        string _BD_AccountsContactPerson;
        public string BD_AccountsContactPerson
        {
            get
            {
                return _BD_AccountsContactPerson;
            }
            set
            {
                if (_BD_AccountsContactPerson != value)
                {
                    _BD_AccountsContactPerson = value;
                    OnPropertyChanged(nameof(BD_AccountsContactPerson));
                }
            }
        }
        string _BD_Telephone;
        public string BD_Telephone
        {
            get
            {
                return _BD_Telephone;
            }
            set
            {
                if (_BD_Telephone != value)
                {
                    _BD_Telephone = value;
                    OnPropertyChanged(nameof(BD_Telephone));
                }
            }
        }
        string _BD_EmailAddress;
        public string BD_EmailAddress
        {
            get
            {
                return _BD_EmailAddress;
            }
            set
            {
                if (_BD_EmailAddress != value)
                {
                    _BD_EmailAddress = value;
                    OnPropertyChanged(nameof(BD_EmailAddress));
                }
            }
        }
        /// <summary>
        /// SaveCommand runs the async void SaveUserProfileData, which catches and reports its own
        /// exceptions; BackCommand closes the current page through NavigationServices.
        /// </summary>
        public Command SaveCommand { get; set; }
        public Command BackCommand { get; set; }
        public UserProfileViewModel()
        {
            SaveCommand = new Command(SaveUserProfileData);
            BackCommand = new Command(async () => await NavigationServices.ClosePage());
        }
        /// <summary>
        /// Meant to be called when the page appears; it reloads only while no profile is stored, so
        /// once a load succeeds, edits in the properties are not overwritten when the page appears
        /// again.
        /// </summary>
        public async Task OnAppearing()
        {
            try
            {
                if (ObjUserProfileResponse == null)
                {
                    await LoadProfileDetail();
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.LogException(ex);
            }
        }
        /// <summary>
        /// Fetches the profile when App.IsUserOnline is true and otherwise shows the
        /// no-connectivity alert. The loader is hidden as soon as the request returns, before any
        /// alert is raised, and the finally block hides it again on every path, including
        /// exceptions thrown before the first hide.
        /// </summary>
        private async Task LoadProfileDetail()
        {
            try
            {
                if (App.IsUserOnline)
                {
                    AlertMessage.ShowLoader();
                    using (HttpClientService<UserProfileResponse> clientService = new HttpClientService<UserProfileResponse>())
                    {
                        // UserID and ALUID come from LocalStorage, with 0 as the default when
                        // nothing is stored.
                        RequestBaseClass request = new RequestBaseClass
                        {
                            UserID = LocalStorage.GetValue("UserId", 0),
                            ALUID = LocalStorage.GetValue("ALUID", 0),
                        };
                        var profileResponse = await clientService.PostAPIAsync("subscribers/profile", request);
                        AlertMessage.HideLoader();
                        // A null reply raises no alert and leaves ObjUserProfileResponse null, so
                        // the next OnAppearing tries again; a code other than 200 shows the
                        // server's message instead.
                        if (profileResponse != null)
                        {
                            if (profileResponse.Code == 200)
                            {
                                // Storing the reply marks the profile as loaded. Each field is
                                // then copied into its own string property, so edits change those
                                // properties and not the stored response object.
                                ObjUserProfileResponse = profileResponse;
                                if (ObjUserProfileResponse != null)
                                {
                                    UserId = LocalStorage.GetValue("UserId", 0).ToString();
                                    Username = ObjUserProfileResponse.Username;
                                    FirstName = ObjUserProfileResponse.FirstName;
                                    LastName = ObjUserProfileResponse.LastName;
                                    Email = ObjUserProfileResponse.Email;
                                    Telephone = ObjUserProfileResponse.Telephone;
                                    Cell = ObjUserProfileResponse.Cell;
                                    PostalAddress = ObjUserProfileResponse.PostalAddress;
                                    PostalCode = ObjUserProfileResponse.PostalCode;
                                    CompanyName = ObjUserProfileResponse.CompanyName;
                                    VarNumberOrIDNumber = ObjUserProfileResponse.VarNumberOrIDNumber;
                                    BD_SendAccountQueries = ObjUserProfileResponse.BD_SendAccountQueries;
                                    BD_AccountsContactPerson = ObjUserProfileResponse.BD_AccountsContactPerson;
                                    BD_Telephone = ObjUserProfileResponse.BD_Telephone;
                                    BD_EmailAddress = ObjUserProfileResponse.BD_EmailAddress;
                                }
                            }
                            else
                            {
                                AlertMessage.ShowOkAlert(profileResponse.Message, Appresources.lbl_message);
                            }
                        }
                    }
                }
                else
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message);
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and the generic error is shown; if it was thrown before
                // the reply was stored, ObjUserProfileResponse stays null and the next appearance
                // retries.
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
        /// This is async void because it is the Command's action, so it catches and reports all
        /// exceptions itself. Connectivity is checked first, so nothing is trimmed or validated
        /// while offline.
        /// </summary>
        async void SaveUserProfileData()
        {
            try
            {
                if (!App.IsUserOnline)
                {
                    AlertMessage.ShowOkAlert(Appresources.NoInternetConnectivity, Appresources.lbl_message);
                    return;
                }
                // Trimming runs before validation so a value of only spaces fails the empty checks
                // and trimmed text is what gets saved; a null field stays null.
                FirstName = FirstName?.Trim();
                LastName = LastName?.Trim();
                Email = Email?.Trim();
                CompanyName = CompanyName?.Trim();
                Telephone = Telephone?.Trim();
                Cell = Cell?.Trim();
                PostalAddress = PostalAddress?.Trim();
                PostalCode = PostalCode?.Trim();
                BD_AccountsContactPerson = BD_AccountsContactPerson?.Trim();
                BD_Telephone = BD_Telephone?.Trim();
                BD_EmailAddress = BD_EmailAddress?.Trim();
                // Required fields are checked one at a time in this order: first name, last name,
                // email (present, then well formed), company name, cell and postal address. The
                // first failure shows its toast and returns, so each tap reports at most one
                // problem. For example, an empty LastName together with a malformed Email reports
                // only the last-name message. Telephone and PostalCode are not required.
                if (string.IsNullOrWhiteSpace(FirstName))
                {
                    AlertMessage.ShowToastMessage(Appresources.val_FirstName);
                    return;
                }
                else if (string.IsNullOrWhiteSpace(LastName))
                {
                    AlertMessage.ShowToastMessage(Appresources.val_LastName);
                    return;
                }
                if (string.IsNullOrWhiteSpace(Email))
                {
                    AlertMessage.ShowToastMessage(Appresources.val_Email);
                    return;
                }
                else if (!Validations.IsEmailAddressValid(Email))
                {
                    AlertMessage.ShowToastMessage(Appresources.val_InvalidEmail);
                    return;
                }
                else if (string.IsNullOrWhiteSpace(CompanyName))
                {
                    AlertMessage.ShowToastMessage(Appresources.val_CompanyName);
                    return;
                }
                else if (string.IsNullOrWhiteSpace(Cell))
                {
                    AlertMessage.ShowToastMessage(Appresources.val_CellNo);
                    return;
                }
                else if (string.IsNullOrWhiteSpace(PostalAddress))
                {
                    AlertMessage.ShowToastMessage(Appresources.val_Address);
                    return;
                }
                // The billing email is optional: an empty or missing value skips the format check,
                // a non-empty one must be a valid address.
                if (!string.IsNullOrEmpty(BD_EmailAddress))
                {
                    if (!Validations.IsEmailAddressValid(BD_EmailAddress))
                    {
                        AlertMessage.ShowToastMessage(Appresources.val_InvalidBillingEmail);
                        return;
                    }
                }
                // The loader appears only after every check has passed.
                AlertMessage.ShowLoader();
                using (HttpClientService<Baseclass> clientService = new HttpClientService<Baseclass>())
                {
                    // The save payload reuses the UserProfileResponse type, filled from the
                    // trimmed properties plus the stored UserId and ALUID; the reply is read as
                    // Baseclass, of which only Code and Message are used here.
                    var objUserRequest = new UserProfileResponse
                    {
                        UserID = LocalStorage.GetValue("UserId", 0),
                        ALUID = LocalStorage.GetValue("ALUID", 0),
                        Username = Username,
                        FirstName = FirstName,
                        LastName = LastName,

                        Telephone = Telephone,
                        Email = Email,
                        Cell=Cell,
                        PostalAddress = PostalAddress,
                        PostalCode = PostalCode,
                        CompanyName = CompanyName,
                        VarNumberOrIDNumber = VarNumberOrIDNumber,
                        BD_SendAccountQueries = BD_SendAccountQueries,
                        BD_AccountsContactPerson = BD_AccountsContactPerson,
                        BD_Telephone = BD_Telephone,
                        BD_EmailAddress = BD_EmailAddress
                    };
                    var response = await clientService.PostAPIAsync("subscribers/saveprofile", objUserRequest);
                    // A 200 reply shows the server message and closes the page from the alert's
                    // callback, that is, only after the user dismisses the alert. Any other code
                    // shows the message and keeps the page open with the entered values. A null
                    // reply shows nothing.
                    if (response != null)
                    {
                        if (response.Code == 200)
                        {
                            AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message, async () => {
                                await NavigationServices.ClosePage();
                            });
                        }
                        else
                        {
                            AlertMessage.ShowOkAlert(response.Message, Appresources.lbl_message);
                        }
                    }
                    AlertMessage.HideLoader();
                    return;
                }
            }
            catch(Exception ex)
            {
                // The exception is logged and the generic error is shown; the entered values stay
                // in the properties, so the user can tap save again.
                ExceptionHandler.LogException(ex);
                AlertMessage.ShowOkAlert(Appresources.val_CatchError, Appresources.lbl_message);
            }
            finally
            {
                AlertMessage.HideLoader();
            }
        }
    }
}
