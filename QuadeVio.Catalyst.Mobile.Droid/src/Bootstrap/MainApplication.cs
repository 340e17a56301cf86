using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Views;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using Plugin.CurrentActivity;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.SumoLogic;
using System;
using QuadeVio.Catalyst.Core;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using QuadeVio.Catalyst.Mobile.Droid.Views.Utilities;
using QuadeVio.Catalyst.Shared;
using System.Threading.Tasks;
using Xamarin.Essentials;
using CatalystEventLog = QuadeVio.Catalyst.Infrastructure.Databases.CatalystEventLog;
using DeviceInfo = QuadeVio.Catalyst.Domain.DeviceInfo;

namespace QuadeVio.Catalyst.Mobile.Droid.Bootstrap
{
    /// <summary>
    /// Name sets the Java class name generated for this application class instead of a derived one.
    /// </summary>
    [Application (Name = "quadevio.catalyst.mobile.droid.bootstrap.MainApplication")]
    public class MainApplication : Application
    {
        /// <summary>
        /// Set at the start of OnCreate, so Instance returns null before that.
        /// </summary>
        private static MainApplication instance;
        /// <summary>
        /// Fixed value exposed only through TimeoutThreshold; nothing in this class changes it.
        /// </summary>
        private int timeoutThreshold = 20;
        /// <summary>
        /// Cache behind Device; filled on first read and never rebuilt.
        /// </summary>
        private DeviceInfo deviceInfo;
        /// <summary>
        /// Created in OnCreate, so GetDrawable and RemoveDrawables depend on startup having run.
        /// </summary>
        private BitmapCacheManagement bitmapCacheManagement;
        private bool isTablet;
        public Activity ActiveActivity;
        /// <summary>
        /// Chosen once in OnCreate from the tablet flag and handed out by SetScreenOrientation.
        /// </summary>
        private ScreenOrientation screenOrientation;

        /// <inheritdoc />
        public MainApplication (IntPtr handle, JniHandleOwnership transfer)
            : base (handle, transfer)
        {
        }

        /// <summary>
        /// Gets the current build version number.
        /// </summary>
        public int BuildNumber
        {
            get { return AppVersion.Revision; }
        }

        /// <summary>
        /// Gets the current app version.
        /// </summary>
        public Version AppVersion
        {
            get
            {
                // Read from the package manager on every access, not cached. A version name that
                // is not a dotted number makes the Version constructor throw.
                var info = PackageManager.GetPackageInfo (PackageName, 0);
                return new Version (info.VersionName);
            }
        }

        /// <summary>
        /// Gets the ForceNewRegistration Version from the manifest.
        /// </summary>
        public Version ForceNewRegistrationVersion
        {
            get
            {
                // The MetaData flag is needed for the meta-data bundle to be filled. The key must
                // be present, since a null string makes the Version constructor throw.
                var appInfo = PackageManager.GetApplicationInfo(PackageName, PackageInfoFlags.MetaData);
                
                var metadata = appInfo.MetaData;
                var version = metadata.GetString("forcenewdeviceregistrationversion");

                return new Version(version);
            }
        }

        /// <summary>
        /// Gets the current timeout threshold.
        /// </summary>
        public int TimeoutThreshold
        {
            get { return timeoutThreshold; }
        }

        public static MainApplication Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Get Device Info such as Platform,OsVersion, Name and Unique Identifier.
        /// </summary>
        public DeviceInfo Device
        {
            get
            {
                // Built once; later reads return the same snapshot. Heap sizes and display metrics
                // therefore reflect the first access, which during startup comes from
                // GetDeviceInformation in OnCreate.
                if (deviceInfo == null)
                {
                    var telephonyManager = GetSystemService(TelephonyService) as TelephonyManager;
                    // System dimension resources are looked up by name so the status and
                    // navigation bar heights can be read in pixels for this device.
                    var navBarResourceId = Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
                    var statusBarResourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");

                    deviceInfo = new DeviceInfo
                    {
                        CatalystVersion = BuildNumber,
                        CatalystAppVersion = AppVersion,
                        ForceNewRegistrationVersion = ForceNewRegistrationVersion,
                        Manufacturer = Build.Manufacturer,
                        Model = Build.Model,
                        OSVersion = Build.VERSION.Release,
                        UniqueIdentifier = DeviceId,
                        Name = "Android Device",
                        PlatformName = "Android",
                        SDKVersion = (int) Build.VERSION.SdkInt,
                        CanMakeCalls = telephonyManager.PhoneType != PhoneType.None,
                        AllocatedHeap = Convert.ToInt32(Debug.NativeHeapAllocatedSize),
                        AvailableHeap = Convert.ToInt32(Debug.NativeHeapSize),
                        FreeHeap = Convert.ToInt32(Debug.NativeHeapFreeSize),
                        NavBarHeightPixels = Resources.GetDimensionPixelSize(navBarResourceId),
                        StatusBarHeightPixels = Resources.GetDimensionPixelSize(statusBarResourceId),
                        Density = Convert.ToDecimal(Resources.DisplayMetrics.Density),
                        DensityDpi = Resources.DisplayMetrics.DensityDpi.ToString(),
                        WidthPixels = Resources.DisplayMetrics.WidthPixels,
                        HeightPixels = Resources.DisplayMetrics.HeightPixels
                    };
                }

                return deviceInfo;
            }
        }

        public WindowFeatures TitleFeature
        {
            get { return WindowFeatures.NoTitle; }
        }

        private static string DeviceId
        {
            // Reads ANDROID_ID through the static Application Context, which is what lets this
            // property be static.
            get { return Settings.Secure.GetString (Context.ContentResolver, Settings.Secure.AndroidId); }
        }

        public DateTime LastUpdateDate { get; set; }

        /// <summary>
        /// Wraps the thrown object in an exception named after this handler for AppSingleton's
        /// logger, then also writes it to Serilog.
        /// </summary>
        public static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var fatalException = new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception);
            AppSingleton.LogUnhandledException(fatalException);
            var exception = (Exception)unhandledExceptionEventArgs.ExceptionObject;
            Log.Error(exception, "Exception at Android root:");

        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Set first so code called during the rest of startup can reach
            // MainApplication.Instance.
            instance = this;

            // Registration has to come before the container.Resolve calls further down.
            DependencySingleton.Instance.Register();

            // Lets the CurrentActivity plugin track activity lifecycle from here on.
            CrossCurrentActivity.Current.Init(this);

            var deviceInformation = GetDeviceInformation();

            // Fields for the log enricher. OSVersion here is the SDK level number, e.g. "33", not
            // the release string used in Device.
            var deviceDetail = new DeviceDetail
            {
                Manufacturer = deviceInformation.Manufacturer,
                Model = deviceInformation.Model,
                OSVersion = deviceInformation.SDKVersion.ToString(),
                BuildNumber = BuildNumber.ToString(),
                AppVersion = AppVersion.ToString(),
                DeviceId = DeviceId
            };

            string logFile = "https://endpoint3.collection.us2.sumologic.com/receiver/v1/http/YOUR_SUMOLOGIC_COLLECTOR_CODE";
            var outputTemplate = "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:j} {Properties:lj}";

            var logger = new LoggerConfiguration()
                        .Enrich.FromLogContext()
                        .Enrich.With(new Infrastructure.LogEnricher(deviceDetail));
            // The remote log sink is added only for a non-empty endpoint. With Verbose as the
            // minimum level, every event is sent.
            if (!string.IsNullOrEmpty(logFile))
            {
                logger = logger.WriteTo.SumoLogic(logFile, "Serilog", "", LogEventLevel.Verbose, 10, null, null, outputTemplate);
            }
            // Until this assignment Serilog's static Log writes nowhere, so anything logged
            // earlier in OnCreate is not recorded.
            Log.Logger = logger.CreateLogger();

            var container = DependencySingleton.Instance.Container;
            var dbEncryption = container.Resolve<IDatabaseEncryption>();
            // The key is generated before it is read back from SecureStorage. The blocking .Result
            // keeps this order strict, because both databases are set up with that key.
            dbEncryption.GenerateKey();    
            var encryptionKey = SecureStorage.GetAsync(Constants.DB_ENCRYPTIONKEY).Result;

            // Both databases are opened with the same key.
            CatalystEventLog.Instance.Setup(encryptionKey, "");
            CatalystDB.Instance.Setup(encryptionKey, "");

            // Handlers are attached only after logging and the databases are ready, since both
            // handlers log.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += AppSingleton.TaskSchedulerOnUnobservedTaskException;

            var preferences = AppSingleton.Instance.Preferences;

            // The stored version follows the current build number and is written only when it
            // differs.
            if (preferences.Version != BuildNumber)
            {
                preferences.Version = BuildNumber;
            }
            var setting = PreferenceManager.GetDefaultSharedPreferences (this);
            // With readAgain false, the XML defaults are applied only the first time, so values
            // already stored are kept.
            PreferenceManager.SetDefaultValues (this, Resource.Xml.catalyst_settings, false);
            var logging = new AndroidErrorLogging ("YOUR_ERROR_LOGGING_KEY", preferences.Version.ToString ());
            // Test mode defaults to off when the key has never been set.
            AppSettings.IsTestMode = setting.GetBoolean ("testMode", false);
            bitmapCacheManagement = new BitmapCacheManagement ();

            DeviceSingleton.Instance.Bootstrap(deviceInformation);
            // Tablets get sensor landscape; everything else gets sensor portrait.
            screenOrientation = DeviceSingleton.Instance.DeviceInfo.IsTablet ? ScreenOrientation.SensorLandscape : ScreenOrientation.SensorPortrait;

            var serverAddress = "https://secure.vendor.example";
            var apiAddress = "https://api.vendor.example";

            // The default addresses stay unless the stored environment is exactly "Environment-QA"
            // or "Environment-Staging"; a missing or other value changes nothing. A stored
            // ServerAddress then replaces both addresses, so Environment-QA plus a stored override
            // uses the override for server and API alike.
            var environment = SecureStorage.GetAsync("Environment").Result; 
            switch (environment)
            {
                case "Environment-QA":
                    serverAddress = "https://qa.vendor.example";
                    apiAddress = "https://api-qa.vendor.example";
                    break;
                case "Environment-Staging":
                    serverAddress = "https://staging.vendor.example";
                    apiAddress = "https://api-staging.vendor.example";
                    break;
            }
            if (SecureStorage.GetAsync(ApiKeys.ServerAddress).Result is string address) serverAddress = apiAddress = address;

            // serviceAddress is written so preference screens show the address picked above.
            if (setting != null)
            {
                var editor = setting.Edit ();
                editor.PutString ("serviceAddress", serverAddress);
                editor.Apply ();

                int value;
                // The frequency is read as a string with default "5" and written back only when it
                // parses as an int. A non-numeric stored value is left untouched.
                if (int.TryParse (setting.GetString ("serviceUpdateFrequency", "5"), out value))
                {
                    editor.PutString ("serviceUpdateFrequency", value.ToString ());
                    editor.Apply ();
                }
            }

            // Personal is the app's private data directory, passed to AppSingleton as the data
            // folder.
            var applicationDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var isSecureMode = false;

            // AppSingleton receives the cached Device snapshot, the chosen addresses and the
            // platform helpers; secure mode is passed as false.
            AppSingleton.Instance.Bootstrap(Device, applicationDataFolder, new AndroidConsole(), new AndroidFileSystem(),
                new WebStreamReader(), serverAddress, apiAddress, isSecureMode, AppPlatform.Catalyst, new AndroidCrypto(), dbEncryption);

            // make the simple alert dialog available
            AppSingleton.Instance.InitializeSimpleAlertDialog(new SimpleAlertDialog());

            // The old token is removed before Setup bootstraps the sync services.
            RemoveOldTokens();
            
            Setup();
        }

        /// <summary>
        /// Second stage of startup: builds its own device model and endpoint URLs, then bootstraps
        /// the sync-related singletons from the container.
        /// </summary>
        private void Setup()
        {
            DependencySingleton.Instance.Register();

            var telephonyManager = GetSystemService(TelephonyService) as TelephonyManager;
            var navBarResourceId = Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
            var statusBarResourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            // Separate snapshot for GlobalSetting: heap sizes stay longs and density stays a
            // float, unlike the converted values in Device.
            var deviceInfo = new DeviceInfoModel
            {
                Name = "Android Device",
                AllocatedHeap = Debug.NativeHeapAllocatedSize,
                Density = Resources.DisplayMetrics.Density,
                CatalystVersion = BuildNumber,
                AvailableHeap = Debug.NativeHeapSize,
                CanMakeCalls = telephonyManager.PhoneType != PhoneType.None,
                DensityDpi = Resources.DisplayMetrics.DensityDpi.ToString(),
                FreeHeap = Debug.NativeHeapFreeSize,
                HeightPixels = Resources.DisplayMetrics.HeightPixels,
                WidthPixels = Resources.DisplayMetrics.WidthPixels,
                Model = Build.Model,
                Manufacturer = Build.Manufacturer,
                SDKVersion = (int) Build.VERSION.SdkInt,
                StatusBarHeightPixels = Resources.GetDimensionPixelSize(statusBarResourceId),
                PlatformName = "Android",
                UniqueIdentifier = DeviceId,
                CatalystAppVersion = AppVersion,
                ForceNewRegistrationVersion = ForceNewRegistrationVersion,
                OSVersion = Build.VERSION.Release,
                NavBarHeightPixels = Resources.GetDimensionPixelSize(navBarResourceId),
                XamarinVersion = "",
            };

            // Same environment choice as in OnCreate, but with API addresses only. A stored
            // ServerAddress wins through the ?? operator.
            string serverAddress = "https://api.vendor.example";

            var environment = SecureStorage.GetAsync("Environment").Result;
            switch (environment)
            {
                case "Environment-QA":
                    serverAddress = "https://api-qa.vendor.example";
                    break;
                case "Environment-Staging":
                    serverAddress = "https://api-staging.vendor.example";
                    break;
            }
            serverAddress = SecureStorage.GetAsync(ApiKeys.ServerAddress).Result ?? serverAddress;

            // Endpoints are plain concatenations, e.g. the QA API address plus "/connect/token". A
            // base address ending in a slash would therefore produce a double slash.
            GlobalSetting.Instance.Bootstrap(
                string.Concat(serverAddress, "/deviceservice"), 
                string.Concat(serverAddress, "/connect/userinfo"), 
                string.Concat(serverAddress, "/connect/authorize"),
                string.Concat(serverAddress, "/connect/token"),
                 serverAddress ?? "",
                false,
                deviceInfo);

            //initialize services
            var container = DependencySingleton.Instance.Container;
            // Each bootstrap below receives the instances resolved here from the container
            // registered earlier.
            var syncProvider = container.Resolve<ISynchronizationProvider>();
            var authTokenService = container.Resolve<IAuthTokenService>();
            var downloadService = container.Resolve<IDocumentDownloadService>();
            var unitOfWork = container.Resolve<IUnitOfWork>();
            var tokenService = container.Resolve<IAuthTokenService>();
            var requestProvider = container.Resolve<IRequestProvider>();
            var azureClient = container.Resolve<IAzureClient>();
            IAnalyticsService analyticsService = container.Resolve<IAnalyticsService>();
            IAzureTokenService azureTokenService = container.Resolve<IAzureTokenService>();
            ISyncTokenService syncTokenService = container.Resolve<ISyncTokenService>();

            CommandLogService.Instance.Bootstrap(unitOfWork, analyticsService, tokenService, requestProvider);
            SynchronizationService.Instance.Bootstrap(syncProvider, unitOfWork, authTokenService, downloadService, requestProvider, azureClient, analyticsService, azureTokenService, syncTokenService);
            OrganizationSyncService.Instance.Initialize(syncProvider, authTokenService, analyticsService, syncTokenService, unitOfWork);
            StudentSyncService.Instance.Initialize(syncProvider, authTokenService, analyticsService, syncTokenService, unitOfWork, azureClient, azureTokenService, requestProvider, downloadService);
        }

        /// <summary>
        /// Deletes the stored video token; a failure is logged and swallowed so startup continues.
        /// </summary>
        private void RemoveOldTokens()
        {
            try
            {
                SecureStorage.Remove("video_token");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing old video tokens");
            }
        }

        /// <summary>
        /// Does nothing while no timeout clock exists.
        /// </summary>
        public void ResetTimeout()
        {
            // The clock starts with the first teaching screen; the SOAP notes can come before it (lock, student list).
            AppSingleton.Instance.TimeoutClock?.Reset();
        }

        /// <summary>
        /// Only returns the orientation chosen in OnCreate; callers apply it themselves.
        /// </summary>
        public ScreenOrientation SetScreenOrientation()
        {
            return screenOrientation;
        }

        /// <summary>
        /// Checks the cache first. On a miss, the drawable is decoded at the requested size and
        /// cached under its resource id only.
        /// </summary>
        public Drawable GetDrawable(int resourceId, int width, int height)
        {
            var drawable = bitmapCacheManagement.Get(resourceId, width, height);
            if (drawable == null)
            {
                drawable = BitmapHelper.GetDrawable(Resources, resourceId, width, height);
                bitmapCacheManagement.Add(drawable, resourceId);
            }
            return drawable;
        }

        /// <summary>
        /// Passes both flags straight to the bitmap cache.
        /// </summary>
        public void RemoveDrawables (bool collect = false, bool remove = true)
        {
            bitmapCacheManagement.Remove (collect, remove);
        }
        
        /// <summary>
        /// With the forced flag a hidden keyboard is shown and a shown one hidden; nothing happens
        /// if the input service is unavailable.
        /// </summary>
        public void ToggleKeyBoard ()
        {
            var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
            imm?.ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        /// <summary>
        /// Checks against the literal package name given here, not against PackageName.
        /// </summary>
        public bool HasPermission (string permissionName)
        {
            bool hasPermission = false;

            Permission permission = PackageManager.CheckPermission(permissionName, "com.quadevio.catalyst");
            if (permission == Permission.Granted)
            {
                hasPermission = true;
            }
            
            return hasPermission;
        }

        public bool HasFeature(string feature)
        {
            PackageManager packageManager = PackageManager;
            return packageManager.HasSystemFeature(feature);
        }
        
        /// <summary>
        /// Derives layout and capability data from the Device snapshot. Missing values become 0,
        /// and pixel sizes go through CalculateDpi with the density. Heap sizes go through
        /// CalculateHeapMB. The upper-cased manufacturer prefix sets IsKindle or IsSamsung, e.g.
        /// "Amazon" becomes "AMAZON".
        /// </summary>
        public DeviceInformation GetDeviceInformation ()
        {
            var vibrator = (Vibrator)GetSystemService(VibratorService);
            var activityService = (ActivityManager)GetSystemService(ActivityService);

            var deviceInformation = new DeviceInformation();
            deviceInformation.WidthPixels = Device.WidthPixels.GetValueOrDefault();
            deviceInformation.HeightPixels = Device.HeightPixels.GetValueOrDefault();
            deviceInformation.NavBarHeightPixels = Device.NavBarHeightPixels.GetValueOrDefault();
            deviceInformation.StatusBarHeightPixels = Device.StatusBarHeightPixels.GetValueOrDefault();
            deviceInformation.Density = Convert.ToSingle(Device.Density.GetValueOrDefault());
            deviceInformation.DensityDpi = Device.DensityDpi.ToString();

            deviceInformation.WidthDpi = DeviceInformation.CalculateDpi(deviceInformation.WidthPixels, deviceInformation.Density);
            deviceInformation.HeightDpi = DeviceInformation.CalculateDpi(deviceInformation.HeightPixels, deviceInformation.Density);
            deviceInformation.NavBarHeightDpi = DeviceInformation.CalculateDpi(deviceInformation.NavBarHeightPixels, deviceInformation.Density);
            deviceInformation.StatusBarHeightDpi = DeviceInformation.CalculateDpi(deviceInformation.StatusBarHeightPixels, deviceInformation.Density);
            deviceInformation.SDKVersion = Device.SDKVersion.GetValueOrDefault();
            deviceInformation.Manufacturer = Device.Manufacturer;
            deviceInformation.Model = Device.Model;
            deviceInformation.IsKindle = Device.Manufacturer.ToUpper().StartsWith("AMAZON");
            deviceInformation.IsSamsung = Device.Manufacturer.ToUpper().StartsWith("SAMSUNG");
            deviceInformation.MakeCalls = Device.CanMakeCalls.GetValueOrDefault();
            deviceInformation.AllocatedHeapMB = DeviceInformation.CalculateHeapMB(Device.AllocatedHeap.GetValueOrDefault());
            deviceInformation.FreeHeapMB = DeviceInformation.CalculateHeapMB(Device.FreeHeap.GetValueOrDefault());
            deviceInformation.AvailableHeapMB = DeviceInformation.CalculateHeapMB(Device.AvailableHeap.GetValueOrDefault());

            // Vibrate and OpenGL flags keep their defaults when the system service or its
            // configuration info is unavailable.
            if (vibrator != null)
            {
                deviceInformation.HasVibrate = vibrator.HasVibrator;
            }

            if (activityService != null)
            {
                var deviceConfigurationInfo = activityService.DeviceConfigurationInfo;
                if (deviceConfigurationInfo != null)
                {
                    deviceInformation.IsOpenGlAvailable = deviceConfigurationInfo.ReqGlEsVersion >= 131072;
                }
            }

            return deviceInformation;
        }
    }
}
