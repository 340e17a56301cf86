/*
 * Drives the PIN pad for a user picked from a list: digits fill four indicator images, and Unlock
 * compares them with the PIN handed in before anything else happens. With a token and a network it
 * then starts a refresh of the organization and user, awaits the supported versions and may show
 * an upgrade alert. It then asks the auth service to unlock and turns the verdict into an alert, a
 * return to login, or navigation to the student list. The offline state comes from the network
 * status, a server health check and later connectivity events, and the navigation paths here
 * unhook the connectivity handler first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Shared;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.Auth
{
    /// <summary>
    /// The PIN pad of the chosen user. Unlocking checks the PIN and the user's account (after
    /// refreshing the organization, the user and the supported app versions when online), sends the
    /// data waiting on the device, and opens the user's student list.
    /// </summary>
    public class PinScreenViewModel : ViewBaseModel
    {
        private const string PageNameAnalytics = "Pin Screen";
        private const int PinLength = 4;
        private const string PinEmptyImage = "pinScreenEmpty";
        private const string PinFilledImage = "pinScreenFilled";
        private const double ActiveElevation = 48;
        private const double InactiveElevation = 1;

        private readonly IOrganizationClient organizationClient;
        private readonly IAuthService authService;
        private readonly IUnitOfWork unitOfWork;
        private readonly IMainPage mainPage;
        private readonly IAuthTokenService authTokenService;
        private readonly IAnalyticsService analyticsService;
        private readonly IRequestProvider requestProvider;
        private readonly IUserClient userClient;
        private readonly ISupportedMobileVersionsClient supportedMobileVersionsClient;
        /// <summary>
        /// Set only by the constructor; ShouldSkipToStudentList does nothing unless it is true.
        /// </summary>
        private readonly bool skipToStudentList;

        /// <summary>
        /// The PIN handed in for the chosen user; Unlock compares the typed digits with it before
        /// any call to the auth service.
        /// </summary>
        private string correctPin;
        private string userId;
        /// <summary>
        /// Digits typed so far, at most PinLength characters; it starts empty, so Length and the
        /// comparisons never see null.
        /// </summary>
        private string enteredPin = string.Empty;
        /// <summary>
        /// True once Unlock is past the local PIN check; it blocks new digits and a second unlock
        /// until the finally block resets it.
        /// </summary>
        private bool isUnlocking;

        private ObservableCollection<string> pinImages;
        private string errorMessage;
        private bool buttonEnabled;
        private string buildNumber;
        private string unsyncedItems;
        private double opacity;
        private double rightSideElevation;
        private bool offlineConnected;

        public PinScreenViewModel(IOrganizationClient organizationClient, IAuthService authService, IUnitOfWork unitOfWork, IMainPage mainPage,
            IAuthTokenService authTokenService, IAnalyticsService analyticsService, IRequestProvider requestProvider, IUserClient userClient,
            ISupportedMobileVersionsClient supportedMobileVersionsClient, string firstName, string lastName, string location, string pin,
            string userId, bool skipToStudentList = false)
        {
            this.organizationClient = organizationClient;
            this.authService = authService;
            this.unitOfWork = unitOfWork;
            this.mainPage = mainPage;
            this.authTokenService = authTokenService;
            this.analyticsService = analyticsService;
            this.requestProvider = requestProvider;
            this.userClient = userClient;
            this.supportedMobileVersionsClient = supportedMobileVersionsClient;
            this.skipToStudentList = skipToStudentList;

            FullName = $"{firstName} {lastName}".Trim();
            Location = location;

            // The collection must hold exactly PinLength items before ClearPin runs below, because
            // ShowPinImages writes to slots 0 to 3 by index.
            PinImages = new ObservableCollection<string>(Enumerable.Repeat(PinEmptyImage, PinLength));
            BuildNumber = mainPage?.GetBuildNumber();
            // Read once here; nothing in this class updates the count while the page stays open.
            UnsyncedItems = $"Unsynced Items: {SynchronizationService.Instance.GetUnsyncedItems()}";

            // Order matters: this call sets ButtonEnabled from the user id alone, and the next
            // recomputes it with the pad's activity. With no user id the opacity is 0.4, which
            // counts as inactive.
            SetCorrectPinForSelectedUser(pin, userId);
            SetOpacityForRightSide(string.IsNullOrEmpty(userId) ? 0.4 : 1);

            // Any access level other than full Internet, such as local or constrained access,
            // counts as offline.
            OfflineConnected = Connectivity.NetworkAccess != NetworkAccess.Internet;
            // A static event: its handler keeps this view model reachable until CleanUp removes
            // it.
            Connectivity.ConnectivityChanged += ConnectivityChanged;
            // Not awaited; it can only turn an online state offline, never the reverse.
            CheckServerHealth();
        }

        #region Properties

        public string FullName { get; }

        public string Location { get; }

        public ObservableCollection<string> PinImages
        {
            get => pinImages;
            set
            {
                pinImages = value;
                RaisePropertyChanged(() => PinImages);
            }
        }

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public bool ButtonEnabled
        {
            get => buttonEnabled;
            set
            {
                buttonEnabled = value;
                RaisePropertyChanged(() => ButtonEnabled);
            }
        }

        public string BuildNumber
        {
            get => buildNumber;
            set
            {
                buildNumber = value;
                RaisePropertyChanged(() => BuildNumber);
            }
        }

        public string UnsyncedItems
        {
            get => unsyncedItems;
            set
            {
                unsyncedItems = value;
                RaisePropertyChanged(() => UnsyncedItems);
            }
        }

        public double Opacity
        {
            get => opacity;
            set
            {
                opacity = value;
                RaisePropertyChanged(() => Opacity);
            }
        }

        public double RightSideElevation
        {
            get => rightSideElevation;
            set
            {
                rightSideElevation = value;
                RaisePropertyChanged(() => RightSideElevation);
            }
        }

        public bool OfflineConnected
        {
            get => offlineConnected;
            set
            {
                offlineConnected = value;
                RaisePropertyChanged(() => OfflineConnected);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new Command with no CanExecute, so the methods
        /// themselves check ButtonEnabled and isUnlocking.
        /// </summary>
        public ICommand DigitCommand => new Command<string>(AddDigit);

        public ICommand ClearCommand => new Command(ClearPin);

        public ICommand UnlockCommand => new Command(async () => await Unlock());

        #endregion

        #region Public methods

        /// <summary>
        /// The user chosen in the user list (the tablet's left pane): its PIN is the one to enter.
        /// </summary>
        public void SetCorrectPinForSelectedUser(string pin, string userId)
        {
            correctPin = pin;
            this.userId = userId;
            ErrorMessage = string.Empty;
            // Digits typed for a user chosen earlier are dropped, so they are never checked
            // against the new PIN.
            ClearPin();
            ButtonEnabled = !string.IsNullOrEmpty(userId);
        }

        /// <summary>
        /// Dims the PIN pad while no user is chosen, and lights it up when one is.
        /// </summary>
        public void SetOpacityForRightSide(double opacity)
        {
            Opacity = opacity;
            // Only full opacity counts as active; for example 0.4 gives the elevation of 1,
            // disables the buttons and clears the pad.
            var active = opacity >= 1;
            RightSideElevation = active ? ActiveElevation : InactiveElevation;
            ButtonEnabled = active && !string.IsNullOrEmpty(userId);
            if (!active)
            {
                ClearPin();
                ErrorMessage = string.Empty;
            }
        }

        /// <summary>
        /// Unhooks the connectivity handler; the logout and navigation paths below call it before
        /// leaving the page.
        /// </summary>
        public void CleanUp()
        {
            Connectivity.ConnectivityChanged -= ConnectivityChanged;
        }

        /// <summary>
        /// When the organization lets students skip the PIN, the signed-in user goes straight to
        /// the student list.
        /// </summary>
        public async void ShouldSkipToStudentList()
        {
            if (!skipToStudentList)
                return;

            analyticsService.TrackAction(PageNameAnalytics, "ShouldSkipToStudentList");
            try
            {
                // When the logged-in lookup returns nothing, the second lookup is tried.
                var token = await authTokenService.GetToken();
                if (string.IsNullOrEmpty(token))
                    token = await authTokenService.GetTokenWithoutLoggedIn();

                var organizationId = authTokenService.GetOrganizationId(token);
                var signedInUserId = authTokenService.GetUserId(token);
                // If either id cannot be read from the token, the PIN pad simply stays on screen.
                if (organizationId.HasValue && signedInUserId.HasValue)
                {
                    CleanUp();
                    mainPage.NavigateToListStudents(organizationId.Value, signedInUserId.Value);
                }
            }
            catch (Exception e)
            {
                // The caller cannot await this async void method, so failures end here and are
                // only tracked.
                analyticsService.TrackErrorByMethodName(e, "ShouldSkipToStudentList");
            }
        }

        #endregion

        #region Private methods

        private void AddDigit(string digit)
        {
            // Taps past four digits are ignored, as are taps while the pad is disabled or an
            // unlock runs.
            if (!ButtonEnabled || isUnlocking || enteredPin.Length >= PinLength)
                return;

            ErrorMessage = string.Empty;
            // The digit text is appended as the binding passes it, without checking that it is a
            // single character.
            enteredPin += digit;
            ShowPinImages();
        }

        private void ClearPin()
        {
            enteredPin = string.Empty;
            ShowPinImages();
        }

        private void ShowPinImages()
        {
            if (PinImages == null)
                return;

            // For example, with "12" entered the images read filled, filled, empty, empty. Setting
            // items by index raises a replace change per slot, so the bound view updates without a
            // new collection.
            for (int i = 0; i < PinLength; i++)
            {
                PinImages[i] = i < enteredPin.Length ? PinFilledImage : PinEmptyImage;
            }
        }

        private async Task Unlock()
        {
            // Stops a second tap from starting another unlock while one is still awaiting.
            if (!ButtonEnabled || isUnlocking)
                return;

            analyticsService.TrackAction(PageNameAnalytics, "Unlock");

            // This local check runs before isUnlocking is set, so its early return needs no reset.
            // A null correctPin never matches a non-empty entry.
            if (string.IsNullOrEmpty(enteredPin) || enteredPin != correctPin)
            {
                ErrorMessage = "Incorrect PIN. Please try again.";
                ClearPin();
                return;
            }

            // Set before the first await, so digits and repeat taps are shut out during the server
            // calls.
            isUnlocking = true;
            ButtonEnabled = false;
            try
            {
                // A user id that is not a GUID throws here and ends in the generic
                // unable-to-unlock message.
                var userGuid = Guid.Parse(userId);
                var token = await authTokenService.GetToken();
                var organizationId = authTokenService.GetOrganizationId(token);

                // The refresh is skipped when offline, without a token, or when the token gives no
                // organization; unlocking then relies on what the device already holds.
                if (!OfflineConnected && !string.IsNullOrEmpty(token) && organizationId.HasValue)
                {
                    await RefreshFromServer(organizationId.Value, userGuid, token);
                }

                // The auth service decides on the same digits again. Its verdicts are checked in
                // this order, so an invalid result wins over a locked account, and a locked one
                // over a deactivated one.
                var login = await authService.Unlock(enteredPin, userId);
                if (!login.IsValid)
                {
                    ErrorMessage = "Incorrect PIN. Please try again.";
                    ClearPin();
                    return;
                }

                if (login.IsAccountLocked || login.IsAccountSuspended)
                {
                    ClearPin();
                    mainPage.DisplayAccountLockedAlert();
                    return;
                }

                if (login.IsAccountDeactivated)
                {
                    ClearPin();
                    mainPage.DisplayAlert("Account Deactivated", "This account has been deactivated. Please contact your administrator.");
                    return;
                }

                // Leaving for the login page needs the connectivity handler removed first, like
                // the navigation below.
                if (login.Logout)
                {
                    CleanUp();
                    mainPage.ReturnToLoginPage(true);
                    return;
                }

                // The selected user is marked as logged in before the sync starts and before
                // navigation.
                await authTokenService.SetSelectedUserAsLoggedIn(login.UserId);

                if (!OfflineConnected)
                {
                    var organization = login.OrganizationId;
                    // Not awaited: the sync runs in the background, navigation does not wait for
                    // it, and its exceptions never reach the catch below.
                    _ = Task.Run(() => SynchronizationService.Instance.SyncVideosAndDataOnPinIn(organization, login.UserId));
                }

                CleanUp();
                mainPage.NavigateToListStudents(login.OrganizationId, login.UserId);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error unlocking");
                analyticsService.TrackErrorByMethodName(e, "Unlock");
                ErrorMessage = "Unable to unlock. Please try again.";
                ClearPin();
            }
            finally
            {
                isUnlocking = false;
                // Runs after the early returns and after navigation too; the pad is enabled again
                // only if a user is chosen and the pad is at full opacity.
                ButtonEnabled = !string.IsNullOrEmpty(userId) && Opacity >= 1;
            }
        }

        /// <summary>
        /// Brings the organization (its account status), the user (PIN, active) and the supported app
        /// versions up to date, and tells the user when a newer version of the app is out.
        /// </summary>
        private async Task RefreshFromServer(Guid organizationId, Guid userGuid, string token)
        {
            // Issues the organization and user requests on a worker thread, then awaits the
            // supported versions request before the repository lookup below.
            await Task.Run(() =>
            {
                organizationClient.GetOrganizationsAsync(organizationId, token, 0);
                userClient.GetUserAsync(organizationId, userGuid, token, 0);
            });
            await supportedMobileVersionsClient.GetSupportedMobileVersions(token);

            // Falls back to "Android" when no device info is set.
            var platform = GlobalSetting.Instance.DeviceInfo?.PlatformName ?? "Android";
            var versions = unitOfWork.SupportedMobileVersionsRepository.GetSupportedMobileVersion(platform);
            var current = mainPage.GetBuildVersion();
            // Example: a CurrentActive of "2.5.0" against a build version of 2.4.9 shows the
            // upgrade alert; an unparsable string, a missing row or a null build version shows
            // nothing. MinimumSupported is not consulted here.
            if (versions != null && current != null && Version.TryParse(versions.CurrentActive, out var latest) && current < latest)
            {
                mainPage.DisplayUpgradeAlert();
            }
        }

        private async void CheckServerHealth()
        {
            // Only a device that seems online is checked; a failed health check marks it offline.
            if (!OfflineConnected)
            {
                OfflineConnected = !await IsDeviceHealthConnected(requestProvider);
            }
        }

        private void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The event can arrive off the UI thread, so the bound property is set on the main
            // thread; this replaces whatever the health check set earlier.
            MainThread.BeginInvokeOnMainThread(() => OfflineConnected = e.NetworkAccess != NetworkAccess.Internet);
        }

        #endregion
    }
}
