/*
 * Runs the timed session screen for one functional analysis. It picks the first ordered session
 * with no completion date and shows that session's condition. The user starts a timed recording,
 * taps behavior rows to count them, and every count, undo, completion or cancellation is written
 * as a command through CommandLogService. Android calls OnCreateView to find the views, then
 * OnViewCreated to load the repository data and call LoadControls and ShowNextCondition, and
 * OnResume/OnPause attach and detach the button handlers. While a session runs, endTimeUtc,
 * sessionIdentifier and sessionCondition hold its state, and Notify counts down against endTimeUtc
 * until recording stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;
using QuadeVio.Catalyst.Shared;
using DomainBehavior = QuadeVio.Catalyst.Domain.Behavior;
namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.FA
{
	/// <summary>
	/// Shows a single functional analysis, whose id string comes from the Arguments bundle written
	/// by NewInstance.
	/// </summary>
	public class FaHomeFragment : TaskFragment<AndroidX.Fragment.App.Fragment>
	{
		const string IN_SESSION_MSG = "Record observed session behaviors below. Click the minus button to delete inadvertent data recording.";
		const string GENERAL_MSG = "Below is the overview of the assessments sessions. \nCompleted sessions have been checked off.";
		/// <summary>
		/// Bundle key for the analysis id; Id passes its value to Guid.Parse, so a missing key
		/// falls back to "" and Guid.Parse throws.
		/// </summary>
		const string IDENTIFIER = "functionalanalysis_id";
		/// <summary>
		/// Ordered session currently shown; set in OnViewCreated and NextConditionClick and used as
		/// the session id in CompleteFASession and the note dialog.
		/// </summary>
		private Guid? orderedSessionId;//orderedId
		/// <summary>
		/// Condition of the current session; cleared after completion or cancellation, and together
		/// with sessionIdentifier it decides InProcess.
		/// </summary>
		private Guid? sessionCondition;//conditionId
		/// <summary>
		/// Gets a new Guid on each start in StartSessionClick and is copied into
		/// CurrentSession.Idenitfier, so every data point in one run shares it.
		/// </summary>
		private Guid? sessionIdentifier;//uuid
		/// <summary>
		/// Non-null only while recording runs; Notify compares it with the event time and clears it
		/// when time runs out.
		/// </summary>
		private DateTime? endTimeUtc;//endTimeUtc
		#region Properties
		public override event EventHandler OnStarted;
		public List<DomainBehavior> Behaviors { get; set; }
		public AssessmentSession CurrentSession { get; private set; }
		/// <summary>
		/// Static, so every instance shares these lists and each OnViewCreated overwrites them.
		/// </summary>
		public static IList<Condition> Conditions { get; private set; }
		public static IList<FuntionalAnalysisOrderedSession> Sessions { get; private set; }
		#endregion

		#region Fields
		/// <summary>
		/// Static as well; the cancel callback and NextConditionClick read it for the analysis id.
		/// </summary>
		static FunctionalAnalysis assessment;
		AssessmentBehaviorAdapter behaviorAdapter;
		CancelAssessmentDialog cancel = null;
		AssessmentsActivity parent;
		SessionProgressAdapter sessionProgressAdapter;
		ExpandableListView sessionProgressList;
		MediaPlayer sound = null;
		Button cancelSessionButton;
		TextView conditionName;
		Button continueButton;
		WebView note;
		View faHomeView;
		TextView infoMessage;
		public ExpandableListView behaviorList = null;
		View scrollNotes;
		TextView sessionDuration;
		Button startSessionButton;
		ImageView editNote;
		View noteSection;
		#endregion
		public FaHomeFragment()
		{
		}

		public FaHomeFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		Guid Id => Guid.Parse(Arguments.GetString(IDENTIFIER, ""));

		public static FaHomeFragment NewInstance(string id)
		{
			var bundle = new Bundle();
			bundle.PutString(IDENTIFIER, id);
			return new FaHomeFragment { Arguments = bundle };
		}

		/// <summary>
		/// If no session is running, the view closes at once. Otherwise a cancel dialog opens, and
		/// its callback decides the outcome. A true result with a message logs CancelFASession and
		/// clears the fragment. A true result with an empty message logs CompleteFASession and
		/// stops recording. A false result only closes the dialog, so the session keeps running.
		/// </summary>
		public override void CancelRequest()
		{
			if (!InProcess())
			{
				parent.DismissView();
				return;
			}

			cancel = CancelAssessmentDialog.NewInstance();
			parent.LoadFragment(cancel, false, 0, true, "cancelAssessment");
			cancel.Callback = (bool result, string exceptionMessage) =>
			{
				cancel.Dismiss();
				if (result)
				{
					if (!string.IsNullOrEmpty(exceptionMessage))
					{
						// The casts rely on InProcess having been true when the dialog opened.
						var command = new CancelFASession(Guid.NewGuid(), assessment.FunctionalAnalysisId, (Guid)sessionCondition, (Guid)sessionIdentifier, exceptionMessage, SystemTime.UtcNow);
						CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
						parent.ListFragment.LockAssessmentList = false;
						parent.ChangeFragment(null, null);
					}
					else
					{
						CompleteFASession command = new CompleteFASession((Guid)orderedSessionId, assessment.FunctionalAnalysisId, (Guid)sessionIdentifier, SystemTime.UtcNow);
						CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
						endTimeUtc = null;
						behaviorAdapter?.DataRecording(false);
					}
					parent.ListFragment.LockAssessmentList = false;
					// Clearing these makes InProcess false, so a later CancelRequest just
					// dismisses the view.
					sessionIdentifier = null;
					sessionCondition = null;
				}
			};
		}

		public override bool InProcess()
		{
			return sessionIdentifier.HasValue && sessionCondition.HasValue;
		}

		/// <summary>
		/// Returns early once the fragment is destroyed (parent null) or when no session is timing.
		/// The check runs again on the UI thread because endTimeUtc can be cleared before the
		/// posted action runs.
		/// </summary>
		public override void Notify(DateTime eventTime)
		{
			if (parent == null)
				return;

			if (!endTimeUtc.HasValue)
				return;

			parent.RunOnUiThread(() =>
			{
				if (!endTimeUtc.HasValue || cancelSessionButton == null || behaviorAdapter == null)
					return;
				// Example: end 10:05:00 and event 10:03:30.4 give 89.6 s, which rounds to 90 and
				// shows as the remaining time. An event 0.4 s past the end rounds to -0, which
				// still passes the >= 0 test and shows zero. An event 0.6 s past rounds to -1 and
				// ends the session.
				var diff = Math.Round((endTimeUtc.Value - eventTime).TotalSeconds);
				if (diff >= 0)
				{
					if (sessionDuration != null)
						sessionDuration.Text = $"Time Remaining: {diff.ToFormattedTime()}";
				}
				else
				{
					// Clearing the end time makes later Notify calls return early, so the alert
					// sound plays once.
					endTimeUtc = null;
					cancelSessionButton.Visibility = ViewStates.Visible;
					continueButton.Visibility = ViewStates.Visible;
					noteSection.Visibility = ViewStates.Gone;
					behaviorAdapter.DataRecording(false);

					if (sound != null)
						sound.Start();
				}
			});
		}

		/// <summary>
		/// Runs after OnCreateView, so the view fields that LoadControls and ShowNextCondition
		/// touch already exist. Only the case's behaviors listed in the analysis's BehaviorArray
		/// are kept.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			parent = (AssessmentsActivity)Activity;
			//get assessment based on the id in the bundle
			assessment = AppSingleton.Repository.Get<FunctionalAnalysis>(Id);

			this.Behaviors = AppSingleton.Repository.GetBehaviors(assessment.StudentCaseId).Where(behavior => assessment.BehaviorArray.Contains(behavior.Id)).ToList();

			//get the ordered sessions in this assessment
			Sessions = AppSingleton.Repository.GetSessions(Id);

			//get all conditions in this case
			Conditions = AppSingleton.Repository.GetConditions();

			//Get the next session that is not completed yet
			FuntionalAnalysisOrderedSession orderedSession = Sessions.FirstOrDefault(x => x.DateCompleted == null);
			// Thrown when every ordered session already has a completion date.
			if (orderedSession == null)
				throw new ArgumentNullException("Assessment session not found");

			//Get the condition thats associated to the session
			var condition = AppSingleton.Repository.GetCondition(orderedSession.ConditionId);

			orderedSessionId = orderedSession.OrderedSessionId;//orderedId
			sessionCondition = condition.ConditionId;//conditionId


			CurrentSession = new AssessmentSession()
			{
				Behaviors = Behaviors,
				Condition = condition,
				Assessment = assessment,
				BehaviorCounts = Behaviors.ToDictionary(x => x.Id, y => 0)
			};
			LoadControls();
			ShowNextCondition();
		}

		private void LoadControls()
		{
			
			// The behavior list stays hidden until StartSessionClick shows it.
			behaviorAdapter = new AssessmentBehaviorAdapter(Activity, CurrentSession.Behaviors, this);
			behaviorList.Visibility = ViewStates.Gone;
			behaviorList.SetGroupIndicator(null);
			behaviorList.ItemsCanFocus = true;
			behaviorList.DescendantFocusability = DescendantFocusability.BlockDescendants;
			behaviorList.SetAdapter(behaviorAdapter);

			sessionProgressAdapter = new SessionProgressAdapter(parent, Sessions, Conditions);
			sessionProgressList.SetGroupIndicator(null);
			sessionProgressList.SetAdapter(sessionProgressAdapter);
			infoMessage.Text = IN_SESSION_MSG;

			scrollNotes.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.stroke, 605, 176);
		}

		/// <summary>
		/// Only inflates the view and caches its controls; data loading waits for OnViewCreated.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.assessment_home, container, false);
			behaviorList = view.FindViewById<ExpandableListView>(Resource.Id.behaviorList);
			sessionProgressList = view.FindViewById<ExpandableListView>(Resource.Id.sessionProgressList);
			sessionDuration = view.FindViewById<TextView>(Resource.Id.sessionDuration);
			conditionName = view.FindViewById<TextView>(Resource.Id.conditionName);
			continueButton = view.FindViewById<Button>(Resource.Id.continueButton);
			startSessionButton = view.FindViewById<Button>(Resource.Id.startSessionButton);
			cancelSessionButton = view.FindViewById<Button>(Resource.Id.cancelSessionButton);
			// With a null transformation method the button text shows exactly as written rather
			// than in all caps.
			startSessionButton.TransformationMethod = null;
			cancelSessionButton.TransformationMethod = null;
			continueButton.TransformationMethod = null;
			note = view.FindViewById<WebView>(Resource.Id.noteview);
			infoMessage = view.FindViewById<TextView>(Resource.Id.infoMessage);
			scrollNotes = view.FindViewById<View>(Resource.Id.scrollNotes);
			editNote = view.FindViewById<ImageView>(Resource.Id.editNote);

			noteSection = view.FindViewById<View>(Resource.Id.noteSection);
			noteSection.Visibility = ViewStates.Gone;

			// The view starts twice the screen height below its place and slides up over 500 ms;
			// FillAfter keeps it at the end position.
			int height = DeviceSingleton.Instance.DeviceInfo.HeightPixels * 2;//start the animation off the screen
			var animation = new TranslateAnimation(0, 0, height, 0) { Duration = 500, FillAfter = true };
			view.StartAnimation(animation);
			return view;
		}

		/// <summary>
		/// Detaches the same handlers OnResume attaches, so a later resume doesn't attach them
		/// twice, and releases the player OnResume created.
		/// </summary>
		public override void OnPause()
		{
			base.OnPause();
			sound.Release();
			sound.NullSafeDispose();
			sound = null;
			if (startSessionButton != null)
			{
				startSessionButton.Click -= StartSessionClick;
			}

			if (cancelSessionButton != null)
				cancelSessionButton.Click -= parent.ClosePressed;

			if (continueButton != null)
				continueButton.Click -= NextConditionClick;

			if (editNote != null)
				editNote.Click -= ShowAddNotes;
		}

		public override void OnResume()
		{
			base.OnResume();
			startSessionButton.Click += StartSessionClick;
			cancelSessionButton.Click += parent.ClosePressed;
			continueButton.Click += NextConditionClick;

			editNote.Click += ShowAddNotes;

			// A new player is made on each resume; Notify plays it when time runs out.
			sound = MediaPlayer.Create(Activity, Resource.Raw.attention);
		}

		/// <summary>
		/// Opens the note dialog for the current ordered session; with no session set,
		/// GetValueOrDefault passes Guid.Empty.
		/// </summary>
		private void ShowAddNotes(object sender, EventArgs e)
		{
			var orderedSessionId = this.orderedSessionId.GetValueOrDefault();
			var orderSession = AppSingleton.Repository.GetSessionsById(orderedSessionId);
			var dialog = FaNoteDialog.NewInstance(orderedSessionId.ToString());
			parent.LoadFragment(dialog, false, 0, true, "functionalanalysis");
		}

		/// <summary>
		/// The continue button only shows after Notify finds the time has run out. It logs
		/// completion of the current session, clears the running state, then re-reads the sessions
		/// to choose the next one.
		/// </summary>
		public void NextConditionClick(object sender, EventArgs e)
		{
			CompleteFASession command = new CompleteFASession((Guid)orderedSessionId, assessment.FunctionalAnalysisId, (Guid)sessionIdentifier, SystemTime.UtcNow);
			CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);

			parent.ListFragment.LockAssessmentList = false;
			sessionIdentifier = null;
			sessionCondition = null;

			noteSection.Visibility = ViewStates.Gone;


			Sessions = AppSingleton.Repository.GetSessions(assessment.FunctionalAnalysisId);
			// When no session lacks a completion date, the completed summary replaces this
			// fragment and nothing more is set up.
			if (Sessions.Count(x => x.DateCompleted == null) == 0)
			{
				var faCompleted = new FaCompletedViewModel
				{
					Name = assessment.Name,
					Sessions = Sessions
				};
				parent.FaCompleted = faCompleted;
				parent.ChangeFragment(FaCompletedFragment.NewInstance(), null);
				return;
			}
			FuntionalAnalysisOrderedSession orderSession = Sessions.FirstOrDefault(x => x.DateCompleted == null);
			var condition = AppSingleton.Repository.GetCondition(orderSession.ConditionId);
			orderedSessionId = orderSession.OrderedSessionId;
			sessionCondition = condition.ConditionId;


			// A fresh session object gives the next condition zero counts and no identifier until
			// Start is pressed.
			CurrentSession = new AssessmentSession()
			{
				Behaviors = Behaviors,
				Condition = condition,
				Assessment = assessment,
				BehaviorCounts = Behaviors.ToDictionary(x => x.Id, y => 0),
			};
			ShowNextCondition();
		}

		/// <summary>
		/// Puts the screen back into its pre-start state: the progress list and start button show,
		/// and the behavior list and end buttons hide. The remaining time shows the full session
		/// duration.
		/// </summary>
		public void ShowNextCondition()
		{
			if (CurrentSession.Assessment == null)
                return;
			cancelSessionButton.Visibility = ViewStates.Gone;
			continueButton.Visibility = ViewStates.Gone;
			behaviorList.Visibility = ViewStates.Gone;
			startSessionButton.Visibility = ViewStates.Visible;
			behaviorList.Visibility = ViewStates.Gone;
			sessionProgressList.Visibility = ViewStates.Visible;
			sessionProgressAdapter.UpdateSessions(Sessions);
			conditionName.Text = "Condition: " + CurrentSession.Condition.Name;
			var notes = CurrentSession.Condition.Definition ?? "";
			// Converts the two-character sequence backslash-n in the definition into real line
			// breaks.
			UpdateNotes(notes.Replace(@"\n", System.Environment.NewLine));
			sessionDuration.Text = $"Time Remaining: {CurrentSession.Assessment.SessionDurationSeconds.ToFormattedTime()}";

		}

		/// <summary>
		/// The button's Tag holds the behavior's row index. The count only drops when it is above
		/// zero and the repository returns a last data point for this analysis, condition and
		/// behavior; that point is then removed through a RemoveFADataPoint command.
		/// </summary>
		public void UndoRecordBehavior(object sender, EventArgs args)
		{
			var button = sender as Button;
			var index = (int)button.Tag;
			var behaviorId = CurrentSession.Behaviors[index].Id;
			if (CurrentSession.BehaviorCounts.ContainsKey(behaviorId))
			{
				var dataPoint = AppSingleton.Repository.GetLastFADataPoint(CurrentSession.Assessment.FunctionalAnalysisId, CurrentSession.Condition.ConditionId, behaviorId);
				if (CurrentSession.BehaviorCounts[behaviorId] <= 0 || dataPoint == null)
					return;
				CurrentSession.BehaviorCounts[behaviorId]--;
				var command = new QuadeVio.Catalyst.Infrastructure.V1.Commands.RemoveFADataPoint(dataPoint.FunctionalAnalysisDataId);
				CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
			}


			behaviorAdapter.UpdateRow(behaviorList, index);
		}

		private void UpdateNotes(string notes)
		{
			// Wraps the text in a paragraph and shows it as HTML at 90 percent text size on a
			// transparent background.
			note.LoadDataWithBaseURL(null, "<p>" + notes + "</p>", "text/html", "UTF-8", null);
			note.VerticalScrollBarEnabled = true;
			note.SetBackgroundColor(Color.Transparent);
			note.Settings.TextZoom = 90;
		}

		/// <summary>
		/// The Tag gives the row index, as in UndoRecordBehavior. Each tap adds one to the count
		/// and logs a data point tagged with the session identifier and start time.
		/// </summary>
		public void RecordBehavior(object sender, EventArgs args)
		{
			var button = sender as Button;
			var index = (int)button.Tag;
			var user = TeachingService.Instance.User;
			var behaviorId = CurrentSession.Behaviors[index].Id;

			if (CurrentSession.BehaviorCounts.ContainsKey(behaviorId))
			{
				CurrentSession.BehaviorCounts[behaviorId]++;
				 var command = new RecordFADataPoint(Guid.NewGuid(), CurrentSession.Assessment.FunctionalAnalysisId, CurrentSession.Condition.ConditionId, behaviorId, user.PortalUserId, CurrentSession.Idenitfier, CurrentSession.StartTime, CurrentSession.EndTime, null, SystemTime.UtcNow);
				CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);
            }

			behaviorAdapter.UpdateRow(behaviorList, index);
		}


		/// <summary>
		/// Example: a start at 10:00:00 with SessionDurationSeconds of 300 sets endTimeUtc to
		/// 10:05:00, which Notify counts toward. Setting sessionIdentifier makes InProcess true,
		/// and the assessment list stays locked until the session completes or is cancelled.
		/// </summary>
		public void StartSessionClick(object sender, EventArgs e)
		{
			CurrentSession.StartTime = SystemTime.UtcNow;
			endTimeUtc = CurrentSession.StartTime.AddSeconds(CurrentSession.Assessment.SessionDurationSeconds);
			cancelSessionButton.Visibility = ViewStates.Visible;
			startSessionButton.Visibility = ViewStates.Gone;
			behaviorList.Visibility = ViewStates.Visible;
			sessionProgressList.Visibility = ViewStates.Gone;
			noteSection.Visibility = ViewStates.Visible;
			CurrentSession.Idenitfier = (Guid)(sessionIdentifier = Guid.NewGuid());
			infoMessage.Text = IN_SESSION_MSG;
			behaviorAdapter.DataRecording(true);
			parent.ListFragment.LockAssessmentList = true;
			OnStarted?.Invoke(this, new EventArgs());
		}
		/// <summary>
		/// Disposes the adapters, views, dialog and player, then nulls them. Nulling parent makes
		/// later Notify calls return at once. The static Sessions, Conditions and assessment stay
		/// set.
		/// </summary>
		public override void OnDestroy()
		{
				
			if (scrollNotes != null)
			{
				scrollNotes.Background = null;
			}

			behaviorAdapter.NullSafeDispose();
			sessionProgressAdapter.NullSafeDispose();
			cancelSessionButton.NullSafeDispose();
			behaviorList.NullSafeDispose();
			cancel.NullSafeDispose();
			editNote.NullSafeDispose();
			conditionName.NullSafeDispose();
			continueButton.NullSafeDispose();
			note.NullSafeDispose();
			sessionDuration.NullSafeDispose();
			sessionProgressList.NullSafeDispose();
			startSessionButton.NullSafeDispose();
			sound.NullSafeDispose();
			infoMessage.NullSafeDispose();
			scrollNotes.NullSafeDispose();

			noteSection.NullSafeDispose();
			faHomeView.NullSafeDispose();

			// Set all fields null
			cancel = null;
			behaviorAdapter = null;
			sessionProgressAdapter = null;
			behaviorList = null;
			editNote = null;
			noteSection = null;
			cancelSessionButton = null;
			conditionName = null;
			continueButton = null;
			note = null;
			sessionDuration = null;
			sessionProgressList = null;
			sound = null;
			startSessionButton = null;
			infoMessage = null;
			faHomeView = null;
			parent = null;

			Console.WriteLine("FaHomeFragment Disposed");
			base.OnDestroy();
            base.Dispose();
		}
	}
}
