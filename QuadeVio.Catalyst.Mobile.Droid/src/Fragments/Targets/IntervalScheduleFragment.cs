/*
 * Runs a partial-interval observation session for one interval schedule. OnViewCreated loads the
 * schedule, student, user and the schedule's targets from shared state and binds them to the list.
 * The PartialInterval session moves through start, running, stopped, and then save or cancel, and
 * ShowHideButtons maps each state to the visible buttons. Each TimerElapsed tick calls
 * RefreshDisplay, which updates the interval number, the record or observe countdown and the total
 * duration, and stops the session once StopAfter is exceeded. While the session runs, tapping a
 * row toggles that target's behavior in the current interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using Plugin.CurrentActivity;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
	public class IntervalScheduleFragment : BaseFragment
	{
		protected Target target;
		protected Student student;
		IntervalSchedule intervalSchedule;
		Button cancelButton;
		ListView intervalList;
		TextView intervalNum;
		IntervalScheduleAdapter intervalScheduleAdapter;
		View intervalScheduleView;
		TextView record;
		TextView remaining;
		Button saveButton;
		TextView sessionDuration;
		Button startButton;
		Button backButton;
		Button stopButton;
		IList<Target> targets;
		TextView title;
		User user;
		/// <summary>
		/// True until the first observe tick after a record phase; it makes the list refresh once
		/// per switch from recording to observing.
		/// </summary>
		bool startObserve = true;
		public IntervalScheduleFragment()
		{

		}

		public IntervalScheduleFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public static IntervalScheduleFragment NewInstance()
		{
			IntervalScheduleFragment fragment = new IntervalScheduleFragment();
			return fragment;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			target = TeachingService.Instance.CurrentTarget;
			intervalSchedule = TeachingService.Instance.IntervalSchedule;
			var sessionKind = TeachingService.Instance.SessionMode;
			student = TeachingService.Instance.Student;
			user = TeachingService.Instance.User;
			// Maps the session kind to the status used to fetch targets: MassTrial gives
			// MassTrial, Guidance gives MassGuidance, anything else gives Running. Only targets in
			// that status for this schedule and student are listed.
			var targetStatus = sessionKind == SessionKind.MassTrial ? TargetStatus.MassTrial : (sessionKind == SessionKind.Guidance ? TargetStatus.MassGuidance : TargetStatus.Running);
			targets = AppSingleton.Repository.GetIntervalTargets(student.StudentCaseId, intervalSchedule.IntervalScheduleId, targetStatus);

			// Zeroed placeholders; RefreshDisplay below fills them in at once if a session for
			// this schedule is already running.
			intervalNum.Text = "00";
			remaining.Text = "00:00";
			sessionDuration.Text = "00:00";
			title.Text = intervalSchedule.Name;

			intervalScheduleAdapter = new IntervalScheduleAdapter(Activity, intervalSchedule, targets);
			intervalList.Adapter = intervalScheduleAdapter;
			RefreshDisplay();

			ShowHideButtons();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FragmentIntervalSchedule, container, false);
			stopButton = view.FindViewById<Button>(Resource.Id.StopButton);
			saveButton = view.FindViewById<Button>(Resource.Id.SaveButton);
			cancelButton = view.FindViewById<Button>(Resource.Id.CancelButton);
			startButton = view.FindViewById<Button>(Resource.Id.StartButton);
			backButton = view.FindViewById<Button>(Resource.Id.IntervalBackButton);

			// Clearing the transformation shows the button text as written instead of the
			// platform's default all-caps form.
			startButton.TransformationMethod = null;
			saveButton.TransformationMethod = null;
			cancelButton.TransformationMethod = null;
			stopButton.TransformationMethod = null;
			// The back button may be absent from this layout, so it is null-checked here and in
			// every later use.
			if (backButton != null)
			{
				backButton.TransformationMethod = null;
			}
			record = view.FindViewById<TextView>(Resource.Id.RecordLable);
			intervalList = view.FindViewById<ListView>(Resource.Id.IntervalList);
			intervalNum = view.FindViewById<TextView>(Resource.Id.IntervalNum);
			remaining = view.FindViewById<TextView>(Resource.Id.RemainingTime);
			sessionDuration = view.FindViewById<TextView>(Resource.Id.SessionDuration);
			title = view.FindViewById<TextView>(Resource.Id.Title);
			return view;
		}

		private void ScheduleListClick(object sender, AdapterView.ItemClickEventArgs eventArgs)
		{
			var session = PartialInterval.GetSession(intervalSchedule.IntervalScheduleId);
			// Taps are ignored unless a session exists for this schedule and is running, so a
			// stopped session cannot be changed from the list.
			if (session == null || !session.IsRunning)
			{
				return;
			}
			var target = intervalScheduleAdapter[eventArgs.Position];

			// Toggles the tapped target's behavior for the current interval, recorded with the
			// user's PortalUserId.
			PartialInterval.ToggleBehaviorForInterval(intervalSchedule.IntervalScheduleId, target.TargetId, user.PortalUserId);
			// Passes the tapped row's existing view to GetView instead of notifying the whole
			// list.
			intervalScheduleAdapter.GetView(eventArgs.Position, eventArgs.View, intervalList);
		}

		private void RefreshDisplay()
		{
			// With no Activity there is no UI thread to post to, so the refresh is skipped.
			if (Activity == null)
			{
				return;
			}

			Activity.RunOnUiThread(() =>
			{
				try
				{
					if (!PartialInterval.IsRunning(intervalSchedule.IntervalScheduleId))
					{
						intervalNum.Text = "00";
						remaining.Text = "00:00";
						sessionDuration.Text = "00:00";
					}
					else
					{
						var interval = PartialInterval.GetSession(intervalSchedule.IntervalScheduleId).CurrentInterval;

						// Example: with StopAfter 10, the first tick in interval 11 stops the
						// session; the labels below are still set from that interval for this
						// tick.
						if (intervalSchedule.StopAfter != null && interval.IntervalNumber > intervalSchedule.StopAfter)
						{
							Stop();
						}

						// Pads to two digits: interval 7 shows "07", while 123 stays "123".
						intervalNum.Text = interval.IntervalNumber.ToString().PadLeft(2, '0');

						if (interval.Recording)
						{
							remaining.Text = interval.RecordSecondsLeft.ToFormattedTime();
							startObserve = true;
						}
						else
						{
							// Only the first observe tick after recording refreshes the list;
							// later observe ticks skip it until recording sets the flag again.
							if (startObserve)
							{
								startObserve = false;
								intervalScheduleAdapter.NotifyDataSetChanged();
							}
							remaining.Text = interval.ObserveSecondsLeft.ToFormattedTime();
						}

						if (interval.Recording)
						{
							record.Text = "Record";
						}
						else
						{
							record.Text = "Observe";
						}
						sessionDuration.Text = interval.TotalDuration.ToFormattedTime();
					}
				}
				catch (Exception)
				{
					// Any failure while refreshing detaches this handler from the timer, so the
					// display freezes until OnResume subscribes it again.
					TeachingService.Instance.TimerElapsed -= FireEverySecond;
				}
			});
		}

		/// <summary>
		/// Shared by the stop button and the StopAfter limit in RefreshDisplay; once stopped,
		/// ShowHideButtons shows Cancel and Save.
		/// </summary>
		void Stop()
		{
			PartialInterval.Stop(intervalSchedule);
			ShowHideButtons();
			RefreshDisplay();
			intervalScheduleAdapter.NotifyDataSetChanged();
			MainApplication.Instance.ResetTimeout();
		}

		private void FireEverySecond(object sender, EventArgs e)
		{
			RefreshDisplay();
		}

		private void StopClick(object sender, EventArgs e)
		{
			Stop();
			MainApplication.Instance.ResetTimeout();
		}

		private void ShowStartButton()
		{
			startButton.Visibility = ViewStates.Visible;
			cancelButton.Visibility = ViewStates.Gone;
			stopButton.Visibility = ViewStates.Gone;
			saveButton.Visibility = ViewStates.Gone;
		}

		private void ShowCancelSaveButton()
		{
			startButton.Visibility = ViewStates.Gone;
			cancelButton.Visibility = ViewStates.Visible; ;
			stopButton.Visibility = ViewStates.Gone;
			saveButton.Visibility = ViewStates.Visible;
		}

		private void ShowHideButtons()
		{
			// Running shows Cancel and Stop, stopped shows Cancel and Save, and any other state
			// shows only Start.
			if (PartialInterval.IsRunning(intervalSchedule.IntervalScheduleId))
			{
				startButton.Visibility = ViewStates.Gone;
				cancelButton.Visibility = ViewStates.Visible;
				stopButton.Visibility = ViewStates.Visible;
				saveButton.Visibility = ViewStates.Gone;
			}
			else if (PartialInterval.IsStopped(intervalSchedule.IntervalScheduleId))
			{
				ShowCancelSaveButton();
			}
			else
			{
				ShowStartButton();
			}
		}

		private void StartClick(object sender, EventArgs e)
		{
			// Starts a session keyed by the schedule id, with the schedule's interval length and
			// record duration in seconds.
			PartialInterval.Start(intervalSchedule.IntervalScheduleId, intervalSchedule.IntervalInSeconds,
					intervalSchedule.RecordDurationInSeconds);
			ShowHideButtons();
			RefreshDisplay();
			intervalScheduleAdapter.NotifyDataSetChanged();
		}

		void SaveClick(object sender, EventArgs e)
		{

			var actionLoading = new ActionLoading(Activity);

			actionLoading.RunActionAndShow(() =>
			{
				// Saves the session for all listed targets. The button reset changes views, so it
				// is posted to the UI thread; RefreshDisplay posts its own work there.
				PartialInterval.Save(student, intervalSchedule, user.PortalUserId, targets);
				Activity.RunOnUiThread(() =>
				{
					UpdateScreen();
				});
				RefreshDisplay();
			},
			"Saving Data\r\nPlease Wait...");
		}

		private void UpdateScreen()
		{
			ShowStartButton();
			foreach (var target in targets)
			{
				// Each listed target is undone in the teaching service once the session has been
				// saved.
				TeachingService.Instance.UndoTarget(target.TargetId);
			}
		}

		void CancelClick(object sender, EventArgs e)
		{
			// Cancelling deletes the session's data, so it first asks for confirmation. Only the
			// positive button cancels and updates the buttons and labels; Continue leaves the
			// session untouched.
			var builder = new Android.App.AlertDialog.Builder(Activity);

			builder.SetTitle("Are you sure?");
			builder.SetMessage("Canceling will delete all data from this Partial Interval Session");
			builder.SetPositiveButton("Cancel & Delete", (positivesender, args) =>
			{
				PartialInterval.Cancel(intervalSchedule);
				ShowHideButtons();
				RefreshDisplay();
			});
			builder.SetNegativeButton("Continue", (positivesender, args) =>
			{
				//Do Nothing
			});

			builder.Create();
			builder.Show();
		}

		public override void OnPause()
		{
			base.OnPause();
			// Every handler attached in OnResume is removed here, so a paused fragment gets no
			// ticks or clicks and resuming does not attach them twice.
			TeachingService.Instance.TimerElapsed -= FireEverySecond;
			if (startButton != null)
			{
				startButton.Click -= StartClick;
			}

			if (stopButton != null)
			{
				stopButton.Click -= StopClick;
			}

			if (cancelButton != null)
			{
				cancelButton.Click -= CancelClick;
			}

			if (saveButton != null)
			{
				saveButton.Click -= SaveClick;
			}

			if (intervalList != null)
			{
				intervalList.ItemClick -= ScheduleListClick;
			}

			if (backButton != null)
			{
				backButton.Click -= BackClick;
			}
		}

		public override void OnResume()
		{
			base.OnResume();

			// Subscribing here rather than in OnViewCreated pairs each attach with its removal in
			// OnPause.
			TeachingService.Instance.TimerElapsed += FireEverySecond;
			stopButton.Click += StopClick;
			startButton.Click += StartClick;
			cancelButton.Click += CancelClick;
			saveButton.Click += SaveClick;
			intervalList.ItemClick += ScheduleListClick;
			if (backButton != null)
			{
				backButton.Click += BackClick;
			}
		}

		void BackClick(object sender, EventArgs e)
		{
			TeachingService.Instance.CloseSession();
		}

		public override void OnDestroy()
		{
			// Releases the wrappers of the views and adapter and clears the fields, then runs the
			// base teardown and disposes this fragment.
			startButton.NullSafeDispose();
			cancelButton.NullSafeDispose();
			backButton.NullSafeDispose();
			saveButton.NullSafeDispose();
			stopButton.NullSafeDispose();
			intervalNum.NullSafeDispose();
			intervalList.NullSafeDispose();
			record.NullSafeDispose();
			title.NullSafeDispose();
			remaining.NullSafeDispose();
			intervalScheduleAdapter.NullSafeDispose();
			intervalScheduleView.NullSafeDispose();
			cancelButton = null;
			saveButton = null;
			startButton = null;
			remaining = null;
			backButton = null;
			intervalNum = null;
			stopButton = null;
			record = null;
			intervalScheduleAdapter = null;
			title = null;
			startButton = null;
			intervalList = null;
			intervalScheduleView = null;
			base.OnDestroy();
			Dispose();
		}
	}
}
