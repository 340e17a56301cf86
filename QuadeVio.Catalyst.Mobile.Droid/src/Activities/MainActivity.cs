/*
 * Hosts the app's Forms screens and routes to the native teaching and SOAP note activities.
 * OnCreate initialises Forms and the current-activity plugin, publishes itself through Instance,
 * FManager and MainApplication.ActiveActivity, and registers Forms dependencies; ShowFirstPage
 * then puts a login page in the container. Intent extras choose what that page skips to and
 * whether a timeout toast shows, and each Navigate call resets the inactivity timeout.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Plugin.CurrentActivity;
using QuadeVio.Catalyst.Auth;
using QuadeVio.Catalyst.Auth.Tablet;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.InterfaceImplementor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    /// <summary>
    /// Hosts the Forms pages (sign-in, user selection, student list, session settings) in its container;
    /// the teaching and SOAP note screens are activities of their own that come back here with ClearTop.
    /// </summary>
    [Activity(Label = "Catalyst", Theme = "@style/MyTheme", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// OnCreate and OnResume set Instance to this object, and OnDestroy clears it only while it
        /// still points here, so destroying an older instance does not wipe out a newer one.
        /// </summary>
        public static MainActivity Instance { get; private set; }
        public static FragmentManager FManager { get; private set; }

        public MainActivity() { }

        public MainActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestedOrientation = MainApplication.Instance.SetScreenOrientation();
            // Forms must be initialised before ShowFirstPage creates a Forms page and turns it
            // into a fragment.
            Forms.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Instance = this;
            FManager = SupportFragmentManager;
            MainApplication.Instance.ActiveActivity = this;

            // Registered before the first page is built, so the pages can resolve these services
            // through DependencyService.
            DependencyService.Register<IMainPage, MainPageImplementor>();
            DependencyService.Register<ICookieService, CookieService>();
            DependencyService.Register<IToastMessage, ToastMessage>();

            SetContentView(Resource.Layout.activity_main);
            ShowFirstPage(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // New extras delivered to this instance put a fresh login page in the container.
            ShowFirstPage(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Instance = this;
            MainApplication.Instance.ActiveActivity = this;
        }

        /// <summary>The login page; a registered device goes on from there to the user selection (or the student list when skipping).</summary>
        void ShowFirstPage(Intent intent)
        {
            // A missing intent or extra counts as false. Tablets get the tablet login page, which
            // takes no timed-out flag, but the toast below is shown on either device.
            var skipToStudentList = intent?.GetBooleanExtra("SkipToStudentList", false) ?? false;
            var timedOut = intent?.GetBooleanExtra("timedOut", false) ?? false;
            var container = DependencySingleton.Instance.Container;
            var page = DeviceInfo.Idiom == DeviceIdiom.Tablet
                ? (ContentPage)new LoginTabletPage(container, false, skipToStudentList)
                : new LoginPage(container, false, timedOut, skipToStudentList);
            // Allowing state loss lets the replacement run even after the activity's state has
            // been saved, at the cost of the change not being restored with that state.
            FManager.BeginTransaction().Replace(Resource.Id.container, page.CreateSupportFragment(this)).CommitAllowingStateLoss();
            if (timedOut)
            {
                new ToastMessage().LongToast("You have been logged out due to inactivity.");
            }
        }

        public string GetBuildNumber() => MainApplication.Instance.BuildNumber.ToString();

        public Version GetBuildVersion() => MainApplication.Instance.AppVersion;

        public void NavigateToPhoneTargetScreen() => Navigate(typeof(TargetPhoneActivity));

        public void NavigateToTabletTargetScreen() => Navigate(typeof(TargetTabletActivity));

        public void NavigateToSoapNoteScreen() =>
            Navigate(DeviceInfo.Idiom == DeviceIdiom.Tablet ? typeof(SoapNoteActivity) : typeof(Phone.SoapNotePhoneActivity));

        void Navigate(Type activity)
        {
            var intent = new Intent();
            intent.SetClass(this, activity);
            // ClearTop closes any activities above an existing instance of the target in the task
            // instead of stacking another copy on top.
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            MainApplication.Instance.ResetTimeout();
        }

        protected override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }
    }
}
