/*
 * Records frequency counts for a student's frequency-duration behaviors over a timed rate session
 * and logs the results as commands. OnCreateView finds the widgets and slides the view in.
 * OnViewCreated loads the current student and user, the filtered behaviors for the list, and any
 * saved timer. The Start, Stop, Cancel and Save buttons drive the per-student timer in
 * AppSingleton.Instance.Timers, and each change is also written to the command log. TimerElapsed
 * ticks refresh the elapsed time and the button set, and handlers are added in OnResume and
 * removed in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.App;
using Android.Runtime;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors
{
	public class BehaviorRateFragment : BaseFragment
	{
		private const string PageNameAnalytics = "BehaviorRateFragment";

		BehaviorDurationRateAdapter behaviorAdapter;

		View behaviorRateView;
		IList<Behavior> behaviors;
		Button cancelButton;
		ListView rateList;
		Spinner rateSpinner;

		View rateSegmentView;
		Button saveButton;
		TextView sessionDuration;

		/// <summary>
		/// Number of TimerElapsed ticks skipped since the last display refresh.
		/// </summary>
		int skipCount;
		Button startButton;
		Button stopButton;
		Student student;
		User user;
		ArrayAdapter toggleAdapter;
		/// <summary>
		/// True from OnPause until the next OnResume; while it is set, TimerElapsed returns early.
		/// </summary>
		bool timerStopped;

		public BehaviorRateFragment() { }

		public BehaviorRateFragment(IntPtr handle, JniHandleOwnership transfer)
		
			: base(handle, transfer) { }

		public static BehaviorRateFragment NewInstance()
		{
			var fragment = new BehaviorRateFragment();
			return fragment;
		}

		/// <summary>
		/// Start offset of the slide-in animation: 700 scaled by screen density, e.g. 700 × 2.0 =
		/// 1400 pixels at density 2, truncated to int.
		/// </summary>
		public int AnimationHeight => (int)(700 * DeviceSingleton.Instance.DeviceInfo.Density);

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			student = TeachingService.Instance.Student;
			user = TeachingService.Instance.User;

			/* Load Behaviors */
			behaviors = AppSingleton.Repository.GetBehaviors(student.StudentCaseId)
				.Where(x => x.DataType == (int)DatumType.FrequencyDuration).ToList();

			/* Show Behavior List */
			behaviorAdapter = new BehaviorDurationRateAdapter(Activity, rateList, behaviors);
			// The same FrequencyDuration filter is applied again in SaveClick, so the saved rates
			// cover the same behaviors as this list.
			rateList.Adapter = behaviorAdapter;

			/* Toggle Increment and Decrement. */
			toggleAdapter = ArrayAdapter.CreateFromResource(
				Activity, Resource.Array.IncrementDecrementArray, Resource.Layout.SpinnerItem);
			// The closed spinner uses the SpinnerItem layout, and the open list uses the platform
			// drop-down row.
			toggleAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			rateSpinner.Adapter = toggleAdapter;

			/* Logic of Buttons */
			ShowStartButton();

			/* Fetch the Timer from the Database */
			LoadTimerFromDb();
			// Order matters: ShowStartButton sets the default, LoadTimerFromDb restores a stored
			// timer if none is in memory, and CheckButtonStates then switches to Cancel and Stop
			// for a running timer or Cancel and Save for a stopped one.
			CheckButtonStates();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.BehaviorRate, container, false);
			view.SetOnTouchListener(this);
			rateList = view.FindViewById<ListView>(Resource.Id.rateList);
			startButton = view.FindViewById<Button>(Resource.Id.startButton);
			stopButton = view.FindViewById<Button>(Resource.Id.stopButton);
			saveButton = view.FindViewById<Button>(Resource.Id.saveButton);
			cancelButton = view.FindViewById<Button>(Resource.Id.cancelButton);
			rateSpinner = view.FindViewById<Spinner>(Resource.Id.spinnerIncrementDecrement);
			// A null TransformationMethod shows the text as written rather than through the
			// button's default transform.
			startButton.TransformationMethod = null;
			saveButton.TransformationMethod = null;
			cancelButton.TransformationMethod = null;
			stopButton.TransformationMethod = null;
			sessionDuration = view.FindViewById<TextView>(Resource.Id.sessionDuration);

			var htmlAnimation =
				new TranslateAnimation(0, 0, AnimationHeight, 0)
				{
					Duration = 500,
					FillAfter = true
				};
			// Slides the whole view up from AnimationHeight pixels below into place over 500 ms;
			// FillAfter keeps it at the end position.
			view.StartAnimation(htmlAnimation);

			return view;
		}

		private void ToggleMenu(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			analyticsService.TrackAction(PageNameAnalytics, "ToggleMenu");
			var position = e.Position;
			// Positions follow IncrementDecrementArray: 0 makes adapter taps increment, 1 makes
			// them decrement, and other positions change nothing.
			switch (position)
			{
				case 0:
					behaviorAdapter.Increment = true;
					behaviorAdapter.NotifyDataSetChanged();
					break;
				case 1:
					behaviorAdapter.Increment = false;
					behaviorAdapter.NotifyDataSetChanged();
					break;
			}
		}

		public override void OnResume()
		{
			base.OnResume();

			timerStopped = false;
			startButton.Click += StartClick;
			stopButton.Click += StopClick;
			cancelButton.Click += CancelClick;
			saveButton.Click += SaveClick;
			// The shared TeachingService subscription is paired with its removal in OnPause, so
			// ticks do not reach this fragment while it is paused.
			TeachingService.Instance.TimerElapsed += TimerElapsed;
			rateSpinner.ItemSelected += ToggleMenu;
		}

		public override void OnPause()
		{
			base.OnPause();

			timerStopped = true;
			TeachingService.Instance.TimerElapsed -= TimerElapsed;
			if(startButton != null)
				startButton.Click -= StartClick;
			if(stopButton != null)
				stopButton.Click -= StopClick;
			if(cancelButton != null)
				cancelButton.Click -= CancelClick;
			if(saveButton != null)
				saveButton.Click -= SaveClick;
			if(rateSpinner != null) 
				rateSpinner.ItemSelected -= ToggleMenu;
		}

		private void LoadTimerFromDb()
		{
			// The timer is loaded only when none exists for the case, so an in-memory timer is not
			// overwritten by the stored start and end times.
			if (!AppSingleton.Instance.Timers.Exists(student.StudentCaseId))
			{
				AppSingleton.Instance.Timers.LoadFromDb(student.StudentCaseId, student.RateTimerStartTime,
					student.RateTimerEndTime);
				TeachingService.Instance.RefreshScrollingMenu();
			}
		}

		private void CheckButtonStates()
		{
			// Ticks post this method to the UI thread, so it returns early once OnDestroy has
			// nulled the adapter or list.
			if (!CheckButtonsExists() || behaviorAdapter == null || rateList == null)
				return;

			// If the timer is neither running nor stopped, the buttons are left as they are.
			if (AppSingleton.Instance.Timers.IsTimerRunning(student.StudentCaseId))
				ShowCancelStopButton();
			if (AppSingleton.Instance.Timers.IsTimerStopped(student.StudentCaseId))
				ShowCancelSaveButton();

			// The adapter receives the running state and the list is redrawn, so the rows match
			// the current timer.
			behaviorAdapter.TimerRunning = AppSingleton.Instance.Timers.IsTimerRunning(student.StudentCaseId);
			behaviorAdapter.NotifyDataSetChanged();
		}

		private void ShowCancelStopButton()
		{
			analyticsService.TrackAction(PageNameAnalytics, "ShowCancelStopButton");
			if (!CheckButtonsExists())
				return;

			startButton.Visibility = ViewStates.Gone;
			cancelButton.Visibility = ViewStates.Visible;
			stopButton.Visibility = ViewStates.Visible;
			saveButton.Visibility = ViewStates.Gone;
		}

		private void ShowCancelSaveButton()
		{
			analyticsService.TrackAction(PageNameAnalytics, "ShowCancelSaveButton");
			if (!CheckButtonsExists())
				return;

			startButton.Visibility = ViewStates.Gone;
			cancelButton.Visibility = ViewStates.Visible;
			stopButton.Visibility = ViewStates.Gone;
			saveButton.Visibility = ViewStates.Visible;
		}

		private void ShowStartButton()
		{
			analyticsService.TrackAction(PageNameAnalytics, "ShowStartButton");
			if (!CheckButtonsExists())
				return;
			startButton.Visibility = ViewStates.Visible;
			cancelButton.Visibility = ViewStates.Gone;
			stopButton.Visibility = ViewStates.Gone;
			saveButton.Visibility = ViewStates.Gone;
		}

		private bool CheckButtonsExists()
		{
			return startButton != null || cancelButton != null || stopButton != null || saveButton != null;
		}

		private void StartClick(object sender, EventArgs e)
		{
			analyticsService.TrackAction(PageNameAnalytics, "StartClick");
			ShowCancelStopButton();
			AppSingleton.Instance.Timers.StartTimer(student.StudentCaseId);
			SetTimeText();

			// Each timer change is logged as a command under the user's portal id and
			// organization, alongside the in-memory timer change.
			var command = new StartBxTimer(student.StudentCaseId, null);
			CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
			TeachingService.Instance.RefreshScrollingMenu();
		}

		private void CancelClick(object sender, EventArgs e)
		{
			analyticsService.TrackAction(PageNameAnalytics, "CancelClick");
			var alert = new AlertDialog.Builder(Activity);

			alert.SetTitle("Are you sure?");
			alert.SetMessage("Canceling will delete all data from this Partial Interval Session");

			// Confirming clears the stored start and end times, the in-memory timer and the
			// counts, logs ClearBxTimer, and returns to the Start button. Continue leaves the
			// session untouched.
			alert.SetPositiveButton("Cancel & Delete", (positivesender, args) =>
			{
				ShowStartButton();
				student.RateTimerEndTime = null;
				student.RateTimerStartTime = null;
				AppSingleton.Instance.Timers.ClearTimer(student.StudentCaseId);

				var clearTimer = new ClearBxTimer(student.StudentCaseId);
				CommandLogService.Instance.AddToCommandLog(clearTimer, user.PortalUserId, user.OrganizationId);
				SetTimeText();
				behaviorAdapter.ClearCount();

			});

			alert.SetNegativeButton("Continue", (positivesender, args) =>
			{
				/* No Operation! */
			});
			alert.Create();
			alert.Show();
		}

		private void StopClick(object sender, EventArgs e)
		{
			analyticsService.TrackAction(PageNameAnalytics, "StopClick");
			// After Stop, only Cancel or Save is offered, so the session must be either discarded
			// or saved.
			ShowCancelSaveButton();
			AppSingleton.Instance.Timers.StopTimer(student.StudentCaseId);
			SetTimeText();

			var command = new StopBxTimer(student.StudentCaseId, DateTime.Now);
			CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
			TeachingService.Instance.RefreshScrollingMenu();
		}

		private void SetTimeText()
		{
			var timeInSeconds = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(student.StudentCaseId);
			// Example: 135 seconds gives minutes 2 and seconds 15, shown as "02:15".
			var minutes = Math.Floor(timeInSeconds / 60.0);
			var seconds = timeInSeconds % 60.0;
			// The text is written only while the TextView still exists, because ticks may post
			// this call after OnDestroy.
			if (sessionDuration == null)
				return;
			sessionDuration.Text = string.Format("{0}:{1}",
				minutes.ToString().PadLeft(2, '0'),
				seconds.ToString().PadLeft(2, '0'));
		}

		private void SaveClick(object sender, EventArgs e)
		{
			analyticsService.TrackAction(PageNameAnalytics, "SaveClick");
			// ActionLoading runs the save while showing the "Saving Data" message, and the final
			// UI reset is posted through RunOnUiThread.
			new ActionLoading(Activity).RunActionAndShow(() =>
			{
				// The elapsed time is read before ClearTimer below, which resets it.
				var elapsedTime = AppSingleton.Instance.Timers.ElapsedTimeInSeconds(student.StudentCaseId);

				// Behaviors are reloaded from the repository with the same filter. Each one gets a
				// RecordBehaviorRate carrying the shared elapsed time and its own FrequencyCount.
				var behaviors = AppSingleton.Repository.GetBehaviors(student.StudentCaseId)
					.Where(x => x.DataType == (int)DatumType.FrequencyDuration)
					.ToList();

				/* Log the Rates */
				foreach (var behavior in behaviors)
				{
					var recordRate = new RecordBehaviorRate(behavior.Id, user.PortalUserId, Guid.Empty,
						elapsedTime,
						behavior.FrequencyCount,TeachingService.Instance.Student.TimeZoneOffset);
					CommandLogService.Instance.AddToCommandLog(recordRate, user.PortalUserId, user.OrganizationId);
				}

				// The stored times and timer are then cleared and ClearBxTimer is logged, as in
				// Cancel, so the next session starts from zero.
				student.RateTimerEndTime = null;
				student.RateTimerStartTime = null;
				var clearTimer = new ClearBxTimer(student.StudentCaseId);
				CommandLogService.Instance.AddToCommandLog(clearTimer, user.PortalUserId, user.OrganizationId);

				AppSingleton.Instance.Timers.ClearTimer(student.StudentCaseId);
				// Clears the counts, redraws the list and returns to showing only the Start
				// button.
				Activity.RunOnUiThread(StartReload);
			}, "Saving Data\r\nPlease Wait...");
		}

		private void StartReload()
		{
			analyticsService.TrackAction(PageNameAnalytics, "StartReload");
			behaviorAdapter.ClearCount();
			behaviorAdapter.NotifyDataSetChanged();
			ShowStartButton();
		}

		private void TimerElapsed(object sender, EventArgs e)
		{
			// With no Activity attached, there is nothing to post the UI updates to.
			if (Activity == null)
				return;
			if (timerStopped) return;
			analyticsService.TrackAction(PageNameAnalytics, "TimerElapsed");

			/* Little Bit of Timer Throttling */
			if (skipCount < 9)
			{
				// Throttling: ticks that find skipCount at 0 through 8 are skipped, raising it to
				// 9. The next tick resets it to 0 and refreshes, so one tick in ten updates the
				// display.
				skipCount++;
				return;
			}

			if (skipCount >= 9)
				skipCount = 0;
			// Both updates touch views, so they are posted to the UI thread.
			Activity.RunOnUiThread(SetTimeText);
			Activity.RunOnUiThread(CheckButtonStates);
		}

		public override void OnDestroy()
		{
			// Views and adapters are disposed and their fields nulled; the null checks in
			// CheckButtonStates and SetTimeText rely on this for ticks posted after teardown.
			toggleAdapter.NullSafeDispose();
			behaviorAdapter.NullSafeDispose();
			cancelButton.NullSafeDispose();
			saveButton.NullSafeDispose();
			sessionDuration.NullSafeDispose();
			startButton.NullSafeDispose();
			stopButton.NullSafeDispose();
			rateSegmentView.NullSafeDispose();
			rateList.NullSafeDispose();
			behaviorRateView.NullSafeDispose();

			rateList = null;
			behaviorAdapter = null;
			cancelButton = null;
			saveButton = null;
			sessionDuration = null;
			startButton = null;
			stopButton = null;
			toggleAdapter = null;

			rateSegmentView = null;
			behaviorRateView = null;

			base.OnDestroy();
			Dispose();
		}
	}
}
