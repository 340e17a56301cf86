/*
 * Drives the sign-in screen. It builds an OAuth authorization URL for the login view and watches
 * each URL that view navigates to. When a URL starts with the app's callback scheme, it exchanges
 * the code for tokens, registers the device and user, syncs organization and student data, and
 * opens user selection. The constructor reads registration state and stored user ids synchronously
 * and records in offlineConnected whether the device starts without internet. A connectivity
 * handler, attached by AddHandlers and detached by RemoveHandlers, keeps that flag current and
 * resets a sign-in that is in progress. Failed registration or sync steps go through
 * ProcessRegistrationError, which clears the session and restarts sign-in.
 */
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.Shared;
using IdentityModel.Client;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.Auth
{
    public class LoginViewModel : ViewBaseModel
    {
        #region Commands

        /// <summary>
        /// Sign in command
        /// </summary>
        public ICommand SignInCommand => new Command(() => { SignIn(); });

        /// <summary>
        /// Navigate command
        /// </summary>
        public ICommand NavigateCommand => new Command<string>(async (url) => await NavigateAsync(url));

        /// <summary>
        /// Each execution counts one tap toward the threshold in NavigateToBackDoor.
        /// </summary>
        public ICommand NavigateToBackDoorCommand => new Command(NavigateToBackDoor);

        /// <summary>
        /// Skip this step here and proceed to the next step button command
        /// </summary>
        public ICommand SkipStepCommand => new Command(SkipStep);

        #endregion

        #region Fields

        private readonly IIdentityService identityService;

        private readonly IInternetConnectivity connectivity;

        private readonly IMainPage mainPageService;

        private readonly IAuthService authService;

        private readonly IAuthTokenService authTokenService;

        private readonly ICookieService cookieService;

        private readonly IAnalyticsService analyticsService;

        private readonly IAuthProvider authProvider;

        private readonly ISynchronizationProvider provider;

        private string authUrl;
        private bool isValid;
        private bool isLogin;
        private bool skipThisStepVisible;

        /// <summary>
        /// Counts NavigateToBackDoor calls since the back door screen last opened. It goes back to
        /// zero when the fifth call opens that screen.
        /// </summary>
        private int backDoorCount;

        private const string PageNameAnalytics = "Login";

        /// <summary>
        /// Chooses the argument passed to NavigateToUserSelectionScreen when SkipStep or
        /// ShouldNavigateToUserSelection routes a registered user.
        /// </summary>
        private bool skipToStudentList = false;

        /// <summary>
        /// Private offline flag read by NavigateAsync and ShouldNavigateToUserSelection. It is set
        /// at construction and by CheckConnectivity. The public OfflineConnected changes only
        /// inside CheckConnectivity.
        /// </summary>
        private bool offlineConnected;

        /// <summary>
        /// Cached result of authService.IsRegistered. SkipStep and ShouldNavigateToUserSelection
        /// refresh it. CheckConnectivity reads it to choose between raising OfflineConnected and
        /// showing the no-internet alert.
        /// </summary>
        private bool isRegistered;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets login url
        /// </summary>
        public string LoginUrl
        {
            get
            {
                return authUrl;
            }
            set
            {
                authUrl = value;
                RaisePropertyChanged(() => LoginUrl);
            }
        }

        /// <summary>
        /// Gets or sets is valid
        /// </summary>
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        public bool IsLogin
        {
            get
            {
                return isLogin;
            }
            set
            {
                isLogin = value;
                RaisePropertyChanged(() => IsLogin);
            }
        }

        public bool SkipThisStepVisible
        {
            get
            {
                return skipThisStepVisible;
            }
            set
            {
                skipThisStepVisible = value;
                RaisePropertyChanged(() => SkipThisStepVisible);
            }
        }

        public bool IsFromLogout { get; set; }

        /// <summary>
        /// An auto property, so assigning it raises nothing by itself. CheckConnectivity raises the
        /// change notification explicitly after each assignment.
        /// </summary>
        public bool OfflineConnected { get; set; }

        /// <summary>
        /// When true, construction clears cookies and SkipStep opens user selection with false.
        /// ShouldNavigateToUserSelection also skips navigation in this case.
        /// ProcessRegistrationError sets this to true before restarting sign-in.
        /// </summary>
        public bool IsAddingUser { get; set; }


        #endregion

        /// <summary>
        /// Initializes an instance of the <see cref="LoginViewModel"/> class
        /// </summary>
        /// <param name="authService"></param>
        /// <param name="identityService"></param>
        /// <param name="mainPageService"></param>
        /// <param name="authTokenService"></param>
        /// <param name="connectivity"></param>
        public LoginViewModel(IIdentityService identityService, IAuthService authService, IAuthProvider authProvider,
           IMainPage mainPageService, IAuthTokenService authTokenService, IInternetConnectivity connectivity, ICookieService cookieService,
           IAnalyticsService analyticsService, ISynchronizationProvider provider, bool isAddingUser = false, bool skipToStudentList = false)
        {
            this.identityService = identityService;
            this.authService = authService;
            this.authProvider = authProvider;
            this.mainPageService = mainPageService;
            this.authTokenService = authTokenService;
            this.connectivity = connectivity;
            this.cookieService = cookieService;
            this.analyticsService = analyticsService;
            this.skipToStudentList = skipToStudentList;
            this.provider = provider;
            // IsValid starts true. SignIn sets it false once an authorization URL is issued, and
            // the offline and error paths set it back to true.
            IsValid = true;
            // A constructor cannot await, so this blocks the calling thread until the registration
            // lookup completes.
            isRegistered = authService.IsRegistered().GetAwaiter().GetResult();

            try
            {
                NetworkAccess internetConn = Connectivity.NetworkAccess;
                // Only NetworkAccess.Internet counts as online. Any other level, such as Local or
                // ConstrainedInternet, marks the view model offline from the start.
                if (internetConn == NetworkAccess.Internet)
                {
                    offlineConnected = false;
                }
                else
                {
                    offlineConnected = true;
                }
                IsIncompatibleDevice();
            }
            catch (Exception ex)
            {
                // Failures while reading connectivity or display info are only reported to
                // analytics, and construction continues.
                analyticsService.TrackErrorByMethodName(ex, "LoginViewModel");
            }

            IsAddingUser = isAddingUser;

            if (IsAddingUser == true)
            {
                // Clearing cookies here keeps the login page from resuming the session of a user
                // who is already signed in.
                cookieService.ClearCookies();
            }
            // Also blocks synchronously.
            List<Guid> userIds = authTokenService.GetAuthenticatedUserIds().GetAwaiter().GetResult();
            // The skip button shows only when at least one authenticated user id is stored. For
            // example, one saved user gives Count 1, so the button is visible.
            SkipThisStepVisible = (userIds.Count > 0);
        }

        public void AddHandlers()
        {
            // ConnectivityChanged is a static event, so the subscription keeps this instance
            // reachable until RemoveHandlers detaches it. Each AddHandlers call adds one more
            // subscription.
            Connectivity.ConnectivityChanged += CheckConnectivity;
        }

        /// <summary>
        /// Refreshes isRegistered before choosing a route. If IsAddingUser, isRegistered and
        /// skipToStudentList are all false, nothing happens.
        /// </summary>
        private async void SkipStep()
        {
            analyticsService.TrackAction(PageNameAnalytics, "SkipStep");
            isRegistered = await authService.IsRegistered();
            // Check first if isAdding user is true
            if (IsAddingUser == true)
            {
                try
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    // Navigation is posted to the main thread. When adding a user, the argument is
                    // always false, whatever skipToStudentList holds.
                    MainThread.BeginInvokeOnMainThread(() => mainPageService?.NavigateToUserSelectionScreen(false));
#pragma warning restore CS0618 // Type or member is obsolete
                }
                catch (Exception ex)
                {
                    analyticsService.TrackErrorByMethodName(ex, "SkipStep");
                }
            }
            // Then check if the user is previously registered or skipToStudentList is true.
            // This will redirect the user to Student Case Selection Screen
            else if (isRegistered || skipToStudentList == true)
            {
                try
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    MainThread.BeginInvokeOnMainThread(() => mainPageService?.NavigateToUserSelectionScreen(skipToStudentList));
#pragma warning restore CS0618 // Type or member is obsolete
                }
                catch (Exception ex)
                {
                    analyticsService.TrackErrorByMethodName(ex, "SkipStep");
                }
            }
        }

        private void SignIn()
        {
            try
            {
                analyticsService.TrackAction(PageNameAnalytics, "SignInAsync");
                // When offline, the login flags return to their idle values so no login URL is
                // shown.
                if (!connectivity.CanConnect())
                {
                    mainPageService?.DisplayNoInternetAlert();
                    IsLogin = false;
                    IsValid = true;
                }
                else
                {
                    // IsBusy stays true until NavigateAsync or CheckConnectivity clears it.
                    // CheckConnectivity uses it to detect a sign-in cut off by loss of network.
                    IsBusy = true;
                    // Cookies are cleared before each new authorization request, so the login page
                    // starts without an earlier session.
                    cookieService?.ClearCookies();
                    LoginUrl = identityService.CreateAuthorizationRequest();
                    IsValid = false;
                    IsLogin = true;
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackErrorByMethodName(ex, "SignInAsync");
            }
        }

        public async Task ShouldNavigateToUserSelection()
        {
            // Re-reads registration state instead of trusting the value cached at construction.
            isRegistered = await authService.IsRegistered();
            if (isRegistered)
            {
                if (!IsAddingUser)
                {
                    try
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        MainThread.BeginInvokeOnMainThread(() => mainPageService?.NavigateToUserSelectionScreen(skipToStudentList));
#pragma warning restore CS0618 // Type or member is obsolete
                    }
                    catch (Exception ex)
                    {
                        analyticsService.TrackErrorByMethodName(ex, "ShouldNavigateToUserSelection");
                    }
                }
            }
            else if (!isRegistered && offlineConnected == true)
            {
                mainPageService?.DisplayNoInternetAlert();
            }
        }

        public void NavigateToBackDoor()
        {
            analyticsService.TrackAction(PageNameAnalytics, "NavigateToBackDoor");
            // Calls one to four only record analytics. The fifth opens the back door screen and
            // resets the count, so the next opening needs five more calls.
            backDoorCount++;

            if (backDoorCount >= 5)
            {
                mainPageService?.NavigateToBackDoorScreen();
                backDoorCount = 0;
            }
        }

        private void CheckConnectivity(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
#pragma warning disable CS0618 // Type or member is obsolete
                // The body runs on the main thread because it changes bound properties and may
                // show alerts.
                MainThread.BeginInvokeOnMainThread(() =>
#pragma warning restore CS0618 // Type or member is obsolete
                {
                    if (!connectivity.CanConnect())
                    {
                        offlineConnected = true;

                        if (isRegistered)
                        {
                            this.OfflineConnected = true;
                            RaisePropertyChanged(() => OfflineConnected);
                        }
                        else
                        {
                            mainPageService?.DisplayNoInternetAlert();
                        }

                        // IsBusy true means a login URL was already issued. The flags are reset
                        // and SignIn is called again, and while the network is still down SignIn
                        // takes its offline branch.
                        if (IsBusy == true)
                        {
                            IsValid = true;
                            IsLogin = false;
                            IsBusy = false;
                            SignIn();
                        }

                        // This return ends only the posted lambda.
                        return;
                    }
                    else
                    {
                        // Regaining the network clears both the private flag and the bound
                        // property, whether or not the device is registered.
                        offlineConnected = false;
                        this.OfflineConnected = false;
                        RaisePropertyChanged(() => OfflineConnected);
                    }
                });
            }
            catch (Exception ex)
            {
                analyticsService.TrackErrorByMethodName(ex, "CheckConnectivity");
            }
        }

        public void RemoveHandlers()
        {
            // Must pair with AddHandlers, or the static event keeps calling into this instance.
            Connectivity.ConnectivityChanged -= CheckConnectivity;
        }

        private void ProcessRegistrationError()
        {
            try
            {
                Log.Error("Error with : ProcessRegistrationError");
                mainPageService.DisplayAlert("Error", "An error occurred during the sync process. Please try again. If the error persists, please contact your system administrator.");
                cookieService?.ClearCookies();
                // Removes the value stored under the "Token" key in secure storage, so the
                // restarted sign-in does not reuse it.
                SecureStorage.Remove("Token");
                // Setting IsAddingUser before SignIn means a later ShouldNavigateToUserSelection
                // will not navigate away from the restarted login.
                IsAddingUser = true;
                SignIn();
            }
            catch (Exception ex)
            {
                Log.Error("Error in ProcessRegistrationError", ex);
            }
        }

        /// <summary>
        /// Receives each URL the login view navigates to. Only a URL whose encoded form starts with
        /// the callback prefix triggers token exchange. Any other URL falls through, and only
        /// IsBusy is cleared at the end.
        /// </summary>
        private async Task NavigateAsync(string url)
        {
            try
            {
                if (offlineConnected == true)
                {
                    mainPageService?.DisplayNoInternetAlert();
                    return;
                }

                // An empty URL resets the login view with a fresh authorization URL.
                if (string.IsNullOrEmpty(url))
                {
                    IsLogin = false;
                    LoginUrl = identityService.CreateAuthorizationRequest();
                    IsBusy = false;
                    return;
                }

                string encodedUrl = WebUtility.UrlEncode(url);

                // Both sides are cut to 13 characters. An encoded URL shorter than 13 characters
                // is compared whole, so it can never equal the 13-character prefix.
                string callbackUri = "catalyst-auth://localhost/".Substring(0, 13);

                string urlCatalystAuthLocalHost = encodedUrl.Length < 13 ? encodedUrl : encodedUrl.Substring(0, 13);

                if (encodedUrl.Equals(string.Empty))
                {
                    IsLogin = false;
                    LoginUrl = identityService.CreateAuthorizationRequest();
                    IsBusy = false;
                    return;
                }

                if (callbackUri.Equals(urlCatalystAuthLocalHost))
                {
                    // AuthorizeResponse parses the raw URL, not the encoded one, to read the
                    // authorization code from its parameters.
                    AuthorizeResponse authorizeResponse = new AuthorizeResponse(url);
                    if (!string.IsNullOrEmpty(authorizeResponse.Code))
                    {
                        IsLogin = false;
                        IsBusy = true;
                        UserToken userToken = await identityService.GetTokenAsync(authorizeResponse.Code);

                        // The ids and name come from claims in the access token. If a claim is
                        // missing, the later .Value calls throw InvalidOperationException, which
                        // the catch below handles.
                        Guid? organizationId = authTokenService.GetOrganizationId(userToken.AccessToken);
                        Guid? userId = authTokenService.GetUserId(userToken.AccessToken);
                        string name = authTokenService.GetUserName(userToken.AccessToken);

                        if (await authTokenService.Save(userId.Value, userToken.AccessToken, userToken.RefreshToken) == true)
                        {
                            ProcessRegistrationError();
                            IsBusy = false;
                            return;
                        }

                        int currentVersion = GlobalSetting.Instance.DeviceInfo.CatalystVersion;
                        string deviceId = GlobalSetting.Instance.DeviceInfo.UniqueIdentifier;
                        string deviceName = GlobalSetting.Instance.DeviceInfo.Name;

                        //We move on with the sync process
                        bool deviceRegistered = await authProvider.RegistrationService.RegisterNewDeviceAsync(
                                                                            organizationId.Value,
                                                                            deviceId,
                                                                            deviceName,
                                                                            userId.Value);


                        bool userRegistered = await authProvider.RegistrationService.SaveUserRegistrationAsync(
                                                                            organizationId.Value,
                                                                            userId.Value,
                                                                            currentVersion
                                                                            );


                        if (deviceRegistered == false || userRegistered == false)
                        {
                            analyticsService.TrackAction(PageNameAnalytics, "Device Registration or User Registration Failed");
                            ProcessRegistrationError();
                            IsBusy = false;
                            return;
                        }

                        // These lookups return bool directly and are not awaited. Only the
                        // organization Sync is awaited.
                        bool isOrganizationRegisterd = authProvider.OrganizationService.GetOrganizationsAsync(organizationId.Value, userToken.AccessToken, 0);

                        bool isUserRegisterd = authProvider.UserService.GetUserAsync(organizationId.Value, userId.Value, userToken.AccessToken, 0);

                        bool orgSync = await OrganizationSyncService.Instance.Sync(userToken.AccessToken, true);

                        bool isScheduleSuccessfull = provider.AccessibleStudentService.GetStudentAsync(organizationId.Value, userId.Value, userToken.AccessToken, 0);

                        // Any single false result aborts and restarts sign-in through
                        // ProcessRegistrationError.
                        if (isOrganizationRegisterd == false || isUserRegisterd == false || orgSync == false || isScheduleSuccessfull == false)
                        {
                            ProcessRegistrationError();
                            IsBusy = false;
                            return;
                        }

                        // Success always opens user selection with false, regardless of
                        // skipToStudentList.
                        MainThread.BeginInvokeOnMainThread(() => mainPageService?.NavigateToUserSelectionScreen(false));
                    }
                }
            }
            catch (Exception ex)
            {
                analyticsService.TrackErrorByMethodName(ex, "NavigateAsync");
                mainPageService.DisplayAlert("Error", "An error occurred during the sync process. Please try again. If the error persists, please contact your system administrator.");

                // After an exception, the flags reset and SignIn issues a new authorization URL,
                // or shows the no-internet alert if offline.
                IsValid = true;
                IsLogin = false;
                IsBusy = false;
                SignIn();
            }
            // The early returns inside the try skip this line, which is why each of them clears
            // IsBusy itself.
            IsBusy = false;
        }

        public void HttpCallLog(string callName, TimeSpan ts, Guid? organizationId)
        {
            // TimeSpan.Minutes and Seconds are components, not totals. For example, 1 h 2 min 5.7
            // s prints "2 min 5 seconds".
            string elapsedTime = string.Format("{0} min {1} seconds", ts.Minutes, ts.Seconds);

            Console.WriteLine("=============== " + callName + " ===============");
            Console.WriteLine(String.Format("Organization ID : {0}\nRunTime {1}", organizationId, elapsedTime));
        }

        private void DisplayAlert()
        {
            mainPageService?.DisplayAlert("Incompatible Device", "This device is not compatible with the necessary technical specifications for Catalyst. If you choose to continue using this device, you may have a poor user experience on this device. Contact support@vendor.example for more information.");
        }

        private void IsIncompatibleDevice()
        {
            // Only Android is checked. The raw Width and Height from MainDisplayInfo are compared,
            // and both limits must hold. Tablets are flagged at width ≤ 800 and height ≤ 400,
            // other idioms at width ≤ 360 and height ≤ 500. For example, a phone reporting 360 by
            // 480 gets the alert, while 360 by 640 does not.
            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

            double screenWidthInCm = mainDisplayInfo.Width;
            double screenHeightInCm = mainDisplayInfo.Height;

            if (Device.RuntimePlatform == Device.Android)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    if (screenWidthInCm <= 800 && screenHeightInCm <= 400)
                    {
                        DisplayAlert();
                    }
                }
                else
                {
                    if (screenWidthInCm <= 360 && screenHeightInCm <= 500)
                    {
                        DisplayAlert();
                    }
                }
            }
        }
    }
}
