/*
 * Backs the user-switching screen: it lists the users whose tokens are stored on the device, lets
 * one be picked, and toggles into a management mode where rows can be removed or a new user added.
 * The constructor hooks connectivity, stores two view callbacks and starts LoadData, which joins
 * the authenticated ids with stored User records into RegisteredUsersViewModel rows. Picking a row
 * runs ListViewItemSelected. It syncs the previously picked user's pending data through
 * SynchronizationService, then highlights the new user and, on phones, opens the pin screen.
 * Removing and adding also sync first, report failures with alerts and run their sync callbacks on
 * the main thread. The ConnectivityChanged handler stays attached until RemoveConnectivity, Logout
 * or the phone switch detaches it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuadeVio.Catalyst.Core;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Shared.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.Auth.Users
{
    /// <summary>
    /// Bound page model. UserManagementState doubles as the mode flag, holding either the
    /// PageNameAnalytics text for normal selection or "Done" for management mode.
    /// </summary>
    public class ManageUsersViewModel : ViewBaseModel
    {
	    private readonly IMainPage mainPage;	    
	    private readonly IUnitOfWork unitOfWork;
        private readonly IAuthService authService;
	    private readonly IAuthTokenService tokenService;
        private readonly IAnalyticsService analyticsService;
		private readonly IRequestProvider requestProvider;
        /// <summary>
        /// Rows are added and removed in place. LoadData fills this same instance and then assigns
        /// it to Users only to raise the change notification.
        /// </summary>
        private ObservableCollection<RegisteredUsersViewModel> users = new ObservableCollection<RegisteredUsersViewModel>();
        /// <summary>
        /// Read directly in some places and through SelectedUser in others; null means no user is
        /// picked.
        /// </summary>
        private RegisteredUsersViewModel selectedUser;
        private const string PageNameAnalytics = "Manage Users";	    
	    /// <summary>
	    /// Page-level flag, true while AddUser uploads the current user's data. Rows carry their
	    /// own IsSyncing.
	    /// </summary>
	    private bool isSyncing;
        private string usersRemaining;
        /// <summary>
        /// True only while in "Done" management mode.
        /// </summary>
        private bool addUserVisible;
        /// <summary>
        /// True whenever network access is anything other than full internet, or when LoadData's
        /// server check fails.
        /// </summary>
        private bool offlineConnected;
        
        /// <summary>
        /// Each command getter builds a new Command on every read, and each wraps one method of
        /// this class.
        /// </summary>
        public ICommand ManageUsersCommand
        {
            get
            {
                return new Command(() =>
                {
                    ManageUsers();
                });
            }
        }
        
        public ICommand AddUserCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await AddUser();
                });
            }
        }
        
        /// <summary>
        /// The parameter is the row to remove and must be a RegisteredUsersViewModel; any other
        /// type throws inside SyncAndRemoveUser, where it is only tracked.
        /// </summary>
        public ICommand RemoveUserCommand
        {
            get
            {
                return new Command<object>(async (obj) =>
                {
                    await SyncAndRemoveUser(obj);
                });
            }
        }

        public ICommand ListViewItemSelectedCommand
        {
            get
            {
                return new Command(() => ListViewItemSelected());
            }
        }

        public ICommand SelectLeftUserSelectionAreaCommand
        {
            get
            {
                return new Command(() => SelectLeftUserSelectionArea());
            }
        }

        
        
        /// <summary>
        /// 48 while no user is selected and 1 once a user is highlighted; setting an equal value
        /// raises nothing.
        /// </summary>
        public int LeftSideElevation
        {
            get { return leftSideElevation; }
            set
            {
                if (leftSideElevation.Equals(value))
                    return;

                leftSideElevation = value;
                RaisePropertyChanged(() => LeftSideElevation);
            }
        }

        
        /// <summary>
        /// Unlike the other setters, this raises a change even when the value is unchanged.
        /// </summary>
        public string BuildNumber
        {
            get => buildNumber;
            set
            {
                buildNumber = value;
                RaisePropertyChanged(() => BuildNumber);
            }
        }



        public bool AddUserVisible
        {
            get => addUserVisible;
            set
            {
                if (addUserVisible == value)
                    return;

                addUserVisible = value;
                RaisePropertyChanged(() => AddUserVisible);
            }
        }

        public string UsersRemaining
        {
            get => usersRemaining;
            set
            {
                if (usersRemaining == value)
                    return;

                usersRemaining = value;
                RaisePropertyChanged(() => UsersRemaining);
            }
        }

        public Color SelectUserColor
        {
            get => selectUserColor;
            set
            {
                if (selectUserColor.Equals(value))
                    return;

                selectUserColor = value;
                RaisePropertyChanged(() => SelectUserColor);
            }
        }
        
        public bool OfflineConnected
        {
            get => offlineConnected;
            set
            {
                if (offlineConnected == value)
                    return;

                offlineConnected = value;
                RaisePropertyChanged(() => OfflineConnected);
            }
        }
        
        /// <summary>
        /// Holds either PageNameAnalytics or "Done"; ManageUsers flips between them, and several
        /// methods branch on an exact string match.
        /// </summary>
        public string UserManagementState
        {
            get => userManagementState;
            set
            {
                if (userManagementState == value)
                    return;

                userManagementState = value;
                RaisePropertyChanged(() => UserManagementState);
            }
        }

        
        public ObservableCollection<RegisteredUsersViewModel> Users
        {
            get
            {
	            return users;
            }
            set
            {
                users = value;
                RaisePropertyChanged(() => Users);
            }
        }

       
        public RegisteredUsersViewModel SelectedUser
        {
            get
            {	
	            return selectedUser;
            }
            set
            {
                selectedUser = value;
                RaisePropertyChanged(() => SelectedUser);	          
            }
        }

        /// <summary>
        /// Parses userId as a Guid, picks the one row with that id and reruns the selection flow.
        /// Single throws when no row or several rows match, Guid.Parse throws on malformed text,
        /// and an empty list does nothing.
        /// </summary>
        public void SetSelectedUserOnReturn(string userId)
        {
            if (users != null && users.Count > 0)
            {
                var returningUser = users.Single(x => x.UserId == Guid.Parse(userId));
                SelectedUser = returningUser;
                ListViewItemSelected();
            }
        }

       
        /// <summary>
        /// Starts equal to PageNameAnalytics, i.e. normal selection mode.
        /// </summary>
        private string userManagementState = "Manage Users";

        
        private string buildNumber = "";
        
        
        int leftSideElevation = 48;
        
       

        private readonly int UserLimit = 20;
        
       
        private Color selectUserColor = Color.FromHex("#333333");
        
        /// <summary>
        /// Called with .4 when the selection is cleared and with 1 when a user is highlighted.
        /// </summary>
        private Action<double> updateRightSideOpacity;
        /// <summary>
        /// Receives the selected user's pin and id text when that user is highlighted.
        /// </summary>
        private Action<string, string> setSelectedUserPin;
       

        /// <summary>
        /// The optional callbacks may be null: every call site invokes them with ?., so leaving
        /// them out just skips those view updates.
        /// </summary>
        public ManageUsersViewModel(IMainPage mainPage, 
	        IUnitOfWork unitOfWork, 
	        IAuthService authService,
	        IAuthTokenService tokenService,
	        IAnalyticsService analyticsService,
			IRequestProvider requestProvider,
	        Action<string, string> setPinAndUserId = null,
	        Action<double> updateOpacity = null,
	        bool skipToStudentList = false)
        {
            this.mainPage = mainPage;
	        this.unitOfWork = unitOfWork;
            this.authService = authService;
	        this.tokenService = tokenService;
	        this.analyticsService = analyticsService;
	        this.requestProvider = requestProvider;
	        this.skipToStudentList = skipToStudentList;
	        
              
	        // Any exception from the connectivity API is swallowed, which leaves OfflineConnected
	        // at its default false.
	        try
	        {
                Connectivity.ConnectivityChanged += CheckConnectivity;
	            OfflineConnected = (Connectivity.NetworkAccess != NetworkAccess.Internet);
            }
	        catch{}


            // Assigned before LoadData because a single loaded user is selected at once, and
            // highlighting that user invokes both callbacks.
            this.updateRightSideOpacity = updateOpacity;            
            this.setSelectedUserPin = setPinAndUserId;

            // LoadData is async void and not awaited, so the constructor can return before the
            // list is filled.
            LoadData(this.tokenService, this.unitOfWork);
        }

        
        /// <summary>
        /// Restores full opacity on every row without changing any colors.
        /// </summary>
        private void ResetUserListItemsOpacity()
        {
            Users.ToList().ForEach(y =>
            {
                y.Opacity = 1;
            });
        }

        /// <summary>
        /// This method simply sets the color for the current user that is selected during the management of the users.
        /// </summary>
        private void SetColorForManagingUsers()
        {
            // In normal mode every row gets the same default colors SelectLeftUserSelectionArea
            // uses. In "Done" mode the circle and letters get other colors. Either way all rows
            // return to full opacity.
            if(UserManagementState.Equals(PageNameAnalytics))
		    { 
                Users.ToList().ForEach(y =>  {
                y.SelectedColor = Color.FromHex("#FFFFFF");
                y.InitialCircleColor = Color.FromHex("#006262");
                y.CellBackgroundColor = Color.FromHex("#FFFFFF");
                y.LetterColoring = Color.FromHex("#FFFFFF");
                y.Opacity = 1.0;
                });

		        return;
		    }

            Users.ToList().ForEach(y =>  {
                y.SelectedColor = Color.FromHex("#FFFFFF");
                y.InitialCircleColor = Color.FromHex("#CCCCCC");
                y.CellBackgroundColor = Color.FromHex("#FFFFFF");
                y.LetterColoring = Color.FromHex("#666666");
                y.Opacity = 1.0;
            });
        }

        /// <summary>
        /// Tapping the left list area clears the selection and restores default row colors only in
        /// normal mode; in "Done" mode it does nothing.
        /// </summary>
        public void SelectLeftUserSelectionArea()
        {
	        if (UserManagementState.Equals(PageNameAnalytics))
	        {
                Users.ToList().ForEach(y =>
                {
                    y.SelectedColor = Color.FromHex("#FFFFFF");
                    y.InitialCircleColor = Color.FromHex("#006262");
                    y.CellBackgroundColor = Color.FromHex("#FFFFFF");
                    y.LetterColoring = Color.FromHex("#FFFFFF");
                    y.Opacity = 1.0;
                });

                updateRightSideOpacity?.Invoke(.4);
		        SelectedUser = null;
		        LeftSideElevation = 48;
	        }
        }

        /// <summary>
        /// Ignores taps on a row in management mode. Otherwise it switches to SelectedUser through
        /// SelectAndSyncPreviousUserData and remembers that user as the previous one for the next
        /// switch. Being async void, callers continue before the switch finishes.
        /// </summary>
        public async void ListViewItemSelected()
        {
	        if (selectedUser?.ManagingUsers == true)
		        return;

	        if(SelectedUser != null)
	        {
		        await SelectAndSyncPreviousUserData();
                // Recorded after the switch attempt returns, including when the attempt stopped at
                // an offline alert.
                previousUserId = SelectedUser.UserId;
	        }
        }

        
        public bool IsSyncing
        {
            get => isSyncing;
            set
            {
                if (isSyncing == value)
                    return;

                isSyncing = value;
                RaisePropertyChanged(() => IsSyncing);
            }
        }

        /// <summary>
        /// Id of the user chosen on the previous switch. It stays null until the first switch, so
        /// that first switch syncs nothing.
        /// </summary>
        private Guid? previousUserId = null;

        /// <summary>
        /// Used only by LoadData when exactly one user loads. It highlights that user and, on
        /// tablets, dims the other rows, with none of the phone navigation that UpdateSelectedUser
        /// does.
        /// </summary>
        private async void SelectUser()
        {
            if (selectedUser.ManagingUsers)
                return;

            if (SelectedUser != null)
            {
                
	            await HighlightSelectedUser();
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    SetOpacityForAllOtherCells(SelectedUser.UserId);
                }
            }
        }

        /// <summary>
        /// Pushes the pin and id to the view, brings the right side to full opacity, lowers the
        /// left side and marks the user as logged in through the token service. Only then does it
        /// recolor the selected row; other rows are left to the caller.
        /// </summary>
        private async Task HighlightSelectedUser()
        {
            setSelectedUserPin?.Invoke(SelectedUser.Pin, selectedUser.UserId.ToString());
            updateRightSideOpacity?.Invoke(1);
            LeftSideElevation = 1;
            await tokenService.SetSelectedUserAsLoggedIn(SelectedUser.UserId);

            SelectedUser.SelectedColor = Color.FromHex("#3E722F");
            SelectedUser.InitialCircleColor = Color.FromHex("#3E722F");
            SelectedUser.CellBackgroundColor = Color.FromHex("#DCE8D8");
            SelectedUser.LetterColoring = Color.FromHex("#FFFFFF");
            SelectedUser.Opacity = 1.0;
        }

        /// <summary>
        /// ConnectivityChanged is a static event, so until this runs the handler keeps this
        /// instance referenced and no-internet alerts keep firing.
        /// </summary>
        public void RemoveConnectivity()
        {
	        Connectivity.ConnectivityChanged -= CheckConnectivity;
        }
        
        /// <summary>
        /// Every row except the given id gets the default colors at 0.4 opacity; the selected row's
        /// highlight is set separately.
        /// </summary>
        private void SetOpacityForAllOtherCells(Guid selectedUser)
        {
            Users.Where(x => x.UserId != selectedUser).ToList().ForEach(y =>
            {
                y.SelectedColor = Color.FromHex("#FFFFFF");
                y.InitialCircleColor = Color.FromHex("#006262");
                y.CellBackgroundColor = Color.FromHex("#FFFFFF");
                y.LetterColoring = Color.FromHex("#FFFFFF");
                y.Opacity = 0.4;
            });
        }

        private async void LoadData(IAuthTokenService tokenService, IUnitOfWork unitOfWork)
        {
	        // The server health check runs only when the device reports internet; a failed check
	        // also marks the page offline.
	        if (!OfflineConnected)
	        {
		        bool serverReachable = await IsDeviceHealthConnected(requestProvider);

		        OfflineConnected = OfflineConnected || !serverReachable;
	        }
	        
            
	        // This and the following token-service calls block on their tasks rather than awaiting
	        // them.
	        var userIds = tokenService.GetAuthenticatedUserIds().GetAwaiter().GetResult();

            var previouslyHadUsers = unitOfWork.UserRepository.GetAll();
            
            string token = tokenService.GetToken().GetAwaiter().GetResult();

            // When no user is logged in, the fallback token still supplies the organization id.
            if (string.IsNullOrWhiteSpace(token))
            {
                token = tokenService.GetTokenWithoutLoggedIn().GetAwaiter().GetResult();
            }

            // Every row gets this one organization id from the token, not one per user.
            Guid? orgId = tokenService.GetOrganizationId(token);
            UserManagementState = PageNameAnalytics;
            
            
            BuildNumber = mainPage.GetBuildNumber();

            var user = new User();
            try
            {
                // Ids with no stored User whose PortalUserId matches are skipped. Initials put the
                // last name first, so FirstName "Sam" and LastName "Reed" give "RS". An empty name
                // throws, which ends the loop, keeps the rows already added and tracks the failing
                // user's id.
                foreach (Guid id in userIds)
                {
                    user = previouslyHadUsers.FirstOrDefault(x => x.PortalUserId == id.ToString());

                    if (user != null)
                    {
                        var userModel = new RegisteredUsersViewModel
                        {
	                        UserId = Guid.Parse(user.PortalUserId),
	                        OrganizationId = orgId.GetValueOrDefault(),
	                        FirstName = user.FirstName,
	                        LastName = user.LastName,
	                        UserInitials = $"{user.LastName[0]}{user.FirstName[0]}",
	                        Location = user.OrgName,
	                        Pin = user.IPadPin
                        };
                        users.Add(userModel);
                    }
                }
            }
            catch (Exception e)
            {
                var propz = new Dictionary<string, string>();
                propz.Add("UserId", user?.PortalUserId);
                propz.Add("OrgId", orgId.GetValueOrDefault().ToString());
                analyticsService.TrackError(e, propz);
            }

            // A lone user is selected straight away; with several users, the list waits for a tap.
            if (users.Count == 1)
            {
                SelectedUser = users.FirstOrDefault();
                SelectUser();
            }

            // Reassigns the same collection only to raise the Users change.
            this.Users = users;    
        }

        /// <summary>
        /// Toggles between normal and "Done" modes. Both directions first clear the selection, dim
        /// the right side to .4 and reset row opacity. Entering "Done" shows the remove controls
        /// and the add button; leaving it hides them.
        /// </summary>
        private void ManageUsers()
        {
	        updateRightSideOpacity?.Invoke(.4);
	        SelectedUser = null;
	        LeftSideElevation = 48;
	        ResetUserListItemsOpacity();

	        if (UserManagementState.Equals(PageNameAnalytics))
	        {
		        UserManagementState = "Done";

		        DisplayRemoveButton(true);

		        SetColorForManagingUsers();

		        AddUserVisible = true;
                return;
	        }

	        if(UserManagementState.Equals("Done"))
	        {
		        UserManagementState = PageNameAnalytics;
		        
		        DisplayRemoveButton(false);

		        SetColorForManagingUsers();

		        AddUserVisible = false;
	        }
        }

        /// <summary>
        /// Clears the row's token before taking the row out; when it is the last remaining user,
        /// every token is cleared instead of just one.
        /// </summary>
        private async Task RemoveUser(RegisteredUsersViewModel toRemove)
        {
            if(Users.Count==1)
            {
	            tokenService.RemoveAllTokens();
            }
            
            else
            {
	            await tokenService.RemoveToken(toRemove.UserId);
			}

            Users.Remove(toRemove);
			
            // The LastIpadSync log is kept per organization, so it is deleted only when no
            // remaining row shares the removed user's organization.
            var shouldRemoveSyncLog = Users.Where(x => x.OrganizationId == toRemove.OrganizationId).FirstOrDefault() == null;

            if (shouldRemoveSyncLog)
            {
                unitOfWork.SyncLogRepository.DeleteSyncLog(toRemove.OrganizationId,
                    SyncLogType.LastIpadSync);
            }

            // Once the list is empty, the page returns to the login page.
            if (Users.Count == 0)
            {
                mainPage.ReturnToLoginPage(true);
            }
        }

        /// <summary>
        /// On phones it waits 500 ms, detaches the connectivity handler and opens the pin screen
        /// with the selected user's details. On tablets it stays on the page and dims the other
        /// rows.
        /// </summary>
        private async Task UpdateSelectedUser()
        {
            await HighlightSelectedUser();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                await Task.Delay(500);

                RemoveConnectivity();
				mainPage.NavigateToPinScreen(SelectedUser.FirstName, SelectedUser.LastName, SelectedUser.Location, SelectedUser.Pin, SelectedUser.UserId.ToString(), false);	
            }
            else
			{
				SetOpacityForAllOtherCells(SelectedUser.UserId);
			}
		}
        
        /// <summary>
        /// Decides whether the previous user's data must be synced before switching. Example: with
        /// pending uploads, no internet and a picked user who is not TeachingService's current
        /// user, the switch is refused with an alert.
        /// </summary>
        private async Task SelectAndSyncPreviousUserData()
        {
	        var currentNetwork = Connectivity.NetworkAccess;
	        var teachingServiceUserId = TeachingService.Instance.UserId;
	        // Picking the user already active in TeachingService never needs a sync; with no
	        // selection this compares against null.
	        var isPreviouslyUsedUserAndCurrentActive = teachingServiceUserId  == SelectedUser?.UserId;
	        
	        if (SynchronizationService.Instance.ShouldSyncDataUp() 
	           && currentNetwork != NetworkAccess.Internet
	           && !isPreviouslyUsedUserAndCurrentActive)
	        {
		        mainPage.DisplayAlert("Error switching user", "An error occured switching user. Make sure you have an active internet connection and try again.");
		        return;
	        }

	        
	        
	        // With no earlier switch, or when the active user is picked again, the switch happens
	        // immediately.
	        if (!previousUserId.HasValue || isPreviouslyUsedUserAndCurrentActive)
	        {
		        await UpdateSelectedUser();
		        return;
	        }
	        
	        // The previous user may have been removed since; in that case there is nothing to
	        // sync.
	        var previous = Users.SingleOrDefault(x => x.UserId == previousUserId.Value);

	        if (previous == null)
	        {
		        await UpdateSelectedUser();
		        return;
	        }

	        // The previous row shows the syncing state until one of the branches below clears it.
	        previous.IsSyncing = true;

	        if (!SynchronizationService.Instance.ShouldSyncDataUp())
	        {
		        previous.IsSyncing = false;
				
		        await UpdateSelectedUser();
		        return;
	        }
	        
	        if (currentNetwork != NetworkAccess.Internet)
	        {
		        analyticsService.TrackAction(PageNameAnalytics, "Offline");
		        mainPage.DisplayAlert("Error switching user", "An error occured switching user. Make sure you have an active internet connection and try again.");
		        previous.IsSyncing = false;
		        return;
	        }
	        
	        // The sync runs on a worker thread, and both callbacks are posted to the main thread
	        // because they touch bound properties and navigation. Success finishes the switch;
	        // failure shows an alert and leaves the new user unhighlighted.
	        await Task.Run(() =>
            SynchronizationService.Instance.SyncVideosAndData(previous.OrganizationId, previous.UserId, () =>
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    previous.IsSyncing = false;
                    await UpdateSelectedUser();
                });
            }, () =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    mainPage.DisplayAlert("Error switching user", "An error occured switching user. All data points were not synced.");
                    previous.IsSyncing = false;
                });
            }));
        }

        /// <summary>
        /// Syncs the row's pending data before deleting it. With nothing pending, the row is
        /// removed at once; offline with pending data, removal is refused with an alert.
        /// </summary>
        private async Task SyncAndRemoveUser(object obj)
        {
	        analyticsService.TrackAction(PageNameAnalytics, "SyncAndRemoveUser");
	        
	        try
	        {
		        // A parameter of another type throws here and lands in the catch, which only
		        // tracks it.
		        var toRemove = (RegisteredUsersViewModel) obj;
		        toRemove.IsSyncing = true;
		        
		        var shouldSync = SynchronizationService.Instance.ShouldSyncDataUp();

		        if (!shouldSync)
		        {
			        await RemoveUser(toRemove);
			        toRemove.IsSyncing = false;
			        return;
		        }
		        
		        var networkAccess = Connectivity.NetworkAccess;
		        
		        if (networkAccess != NetworkAccess.Internet)
		        {
			        analyticsService.TrackAction(PageNameAnalytics, "Offline");
			        mainPage.DisplayAlert("Error removing user", "An error occured removing user.Make sure you have an active internet connection and try again.");
			        toRemove.IsSyncing = false;
			        return;
		        }
		        
		        // Removal happens only in the success callback, on the main thread. On failure the
		        // row stays and its syncing flag is cleared.
		        await Task.Run(() =>
                SynchronizationService.Instance.SyncVideosAndData(toRemove.OrganizationId, toRemove.UserId, () =>
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await RemoveUser(toRemove);

                        toRemove.IsSyncing = false;
                    });
                }, () =>
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        mainPage.DisplayAlert("Error removing user", "An error occured removing user. All data points were not synced.");
                        
                        toRemove.IsSyncing = false;
                    });
                }));
	        }
	        catch (Exception e)
	        {
		        analyticsService.TrackErrorByMethodName(e, "RemoveUser");
	        }
        }

        /// <summary>
        /// Adding a user means syncing the current user's data and then returning to the login
        /// page. A failed sync keeps the page and shows an alert.
        /// </summary>
        private async Task AddUser()
        {
	        analyticsService.TrackAction(PageNameAnalytics, "AddUser");
	        
	        if (OfflineConnected)
	        {
		        mainPage?.DisplayNoInternetAlert();
		        return;
	        }

	        var token = await tokenService.GetToken();
            
	        // A missing token, or one without user and organization ids, goes straight back to
	        // login without syncing.
	        if (string.IsNullOrEmpty(token))
	        {
		        Logout();
		        return;
	        }
            
	        var organizationId = tokenService.GetOrganizationId(token);
	        var userId = tokenService.GetUserId(token);

	        if (userId == null || organizationId == null)
	        {
		        Logout();
		        return;
	        }

	        // Stays true until one of the sync callbacks clears it.
	        IsSyncing = true;
	        
	        await Task.Run(() =>
            SynchronizationService.Instance.SyncVideosAndData(organizationId.Value, userId.Value, () =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsSyncing = false;
                    Logout();
                });
            }, () =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    mainPage.DisplayAlert("Error adding user", "Cannot add user until data from current user is synced.");
                    IsSyncing = false;
                });
            }));
        }
        
        /// <summary>
        /// Also detaches the connectivity handler, as RemoveConnectivity does.
        /// </summary>
        private void Logout()
        {
	        mainPage?.ReturnToLoginPage(true);
	        Connectivity.ConnectivityChanged -= CheckConnectivity;
        }

        /// <summary>
        /// ManagingUsers shows each row's remove control and makes ListViewItemSelected ignore taps
        /// on that row.
        /// </summary>
        private void DisplayRemoveButton(bool display)
        {
            Users.ToList().ForEach(x =>
            {
                x.ManagingUsers = display;
            });
        }

        /// <summary>
        /// Set only from the constructor and only forwarded to the pin screen.
        /// </summary>
        private bool skipToStudentList = false;
        
        /// <summary>
        /// Checks to see if a user can skip to the student list instead of the normal pin based login. This false
        /// in most cases. The skip to student list is set in the portal and is used for situations where students
        /// don't need to login each and every time they use the iPad, reduces timing an helps usability.
        /// </summary>
        public void ShouldSkipToStudentList()
        {
            analyticsService.TrackAction(PageNameAnalytics, "ShouldSkipToStudentList");
            
	        // If it is android. We don't want to return at the moment because android devices always have students 
	        // login and know what they are doing.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                try
                {
		            // Since there are no users. A modal with input of the users pin becomes available on Android.
		            // First the function will take the user to the list and then attempt to select the logged in user. 
		            // If there is no logged in user it takes the user to the pin pad page.
                    mainPage?.NavigateToPinScreen(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        skipToStudentList);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(e.Message);
                    analyticsService.TrackErrorByMethodName(e, "ShouldSkipToStudentList");
                }
            }
        }
        
        
        /// <summary>
        /// Updates are posted to the main thread because they change a bound property and may show
        /// an alert. Any access other than full internet counts as offline and shows the
        /// no-internet alert on every such change.
        /// </summary>
        void CheckConnectivity(object sender, ConnectivityChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (e.NetworkAccess == NetworkAccess.Internet)
                {
                    OfflineConnected = false;
                    return;
                }

				OfflineConnected = true;
				mainPage?.DisplayNoInternetAlert();
			}); 
        }
    }
}
