/*
 * Abstract base for the teaching screens. OnCreate resolves the analytics service from the shared
 * container, starts the app-wide timeout clock, creates two beep players and applies orientation
 * and device window flags. While resumed, it subscribes to TeachingService events for sounds,
 * momentary and reminder dialogs, target-view switching, scroll refresh and session close, and
 * OnPause removes every one of them so handlers run only in the foreground. A left and right
 * fragment pair fills leftFrame and momentumFrame; LoadFragment and DestroyFragment wrap the
 * support fragment transactions. A timeout that fires while the screen is in the background is
 * deferred until the next resume, and touches reset the clock through OnTouch.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using QuadeVio.Catalyst.Domain;
using AD = Android.Media;
using QuadeVio.Catalyst.Events;
using QuadeVio.Catalyst.Infrastructure.Services;
using Xamarin.Essentials;
using Serilog;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using AndroidX.AppCompat.App;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Shared.EventHandlers;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Mobile.Droid.Fragments;
using Autofac;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using AlertDialog = Android.App.AlertDialog;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities
{
    [Activity(Label = "TeachingActivity")]
    public abstract class TeachingActivity : AppCompatActivity, View.IOnTouchListener
    {
        /// <summary>
        /// Resolved in OnCreate, so subclasses may call TrackAction only after base.OnCreate has
        /// run.
        /// </summary>
        public IAnalyticsService analyticsService;
        const string PageNameAnalytics = "TeachingActivity";

        AD.MediaPlayer shortBeep;
        AD.MediaPlayer longBeep;
        /// <summary>
        /// The fragment pair currently shown; ConfiugreTargets, Momentum and ShowIntervalSchedule
        /// replace it.
        /// </summary>
        Fragment leftFragment, rightFragment;
        /// <summary>
        /// Kept so RefreshScrollingMenu can reach the fragment loaded by ConfigureScrollMenu.
        /// </summary>
        BehaviorScrollFragment behaviorScrollFragment;
        /// <summary>
        /// True between OnPause and OnResume; it decides whether a timeout logs out at once or is
        /// deferred.
        /// </summary>
        bool appInBackground;
        /// <summary>
        /// Set when the timeout fires while in the background; OnResume reads it and logs out.
        /// </summary>
        bool appTimedOut;

        public TeachingActivity()
        {

        }

        public TeachingActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {

        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var container = DependencySingleton.Instance.Container;
            analyticsService = container.Resolve<IAnalyticsService>();
            // Runs before subclasses continue their OnCreate, so the clock is active by the time
            // their views appear.
            SetupTimeOut();

            // MediaPlayer.Create returns null if the player cannot be created, which is why the
            // play handlers check for null.
            shortBeep = AD.MediaPlayer.Create(this, Resource.Raw.BeepShort);
            longBeep = AD.MediaPlayer.Create(this, Resource.Raw.BeepLong);

            ConfigureSettings();
        }

        void SetupTimeOut()
        {
            // The clock is shared through AppSingleton across activities, so only the first
            // teaching activity creates it.
            if(AppSingleton.Instance.TimeoutClock == null)
            {
                AppSingleton.Instance.TimeoutClock = new TimeoutClock(false);
            }

            // Each instance adds its own handler here and removes it in OnDestroy. Start is called
            // on every OnCreate.
            AppSingleton.Instance.TimeoutClock.TimedOut += TimeoutClock_TimedOut;
            AppSingleton.Instance.TimeoutClock.Start();
        }

        void TimeoutClock_TimedOut(object sender, EventArgs e)
        {
            if(this == null)
            {
                return;
            }

            // Logging out needs the activity in the foreground, so a timeout in the background
            // only sets a flag.
            if (appInBackground)
            {
                appTimedOut = true;
            }
            else
            {
                Logout();
            }
        }

        protected void ConfigureScrollMenu()
        {
            behaviorScrollFragment = BehaviorScrollFragment.NewInstance();
            LoadFragment(behaviorScrollFragment, true, Resource.Id.behaviorContainer, false, "");
        }

        protected void RefreshScrollingMenu(object sender, EventArgs e)
        {
            // The event may be raised on another thread; fragment work is marshalled to the UI
            // thread.
            RunOnUiThread(() =>
            {
                // One not resumed yet refreshes itself when it resumes.
                if (behaviorScrollFragment != null && behaviorScrollFragment.IsResumed)
                {
                    behaviorScrollFragment.Refresh();
                }
            });
        }

        /// <summary>
        /// Removes the pair only when both are set. On the first ConfiugreTargets call both are
        /// null, so nothing happens.
        /// </summary>
        void RemoveFragments()
        {
            if (leftFragment != null && rightFragment != null)
            {
                DestroyFragment(leftFragment);
                DestroyFragment(rightFragment);
            }
        }


        /// <summary>
        /// Both frames are replaced, so any earlier content in them is discarded.
        /// </summary>
        protected void ConfiugreTargets()
        {
            RemoveFragments();
            leftFragment = Fragments.Targets.TargetListFragment.NewInstance();

            rightFragment = Fragments.Shared.TargetFragment.NewInstance();
            LoadFragment(leftFragment, true, Resource.Id.leftFrame, false, "");
            LoadFragment(rightFragment, true, Resource.Id.momentumFrame, false, "");
        }

        /// <summary>
        /// Pairs the target list with the multiple-momentum view. ShowMomentumTarget reaches it
        /// through the MultipleMomentumEvent.
        /// </summary>
        public void Momentum()
        {
            RemoveFragments();
            leftFragment = Fragments.Targets.TargetListFragment.NewInstance();

            rightFragment = Fragments.Targets.MultipleMomentumFragment.NewInstance();

            LoadFragment(rightFragment, true, Resource.Id.momentumFrame, false, "");
            LoadFragment(leftFragment, true, Resource.Id.leftFrame, false, "");
        }

        void ConfigureSettings()
        {
            // Orientation and device details come from MainApplication.
            RequestedOrientation = MainApplication.Instance.SetScreenOrientation();
            DeviceInformation info = MainApplication.Instance.GetDeviceInformation();

            if (info.Model == "KFTHWI")//This is to ensure that the hardware buttons do not display
            {
                Window.AddFlags(WindowManagerFlags.Fullscreen);
                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.HideNavigation;
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so a device without vibration still plays the beep.
        /// </summary>
        void Vibrate()
        {
            try
            {
                Vibration.Vibrate();
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Log.Error(fnsEx, "Vibrate feature not available on device");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured vibrating");
            }
        }

        /// <summary>
        /// Raised by SessionCompleteEvent; the empty Ok handler only closes the dialog.
        /// </summary>
        protected void SessionComplete(object sender, EventArgs e)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this)
                .SetMessage("There are no more targets in this session")
            .SetTitle("Session Complete")
            .SetPositiveButton("Ok", (s, args) =>
            {
            });
            alert.Create();
            alert.Show();
        }

        protected void ShowMomentary(object sender, EventArgs e)
        {
            // The dialog path ignores contentId, and the dialog is shown non-cancelable with tag
            // momentarySample.
            LoadFragment(Dialogs.MomentarySampleDialog.NewInstance(), false, 0, true, "momentarySample");
        }

        protected void PlayShortSound(object sender, EventArgs e)
        {
            // Sound events may arrive off the UI thread, so playback and vibration run on it.
            RunOnUiThread(() =>
            {
                if (shortBeep != null)
                {
                    shortBeep.Start();
                }

                Vibrate();
            });
        }

		protected void PlayLongSound(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                if (longBeep != null)
                {
                    longBeep.Start();
                }

                Vibrate();
            });
        }

        /// <summary>
        /// Runs on each TimerElapsed tick. It exits unless reminders are due and none is already
        /// showing, and records the run before fetching so the next tick waits for the next
        /// interval.
        /// </summary>
        void CheckForUpdate(object sender, EventArgs e)
        {
            var reminderService = TeachingService.Instance.ReminderDisplay;

            if (!reminderService.IsTimeToCheckForReminders || TeachingService.Instance.ReminderShowing)
                return;

            reminderService.UpdateLastRun();

            var reminders = reminderService.PushRemindersThatNeedToShow();

            if (reminders.Count > 0)
            {
                // Blocks further reminder dialogs while it stays true.
                TeachingService.Instance.ReminderShowing = true;
                ReminderDialog dialog = ReminderDialog.NewInstance();
                dialog.SetReminderInformation(reminders);
                LoadFragment(dialog, false, 0, true, "reminderR");
            }
        }

        void Logout()
        {
            // Stops the shared clock first so it cannot fire again while this activity finishes.
            AppSingleton.Instance.TimeoutClock.Stop();
            TeachingService.Instance.Cleanup();

			Intent intent = new Intent();
            intent.SetClass(this, typeof(MainActivity));
            intent.PutExtra("timedOut", true);
            // ClearTop closes any activities above an existing MainActivity in the task; the
            // timedOut extra tells it why.
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// ConfiugreTargets replaces both frames with the target list and target view.
        /// </summary>
        void ShowTarget(object sender, EventArgs e)
        {
            RemoveFragments();
            ConfiugreTargets();
        }

        /// <summary>
        /// Same left list as the other layouts, with the interval schedule on the right.
        /// </summary>
        void ShowIntervalSchedule(object sender, EventArgs e)
        {
            RemoveFragments();
            leftFragment = Fragments.Targets.TargetListFragment.NewInstance();
            rightFragment = Fragments.Targets.IntervalScheduleFragment.NewInstance();

            LoadFragment(rightFragment, true, Resource.Id.momentumFrame, false, "");
            LoadFragment(leftFragment, true, Resource.Id.leftFrame, false, "");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Cleared before the timeout check below, so any TimedOut raised from here on logs out
            // directly.
            appInBackground = false;
            // Subscriptions are added on every resume; OnPause removes each one, so handlers never
            // stack up.
            TeachingService.Instance.CanShowMomentary = true;
            TeachingService.Instance.ShortSoundPlayEvent += PlayShortSound;
            TeachingService.Instance.LongSoundPlayEvent += PlayLongSound;
            TeachingService.Instance.ShowMomentaryEvent += ShowMomentary;
            TeachingService.Instance.SessionCompleteEvent += SessionComplete;
            TeachingService.Instance.MultipleMomentumEvent += ShowMomentumTarget;
            TeachingService.Instance.TimerElapsed += CheckForUpdate;
            TeachingService.Instance.CloseSessionEvent += CloseSession;
            TeachingService.Instance.RefreshScrollingMenuEvent += RefreshScrollingMenu;
			TeachingService.Instance.ShowIntervalScheduleEvent += ShowIntervalSchedule;
			TeachingService.Instance.ShowTargetEvent += ShowTarget;

            if (AppSingleton.Instance.TimeoutClock != null)
            {
                AppSingleton.Instance.TimeoutClock.CheckTimeout();
            }

            // Performs the logout deferred by TimeoutClock_TimedOut while the app was in the
            // background.
            if (appTimedOut)
            {
                Logout();
            }
        }

		/// <summary>
		/// Mirrors OnResume exactly; any event added there must be removed here, or a paused
		/// activity would keep reacting.
		/// </summary>
		protected override void OnPause()
        {
            base.OnPause();
            appInBackground = true;
            TeachingService.Instance.ShortSoundPlayEvent -= PlayShortSound;
            TeachingService.Instance.LongSoundPlayEvent -= PlayLongSound;
            TeachingService.Instance.ShowMomentaryEvent -= ShowMomentary;
            TeachingService.Instance.SessionCompleteEvent -= SessionComplete;
            TeachingService.Instance.MultipleMomentumEvent -= ShowMomentumTarget;
            TeachingService.Instance.TimerElapsed -= CheckForUpdate;
            TeachingService.Instance.CloseSessionEvent -= CloseSession;
            TeachingService.Instance.RefreshScrollingMenuEvent -= RefreshScrollingMenu;
			TeachingService.Instance.ShowIntervalScheduleEvent -= ShowIntervalSchedule;
			TeachingService.Instance.ShowTargetEvent -= ShowTarget;

        }

        /// <summary>
        /// Starts the given activity type with ClearTop and resets the timeout; unlike Logout, it
        /// does not finish this activity.
        /// </summary>
        private void CreateIntent(Type type)
        {
            Intent intent = new Intent();
            intent.SetClass(this, type);
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            MainApplication.Instance.ResetTimeout();
        }

        /// <summary>
        /// Returns to MainActivity with SkipToStudentList set and finishes this screen.
        /// </summary>
        private void CloseSession(object sender, EventArgs e)
        {
            Intent intent = new Intent();
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.SetClass(this, typeof(MainActivity));
            intent.PutExtra("SkipToStudentList", true);
            StartActivity(intent);
            Finish();
        }

        private void ShowMomentumTarget(object sender, EventArgs e)
        {
            Momentum();
        }

        /// <summary>
        /// Does nothing for null. Commit schedules the removal rather than running it immediately.
        /// </summary>
        protected void DestroyFragment(Fragment fragment)
        {
            if (fragment == null)
                return;

            FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            if (ft != null)
            {
                ft.Remove(fragment);
                ft.Commit();
            }
        }

        /// <summary>
        /// With dialog false, the fragment replaces or is added to contentId. With dialog true,
        /// contentId is ignored and the fragment must be a DialogFragment, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public void LoadFragment(Fragment fragment, bool replaceContent, int contentId, bool dialog = false, string tag = "")
        {
            if (fragment == null)
                return;

            FragmentTransaction ft = SupportFragmentManager.BeginTransaction();

            if (!dialog)
            {

                if (replaceContent)
                {
                    ft.Replace(contentId, fragment);
                }
                else
                {
                    ft.Add(contentId, fragment);
                }

                ft.Commit();
            }
            else
            {

				var dialogFragment = (DialogFragment)fragment;
                // Non-cancelable, so back presses and outside taps do not dismiss reminder or
                // momentary dialogs.
                dialogFragment.Cancelable = false;
                dialogFragment.Show(ft, tag);
            }
        }

        protected override void OnDestroy()
        {
            // Detaches from the shared clock so it no longer calls into this destroyed activity.
            if (AppSingleton.Instance.TimeoutClock != null)
            {
                AppSingleton.Instance.TimeoutClock.TimedOut -= TimeoutClock_TimedOut;
            }

            if (shortBeep != null)
            {
                // Release frees the native player, and Dispose frees the managed wrapper; nulling
                // stops later play handlers from using it.
                shortBeep.Release();
                shortBeep.Dispose();
                shortBeep = null;
            }

            if (longBeep != null)
            {
                longBeep.Release();
                longBeep.Dispose();
                longBeep = null;
            }

            base.OnDestroy();
            Dispose();
        }

        /// <summary>
        /// Every touch resets the inactivity timeout; returning true consumes the event.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            MainApplication.Instance.ResetTimeout();
            return true;
        }
    }
}
