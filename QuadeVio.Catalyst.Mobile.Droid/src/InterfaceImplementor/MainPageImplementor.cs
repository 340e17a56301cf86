/*
 * Implements the shared page contract on Android. Each Navigate method picks a Xamarin.Forms page
 * by device idiom, turns it into a support fragment hosted by MainActivity.Instance, and passes it
 * to LoadXamarinFragments. That method resets the inactivity clock and swaps the fragment into the
 * activity's container. Alert methods show AppCompat dialogs, two of which launch system screens
 * through new-task intents. A default shared-preference entry holding the last run date backs
 * FirstLoginToday and LastLogin. Most members use MainActivity.Instance, so they need that
 * activity to exist.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Preferences;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Autofac;
using QuadeVio.Catalyst.Auth;
using QuadeVio.Catalyst.Auth.Phone;
using QuadeVio.Catalyst.Auth.Tablet;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.SessionSettings.Phone;
using QuadeVio.Catalyst.SessionSettings.Tablet;
using QuadeVio.Catalyst.StudentSelection;
using QuadeVio.Catalyst.StudentSelection.Phone;
using QuadeVio.Catalyst.StudentSelection.Tablet;
using QuadeVio.Catalyst.Views;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Application = Android.App.Application;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using Fragment = AndroidX.Fragment.App.Fragment;
using Intent = Android.Content.Intent;
using Math = System.Math;
using MediaStore = Android.Provider.MediaStore;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.Mobile.Droid.InterfaceImplementor
{
    public class MainPageImplementor : IMainPage
    {
        /// <summary>
        /// Kept between calls so PlayShortSound can release the previous player before it creates
        /// the next one.
        /// </summary>
        private MediaPlayer blipSound, sound2;
        /// <summary>
        /// Static, so the location from the latest NavigateToPinScreen call is shared by every
        /// instance; it stays null until that call.
        /// </summary>
        public static string Location { get; private set; }
        /// <summary>
        /// Resolved from the global container when an instance is constructed, so the container
        /// must already be built at that point.
        /// </summary>
        private IUnitOfWork unitOfWork = DependencySingleton.Instance.Container.Resolve<IUnitOfWork>();

        public void NavigateToPinScreen(string firstName, string lastName, string location, string pin, string userId, bool skipToStudentList = false)
        {
            Fragment fragment = null;
            // Stored before the idiom branch, so tablets record the location even though their
            // page does not receive it.
            Location = location;
            // Only the Essentials tablet idiom takes the tablet page, which gets just
            // skipToStudentList. Every other idiom, unknown included, gets the phone page with
            // name, location, PIN and user id.
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                fragment = new PinTabletPage(skipToStudentList: skipToStudentList).CreateSupportFragment(MainActivity.Instance);
            }
            else
            {
                fragment = new PinPhonePage(firstName, lastName, location, pin, userId, skipToStudentList).CreateSupportFragment(MainActivity.Instance);
            }
            LoadXamarinFragments(fragment);
        }

        public void DisplayAccountLockedAlert()
        {
            // With no activity to host the dialog, the alert is dropped silently rather than
            // throwing.
            if (MainActivity.Instance == null)
            {
                return;
            }
            // RunOnUiThread lets callers on any thread show the dialog, since dialogs must be
            // built on the UI thread.
            MainActivity.Instance.RunOnUiThread(() =>
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.Instance)
                        .SetMessage("Your organization's account is locked. Please contact your administrator.")
                        .SetTitle("Account Locked")
                        .SetNeutralButton("OK", (sender, e) => { });
                    builder.Create();
                    builder.Show();
                }
             );
        }

        public void DisplayNoInternetAlert()
        {
            if (MainActivity.Instance == null)
            {
                return;
            }
            MainActivity.Instance.RunOnUiThread(() =>
            {
                // Retry only dismisses the dialog; Open Settings also calls OpenInternetSettings.
                AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.Instance)
                    .SetMessage("No internet connection. Catalyst will continue to work offline with limited functionality")
                    .SetTitle("No Internet Connection")
                    .SetNeutralButton("Retry", (sender, e) => { })
                    .SetPositiveButton("Open Settings", OpenInternetSettings);
                    builder.Create();
                    builder.Show();
                }
             );
        }
        
        public void DisplayUpgradeAlert()
        {
            if (MainActivity.Instance == null)
            {
                return;
            }
            MainActivity.Instance.RunOnUiThread(() =>
            {
                // Cancel only dismisses the dialog; Update Now also calls OpenCatalystInAppStore.
                var builder = new AlertDialog.Builder(MainActivity.Instance)
                    .SetMessage("There is a newer version of the Catalyst app available that contains new features and fixes for reported issues. Visit the Play Store to download the latest version.")
                    .SetTitle("Catalyst Update Available")
                    .SetNeutralButton("Cancel", (sender, e) => { })
                    .SetPositiveButton("Update Now", OpenCatalystInAppStore);
                builder.Create();
                builder.Show();
            }
                    );
        }

        /// <summary>
        /// Central step for every fragment-based navigation here. It replaces whatever fragment
        /// occupies the activity container with the given one.
        /// </summary>
        private void LoadXamarinFragments(Fragment fragment)
        {
            // The clock is reset before the null check, so even a call with a null fragment counts
            // as user activity.
            if (AppSingleton.Instance.TimeoutClock != null)
            {
                AppSingleton.Instance.TimeoutClock.Reset();
            }
            if (fragment == null) return;
            
            var ft = MainActivity.FManager.BeginTransaction();
            ft.Replace(Resource.Id.container, fragment);
            // Allowing state loss lets the swap go through after the activity has saved its state,
            // instead of throwing. The swap may then be lost if the activity is later restored.
            ft.CommitAllowingStateLoss();
        }

        /// <summary>
        /// Started from the application context, which is not an activity, so the NewTask flag is
        /// required for StartActivity to work.
        /// </summary>
        private void OpenInternetSettings(object sender, EventArgs e)
        {
            var cellularSettings = new Intent("android.settings.WIRELESS_SETTINGS");
            cellularSettings.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(cellularSettings);
        }

        private void OpenCatalystInAppStore(object sender, EventArgs e)
        {
            // A market URI is handled by an installed store app. If no app can handle it,
            // StartActivity throws ActivityNotFoundException.
            string url = "market://details?id=com.quadevio.catalyst";
            var uri = Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// Both pages receive the shared container and isAddingUser. The remaining false arguments
        /// are fixed here.
        /// </summary>
        public void ReturnToLoginPage(bool isAddingUser = false)
        {
            Fragment fragment;
            var container = DependencySingleton.Instance.Container;
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                fragment = new LoginTabletPage(container, isAddingUser, false).CreateSupportFragment(MainActivity.Instance);
            }
            else
            {
                fragment = new LoginPage(container, isAddingUser, false, false).CreateSupportFragment(MainActivity.Instance);
            }
            LoadXamarinFragments(fragment);
        }

        /// <summary>
        /// The same page is used for every idiom and goes through the usual fragment swap.
        /// </summary>
        public void NavigateToBackDoorScreen()
        {
            var fragment = new BackDoorPage().CreateSupportFragment(MainActivity.Instance);
            LoadXamarinFragments(fragment);
        }

        /// <summary>
        /// Returns true at most once per calendar day, because each true result also writes today's
        /// date under "lastRunDate". Example: stored yesterday, so CompareTo gives -1, today is
        /// stored and true is returned; a second call today compares equal and returns false.
        /// </summary>
        public bool FirstLoginToday()
        {
            string result = "";
            MainActivity context = MainActivity.Instance;
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);

            if (sharedPreferences != null)
            {
                var editor = sharedPreferences.Edit();
                result = sharedPreferences.GetString("lastRunDate", "");
                
                // Looks up a read-only culture by the current culture's name. Writing and parsing
                // use it, so the stored text follows that culture's date format.
                var cultureString = CultureInfo.CurrentCulture.ToString();
                var culture = CultureInfo.GetCultureInfo(cultureString);
                
                // A missing or empty entry counts as the first run, so today's date is stored
                // straight away.
                if (string.IsNullOrEmpty(result))
                {
                    string todayDate = DateTime.Today.Date.ToString(culture);  
                    editor.PutString("lastRunDate", todayDate);
                    editor.Apply();
                    return true;
                }

                // First tries the current culture, then the invariant culture. If both fail,
                // MinValue makes the entry count as older than today, so it is overwritten and
                // true is returned.
                if (!DateTime.TryParse(result, culture, DateTimeStyles.None, out DateTime lastRunDate)
                    && !DateTime.TryParse(result, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastRunDate))
                {
                    lastRunDate = DateTime.MinValue;
                }
                // Only date parts are compared, so the time of day is ignored; a negative value
                // means the stored date is earlier than today.
                int datediff = lastRunDate.Date.CompareTo(DateTime.Now.Date);
                
                // A stored date equal to or later than today returns false and leaves the entry
                // unchanged.
                if (datediff < 0 )
                {
                    string todayDate = DateTime.Today.Date.ToString(culture);
                    editor.PutString("lastRunDate", todayDate);
                    editor.Apply();
                    return true;
                }
            }
            // Also reached when no preferences object is returned.
            return false;
        }

        /// <summary>
        /// Returns the raw stored text, formatted in whatever culture was current when
        /// FirstLoginToday wrote it, or empty if nothing is stored. Unlike FirstLoginToday, it
        /// never writes.
        /// </summary>
        public string LastLogin()
        {
            string result = "";
            MainActivity context = MainActivity.Instance;
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);

            if (sharedPreferences != null)
            {
                var editor = sharedPreferences.Edit();
                result = sharedPreferences.GetString("lastRunDate", "");
            }
            return result ?? string.Empty;
        }

        /// <summary>
        /// Unlike the other alerts, this one has no null check and no UI-thread dispatch. The
        /// caller must be on the UI thread with MainActivity.Instance set.
        /// </summary>
        public void DisplayAlert(string title, string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.Instance)
                .SetMessage(message)
                .SetTitle(title)
                .SetPositiveButton("OK", (sender, e) => { });
            builder.Create();
            builder.Show();
        }

        public void DeleteTempFiles()
        {
            // Any exception, such as a missing directory or denied access, ends the whole sweep
            // silently. Files after the failing one are left in place.
            try
            {
                var storagePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
                var fullPath = storagePath.AbsolutePath + "/";
                var files = Directory.GetFiles(fullPath);
                // A case-sensitive match anywhere in the full path, not only at the start of the
                // file name.
                var filesToDelete = files.Where(s => s.Contains("Catalyst_"));
                foreach (var file in filesToDelete)
                {
                    File.Delete(file);
                }
            }
            catch { }
        }

        /// <summary>
        /// Tablets reuse the PIN page as their user selection screen; phones get a separate user
        /// management page.
        /// </summary>
        public void NavigateToUserSelectionScreen(bool skipToStudentList = false)
        {
            Fragment fragment = null;
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                fragment = new PinTabletPage(skipToStudentList: skipToStudentList).CreateSupportFragment(MainActivity.Instance);
            }
            else
            {
                fragment = new PhoneManageUsers(skipToStudentList).CreateSupportFragment(MainActivity.Instance);
            }
            LoadXamarinFragments(fragment);
        }

        /// <summary>
        /// Delegates to the activity, so MainActivity.Instance must be set or this throws
        /// NullReferenceException.
        /// </summary>
        public string GetBuildNumber()
        {
            var activity = MainActivity.Instance;            
            return activity.GetBuildNumber();
        }

        public Version GetBuildVersion()
        {
            var activity = MainActivity.Instance;
            return activity.GetBuildVersion();
        }

        public void NavigateToManageStudents(Guid orgId, Guid userId)
        {
            Fragment fragment = null;
            // These methods test the Forms idiom for Phone, so every non-phone idiom, including
            // unknown, gets the tablet page. The Essentials-based methods above do the opposite.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                fragment = new ManageStudentsPhone(orgId, userId).CreateSupportFragment(MainActivity.Instance);
            }
            else
            {
                fragment = new ManageStudentsTablet(orgId, userId).CreateSupportFragment(MainActivity.Instance);
            }
            LoadXamarinFragments(fragment);
        }

        /// <summary>
        /// Only the tablet page receives studentCaseId and sessionGroupId; the phone page ignores
        /// them.
        /// </summary>
        public void NavigateToListStudents(Guid orgId, Guid userId, string studentCaseId = null, string sessionGroupId = null)
        {
            Fragment fragment = null;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                fragment = new ListStudentsPhone(orgId, userId).CreateSupportFragment(MainActivity.Instance);
            }
            else
            {
                fragment = new ListStudentsTablet(orgId, userId, studentCaseId, sessionGroupId).CreateSupportFragment(MainActivity.Instance);
            }
            LoadXamarinFragments(fragment);
        }

        /// <summary>
        /// The phone detail page is used on every idiom.
        /// </summary>
        public void NavigateToStudentDetail(Guid orgId, Guid userId, string studentCaseId, string sessionGroupId = null)
        {
            Fragment fragment = fragment = new StudentDetailPhone(orgId, userId, studentCaseId, sessionGroupId).CreateSupportFragment(MainActivity.Instance);
            LoadXamarinFragments(fragment);
        }

        public void ErrorRemovingUserAlert()
        {
            // intentionally left blank
        }

        /// <summary>
        /// Teaching sessions get the standard settings pages, which also receive sessionKind. Any
        /// other kind gets the maintenance pages, whose constructors take sessionGroupId first.
        /// </summary>
        public void NavigateToSessionSettings(Guid orgId, Guid studentCaseId, Guid therapistId, string sessionGroupId, Enums.SessionKind sessionKind)
        {
            Fragment fragment = null;
            if (sessionKind == Enums.SessionKind.Teaching)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    fragment = new SessionSettingsTablet(orgId, studentCaseId, therapistId, sessionGroupId, sessionKind).CreateSupportFragment(MainActivity.Instance);
                }
                else
                {
                    fragment = new SessionSettingsPhone(orgId, studentCaseId, therapistId, sessionGroupId, sessionKind).CreateSupportFragment(MainActivity.Instance);
                }
            }
            else
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    fragment = new MaintenanceSessionSettingsTablet(sessionGroupId, orgId, studentCaseId, therapistId).CreateSupportFragment(MainActivity.Instance);
                }
                else
                {
                    fragment = new MaintenanceSessionSettingsPhone(sessionGroupId, orgId, studentCaseId, therapistId).CreateSupportFragment(MainActivity.Instance);
                }
            }

            LoadXamarinFragments(fragment);
        }

        public void NavigateToSelectProgram(Guid orgId, Guid userId, string sessionGroupID, Enums.SessionKind kind)
        {
            Fragment fragment = null;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                fragment = new SelectProgramsTablet(orgId, userId, sessionGroupID, kind).CreateSupportFragment(MainActivity.Instance);
            }
            else
            {
                fragment = new SelectProgramsPhone(orgId, userId, sessionGroupID, kind).CreateSupportFragment(MainActivity.Instance);
            }
            LoadXamarinFragments(fragment);
        }

        public void PlayShortSound()
        {
            var activity = MainActivity.Instance;
            // Releasing the old player before replacing it keeps at most one blip player alive and
            // frees its native resources.
            blipSound?.Release();
            blipSound = MediaPlayer.Create(activity, Resource.Raw.blip);
            blipSound.Start();
        }

        /// <summary>
        /// Navigation is left to the activity rather than a fragment swap, so this method does not
        /// reset the timeout clock itself.
        /// </summary>
        public void NavigateToTargetScreen()
        {
            var activity = MainActivity.Instance;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                activity.NavigateToPhoneTargetScreen();
            }
            else
            {
                activity.NavigateToTabletTargetScreen();
            }
        }

        /// <summary>
        /// Same as NavigateToTargetScreen, except one activity method serves every idiom.
        /// </summary>
        public void NavigateToSoapNotesScreen()
        {
            var activity = MainActivity.Instance;
            activity.NavigateToSoapNoteScreen();
        }
    }
}
