/*
 * Runs one preference assessment on screen: a session start child fragment, then timed trials in a
 * choice child fragment chosen by assessment kind, repeated for the configured number of sessions.
 * The ChoiceStrategy in tasks supplies each trial's items. GetViewReady loads the next item and
 * clears the stopwatch, the begin button arms the countdown, and responses from the choice
 * fragment start the engagement stopwatch and set dataValue. Notify is ticked with the current
 * time; once a trial times out, SetNextTask logs each offered item through EndTask and then moves
 * to the next trial, shows the next session's start screen, or ends on the result fragment.
 * ViewModel must be assigned before the view is created, and sessionFragment.Hidden tells whether
 * the trial screen or the session start screen is showing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.App;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.ViewModels;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class PreferenceAssessmentFragment : TaskFragment<AndroidX.Fragment.App.Fragment>
    {
        private Android.Widget.FrameLayout startSessionFrame { get; set; }
        private Android.Views.View notesBackground { get; set; }
        private Android.Widget.TextView notes { get; set; }
        private Android.Widget.TextView name { get; set; }
        private Android.Widget.RelativeLayout progressRow { get; set; }
        private Android.Widget.TextView taskDuration { get; set; }
        private Android.Widget.TextView taskTimeRemaining { get; set; }
        private Android.Widget.RelativeLayout timeSession { get; set; }
        private Android.Widget.FrameLayout choiceScreenFrame { get; set; }
        private Android.Widget.TextView sessionProgress { get; set; }
        private Android.Widget.TextView trialProgress { get; set; }
        private Android.Widget.TextView beginTaskButton { get; set; }
        private Android.Widget.TextView helpLabel { get; set; }
        private ActionViewFragment actionFragment { get; set; }
        /// <summary>
        /// Engagement time for the current trial. GetViewReady resets it, a response in TaskAction
        /// starts it, and other statuses and EndTask stop it; a Stopwatch keeps adding time across
        /// stop and start, so several responses in one trial add up.
        /// </summary>
        private readonly Stopwatch durationTimer = new Stopwatch();
        /// <summary>
        /// Set true only by HandleBeginTask and cleared by GetViewReady and EndTask; Notify ignores
        /// ticks while it is false, so it never reads clockEndTime before the trial has been begun.
        /// </summary>
        private bool taskRunning { get; set; }
        /// <summary>
        /// SetupForKind sets this to true only for the single item kind, so only that kind shows
        /// the engagement line.
        /// </summary>
        private bool showTaskDuration { get; set; } = true;
        /// <summary>
        /// Moment the current trial times out, always computed from DateTime.UtcNow; Notify and
        /// TaskTimeRemaining subtract the given time from it.
        /// </summary>
        private DateTime? clockEndTime { get; set; }
        private AssessmentsActivity parent { get; set; }
        /// <summary>
        /// Value logged for selected items in EndTask; TaskAction sets it according to FreqOptions.
        /// </summary>
        private int? dataValue { get; set; }
        private PreferenceSessionFragment sessionFragment { get; set; }
        private Student student { get; set; }
        public PreferenceViewModel ViewModel { get; set; }
        /// <summary>
        /// Picked from ViewModel.Kind in OnViewCreated: Blocks for MultiBlock, Frequency for
        /// Single, Pair and MultiResp.
        /// </summary>
        private MeasurementOptions FreqOptions { get; set; }
        /// <summary>
        /// Trial sequencing strategy for the current kind; SetNextTask resets it at each new
        /// session.
        /// </summary>
        private ChoiceStrategy tasks { get; set; }

        public PreferenceAssessmentFragment()
        {
        }

        /// <summary>
        /// Binding constructor that the Xamarin.Android runtime calls when it needs a managed
        /// wrapper for an existing Java object.
        /// </summary>
        public PreferenceAssessmentFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Creates the fragment with no state; the caller must set ViewModel before the view is
        /// created, because OnViewCreated dereferences it.
        /// </summary>
        public static PreferenceAssessmentFragment NewInstance()
        {
            var fragment = new PreferenceAssessmentFragment();
            return fragment;
        }

        //-----------Lifecycle events-------------
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            parent = (AssessmentsActivity)Activity;
            student = TeachingService.Instance.Student;
            // An existing token is kept, so every command this fragment logs for the run shares
            // one session id; a new one is made only when none is set.
            ViewModel.SessionToken = ViewModel.SessionToken ?? Guid.NewGuid();
            string trialLabelValues = "Items Presented";
            // MultiEffort has no case here, so for it FreqOptions keeps its previous value and the
            // label stays plural.
            switch (ViewModel.Kind)
            {
                case PreferenceKind.Single:
                    trialLabelValues = "Item Presented";
                    this.FreqOptions = MeasurementOptions.Frequency;
                    break;
                case PreferenceKind.Pair:
                    FreqOptions = MeasurementOptions.Frequency;
                    break;
                case PreferenceKind.MultiResp:
                    FreqOptions = MeasurementOptions.Frequency;
                    break;
                case PreferenceKind.MultiBlock:
                    FreqOptions = MeasurementOptions.Blocks;
                    break;
            }
            // Must run before the callbacks below and GetViewReady, which all use tasks and
            // actionFragment created there.
            SetupForKind(this.ViewModel.Kind);
            SetTitle(ViewModel.Name);
            notes.Text = this.ViewModel.Definition;
            this.beginTaskButton.Text = trialLabelValues;
            helpLabel.Visibility = ViewStates.Invisible;
            sessionFragment = PreferenceSessionFragment.NewInstance(this.ViewModel.SessionIndex);
            // The first callback runs when a session is started: it switches to the trial screen
            // and locks the assessment list until the session or the run ends. GetViewReady is
            // passed as the second callback to prepare a trial.
            sessionFragment.SetCallBack(() =>
            {
                actionFragment.SessionStarted();
                this.HideSessionView();
                this.parent.ListFragment.LockAssessmentList = true;
                OnStarted?.Invoke(this, new EventArgs());
            }, GetViewReady);
            LoadChildFragment(sessionFragment, Resource.Id.startSession, "startSession");
        }

        public override event EventHandler OnStarted;

        public void GetViewReady()
        {
            // The clockEndTime set here only feeds the remaining time label; HandleBeginTask sets
            // it again when the trial is actually begun.
            DateTime eventTime = DateTime.UtcNow;
            this.clockEndTime = eventTime.AddSeconds((double)(this.ViewModel.MaxIntervalSeconds ?? 0));
            this.durationTimer.Reset();
            this.taskRunning = false;
            // The last selection is handed to the strategy so it can choose what to present next.
            var nextItem = this.tasks.Next(this.actionFragment.SelectedItem);
            this.actionFragment.Update(nextItem);
            parent.RunOnUiThread(() =>
            {
                this.taskTimeRemaining.Text = this.TaskTimeRemaining(eventTime);
                this.taskDuration.Text = this.TaskDuration();

                this.taskDuration.Visibility = showTaskDuration ? ViewStates.Visible : ViewStates.Gone;
                // Hidden means the trial screen is current, so the start frames are put away
                // again; a freshly shown session start screen is left visible.
                if (sessionFragment.Hidden)
                {
                    HideSessionView();
                }

                // Restores the normal button look that HandleBeginTask replaced with the no-focus
                // drawable.
                this.beginTaskButton.SetBackgroundResource(Resource.Drawable.squaredButton);
                this.trialProgress.Text = this.TrialProgressFormat();
                this.sessionProgress.Text = this.SessionProgressFormat();
            });
        }

        public override void CancelRequest()
        {
            Android.App.AlertDialog.Builder builder;
            // During trials the user must confirm; Yes unlocks the list and clears the content
            // fragment, discarding the run, and No does nothing.
            if (sessionFragment.Hidden)
            {
                builder = new Android.App.AlertDialog.Builder(Activity).SetMessage("Are you sure you want to cancel?")
                        .SetPositiveButton("Yes", (sender, args) =>
                        {
                            parent.ListFragment.LockAssessmentList = false;
                            parent.ChangeFragment(null, null);
                        })
                        .SetNegativeButton("No", (sender, args) =>
                        {
                        })
                        .SetTitle("Warning");
                builder.Create();
                builder.Show();
            }
            else
            {
                // On the session start screen an index above 0 means at least one session has
                // finished, so the data is kept: PreferenceData is set for the result fragment and
                // an in-process save is logged. With no finished session the screen is simply
                // left.
                if (this.ViewModel.SessionIndex > 0)
                {
                    TeachingService.Instance.PreferenceData = new PreferenceAssessmentData()
                    {
                        SessionId = this.ViewModel.SessionToken.GetValueOrDefault(),
                        Measurement = ViewModel.Measurement
                    };
                    this.parent.ListFragment.LockAssessmentList = false;
                    SaveInprocessAssessment command = new SaveInprocessAssessment(this.ViewModel);
                    CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
                    this.parent.ChangeFragment(PreferenceResultFragment.NewInstance(), null);
                }
                else
                {
                    this.parent.ListFragment.LockAssessmentList = false;
                    parent.ChangeFragment(null, null);
                }
            }
        }

        private void SetupForKind(PreferenceKind kind)
        {
            // Removes any earlier choice fragment so only one is ever loaded into choiceScreen.
            if (this.actionFragment != null)
            {
                DestroyChildFragment(actionFragment);
            }

            if (kind == PreferenceKind.Single)
            {
                tasks = new SingleChoice(this.ViewModel.Items.Select(x => x.Value));
                actionFragment = SingleItemFragment.NewInstance();
                showTaskDuration = true;
            }
            else if (kind == PreferenceKind.Pair)
            {
                tasks = new PairedChoice(this.ViewModel.Items.Select(x => x.Value));
                actionFragment = PairedChoiceFragment.NewInstance();
                showTaskDuration = false;
            }
            else if (kind == PreferenceKind.MultiBlock || kind == PreferenceKind.MultiResp)
            {
                // Both multi kinds share MultiChoice; the flag is true only for MultiResp.
                tasks = new MultiChoice(this.ViewModel.Items.Select(x => x.Value), kind == PreferenceKind.MultiResp);
                actionFragment = MultiChoiceFragment.NewInstance();
                showTaskDuration = false;
            }

            // HideSessionView copies the help text again later, but only when it is not blank.
            if (this.actionFragment != null)
            {
                helpLabel.Text = actionFragment.HelpMessage;
            }
            LoadChildFragment(this.actionFragment, Resource.Id.choiceScreen, "choiceScreen");
        }

        public override bool InProcess()
        {
            // Uses the same test SetNextTask applies to decide whether the current session has run
            // out of trials.
            return this.tasks.HasNext(this.actionFragment.SelectedItem);
        }

        public override void Notify(DateTime eventTime)
        {
            if (!this.taskRunning)
            {
                return;
            }
            // Never null here, because taskRunning is only true after HandleBeginTask has set
            // clockEndTime.
            TimeSpan? diff = this.clockEndTime - eventTime;
            double remaining = diff.Value.TotalSeconds;

            // The short-circuit means SetNextTask runs only once the trial has timed out. Example:
            // clockEndTime at 12:00:10 and a tick at 12:00:11 give remaining of -1, so the trial
            // closes; a false result means the last trial of the last session is done.
            if (remaining < 0 && !SetNextTask())
            {
                // The result fragment needs PreferenceData, so it is set before navigating;
                // afterwards any temporary storage found for this PreferenceId is deleted and the
                // session flushed.
                TeachingService.Instance.PreferenceData = new PreferenceAssessmentData()
                {
                    SessionId = this.ViewModel.SessionToken.GetValueOrDefault(),
                    Measurement = ViewModel.Measurement
                };
                this.parent.ChangeFragment(PreferenceResultFragment.NewInstance(), null);
                var tempstorage = AppSingleton.Repository.GetTemporaryStorage(this.ViewModel.PreferenceId);
                if (tempstorage != null)
                {
                    AppSingleton.Repository.Session.Delete(tempstorage);
                    AppSingleton.Repository.Session.Flush();
                }
            }
            else
            {
                // Reached while still counting down or right after moving to a new trial; the
                // labels are refreshed on the UI thread.
                Activity.RunOnUiThread(() =>
                {
                    this.taskTimeRemaining.Text = this.TaskTimeRemaining(eventTime);
                    this.taskDuration.Text = this.TaskDuration();
                });
            }
        }

        //--------------Helpers---------------
        private void ShowSession()
        {
            // Shows only the session start frame; HideSessionView reverses each of these settings.
            this.beginTaskButton.Visibility = ViewStates.Gone;
            this.choiceScreenFrame.Visibility = ViewStates.Gone;
            this.startSessionFrame.Visibility = ViewStates.Visible;
            this.progressRow.Visibility = ViewStates.Gone;
            this.timeSession.Visibility = ViewStates.Gone;
            this.helpLabel.Visibility = ViewStates.Gone;
        }

        private void HideSessionView()
        {
            this.beginTaskButton.Visibility = ViewStates.Visible;
            this.timeSession.Visibility = ViewStates.Visible;
            this.choiceScreenFrame.Visibility = ViewStates.Visible;
            this.progressRow.Visibility = ViewStates.Visible;
            this.startSessionFrame.Visibility = ViewStates.Gone;
            this.helpLabel.Visibility = ViewStates.Visible;
            // Blank help text leaves the label's current text in place.
            if (!string.IsNullOrWhiteSpace(actionFragment.HelpMessage))
            {
                helpLabel.Text = actionFragment.HelpMessage;
            }
        }

        /// <summary>
        /// Closes the trial, then returns false only when the session has no trials left and no
        /// further session remains; in every other case it prepares the next trial and returns
        /// true.
        /// </summary>
        private bool SetNextTask()
        {
            EndTask();
            // The session ran out of trials but more sessions follow: completion is logged,
            // SessionIndex advances, the start screen for the next session is shown, the strategy
            // is reset and the assessment list is unlocked until that session starts.
            if (!this.tasks.HasNext(this.actionFragment.SelectedItem) && this.HasNextSession())
            {
                CompleteAssessmentTasks command = new CompleteAssessmentTasks(this.ViewModel.PreferenceId, this.ViewModel.SessionToken.GetValueOrDefault());
                CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);

                this.ViewModel.SessionIndex += 1;
                // Hidden is set false in an action queued before GetViewReady's own UI action, so
                // that later action sees the start screen and leaves it showing.
                parent.RunOnUiThread(() =>
                {
                    this.sessionFragment.Show();
                    this.ShowSession();
                    this.sessionFragment.SetSessionIndex(this.ViewModel.SessionIndex);
                    this.sessionFragment.Hidden = false;
                    this.sessionProgress.Text = this.SessionProgressFormat();
                });
                tasks.Reset();
                this.parent.ListFragment.LockAssessmentList = false;
            }
            else if (!this.tasks.HasNext(this.actionFragment.SelectedItem))
            {
                CompleteAssessmentTasks command = new CompleteAssessmentTasks(this.ViewModel.PreferenceId, this.ViewModel.SessionToken.GetValueOrDefault());
                CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);

                this.parent.ListFragment.LockAssessmentList = false;
                return false;
            }
            // Prepares the next item after an ordinary trial or after the switch to a new session.
            GetViewReady();
            return true;
        }

        private void EndTask()
        {
            // Logs one RecordAssessmentTask per item offered in the trial; selected items carry
            // dataValue and the elapsed engagement, the others carry nulls.
            PreferenceItemViewModel[] options = this.actionFragment.TrialItems;
            if (this.tasks.Current == null)
            {
                // With no current item nothing is logged and taskRunning keeps its value.
                return;
            }
            this.taskRunning = false;
            if (this.durationTimer.IsRunning)
            {
                this.durationTimer.Stop();
            }

            if (options != null)
            {
                foreach (var option in options)
                {
                    int? value = option.Selected ? this.dataValue : null;
                    TimeSpan? duration = option.Selected ? this.durationTimer.Elapsed : (TimeSpan?)null;
                    CommandLogService.Instance.AddToCommandLog(new RecordAssessmentTask(Guid.NewGuid(), option.PreferenceItemId, option.PreferenceId, this.ViewModel.SessionToken.GetValueOrDefault(),
                        this.ViewModel.SessionIndex, option.Name, this.ViewModel.Measurement, value, duration, this.student.TimeZoneOffset),
                        TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
                }
            }
        }

        private string TaskDuration()
        {
            return $"Engagement: {this.durationTimer.Elapsed.TotalSeconds.ToFormattedTime()}";
        }

        /// <summary>
        /// SessionIndex counts from zero, so index 0 with NumberOfSessions 3 reads "1 of 3
        /// sessions".
        /// </summary>
        private string SessionProgressFormat()
        {
            return $"{this.ViewModel.SessionIndex + 1} of {this.ViewModel.NumberOfSessions} sessions";
        }

        private bool HasNextSession()
        {
            // With 3 sessions, index 1 gives 2 < 3, true; index 2 gives 3 < 3, false, so the third
            // session is the last.
            return (this.ViewModel.SessionIndex + 1) < this.ViewModel.NumberOfSessions;
        }

        private string TrialProgressFormat()
        {
            // Each kind with trials shows the strategy's queue position against its length;
            // MultiEffort and any unlisted kind show nothing.
            switch (this.ViewModel.Kind)
            {
                case PreferenceKind.Single:
                    return $"{this.tasks.CurrentQueuePosition} of {this.tasks.QueueLength} trials";
                case PreferenceKind.Pair:
                    return $"{this.tasks.CurrentQueuePosition} of {this.tasks.QueueLength} trials";
                case PreferenceKind.MultiEffort:
                    return "";
                case PreferenceKind.MultiResp:
                    return $"{this.tasks.CurrentQueuePosition} of {this.tasks.QueueLength} trials";
                case PreferenceKind.MultiBlock:
                    return $"{this.tasks.CurrentQueuePosition} of {this.tasks.QueueLength} trials";
            }
            return "";
        }

        private string TaskTimeRemaining(DateTime now)
        {
            // The seconds turn negative once the trial has timed out.
            return String.Format("Remaining: {0}", (this.clockEndTime - now).Value.TotalSeconds.ToFormattedTime());
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.AssessmentPreference, container, false);
            this.name = view.FindViewById<TextView>(Resource.Id.name);
            this.notes = view.FindViewById<TextView>(Resource.Id.notes);
            this.notesBackground = view.FindViewById<View>(Resource.Id.notesBackground);
            this.notesBackground.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.stickyNote, 605, 176);
            this.progressRow = view.FindViewById<RelativeLayout>(Resource.Id.progressRow);

            this.startSessionFrame = view.FindViewById<FrameLayout>(Resource.Id.startSession);
            this.choiceScreenFrame = view.FindViewById<FrameLayout>(Resource.Id.choiceScreen);

            this.timeSession = view.FindViewById<RelativeLayout>(Resource.Id.timeSession);
            this.taskTimeRemaining = view.FindViewById<TextView>(Resource.Id.taskTimeRemaining);
            this.taskDuration = view.FindViewById<TextView>(Resource.Id.taskDuration);
            this.sessionProgress = view.FindViewById<TextView>(Resource.Id.sessionProgress);
            this.trialProgress = view.FindViewById<TextView>(Resource.Id.trialProgress);
            // The field is typed as TextView; clearing TransformationMethod shows the button text
            // exactly as set instead of as transformed by the button style.
            this.beginTaskButton = view.FindViewById<Button>(Resource.Id.beginTaskButton);
            this.beginTaskButton.TransformationMethod = null;
            this.helpLabel = view.FindViewById<TextView>(Resource.Id.help);

            // The view slides up from twice the screen height below its place to its final
            // position over 500 ms; FillAfter keeps it there once the animation ends.
            var size = DeviceSingleton.Instance.DeviceInfo.HeightPixels * 2;
            var animation = new TranslateAnimation(0, 0, size, 0);
            animation.Duration = 500;
            animation.FillAfter = true;
            view.StartAnimation(animation);


            return view;
        }
        //--------------Event Handlers---------------
        private void HandleBeginTask(object sender, EventArgs args)
        {
            // Arms the trial: dims the button, starts the countdown and enables the choice
            // fragment. Example: MaxIntervalSeconds of 30 times the trial out 30 s after the
            // press; a null value counts as 0, so the next Notify tick ends it.
            this.beginTaskButton.SetBackgroundResource(Resource.Drawable.squaredButtonNoFocus);
            this.clockEndTime = DateTime.UtcNow.AddSeconds((double)(this.ViewModel.MaxIntervalSeconds ?? 0));
            this.taskRunning = true;
            actionFragment.Enable();
        }

        private void TaskAction()
        {
            // Starts or resumes the stopwatch, then sets the value logged for selected items: 1
            // for Frequency, the strategy's Remaining for Blocks, and one more than before for
            // Duration.
            this.durationTimer.Start();
            switch (this.FreqOptions)
            {
                case MeasurementOptions.Frequency:
                    // Frequency.
                    this.dataValue = 1;
                    break;
                case MeasurementOptions.Duration:
                    this.dataValue += 1;
                    break;
                case MeasurementOptions.Blocks:
                    dataValue = tasks.Remaining;
                    break;
                default:
                    //Nothing to do
                    break;
            }
        }

        private void HandleActionView(object sender, ActionViewEventArgs e)
        {
            // A choice (Completed) or the start of an engagement (Engaging) is the child's response; Received is never sent.
            if (e.Status == InteractionStatus.Received || e.Status == InteractionStatus.Completed || e.Status == InteractionStatus.Engaging)
            {
                TaskAction();
            }
            else
            {
                // Any other status pauses the engagement stopwatch without resetting it, so a
                // later response adds to the time already counted.
                this.durationTimer.Stop();
            }
        }
        //--------------Public Methods---------------------
        public void SetTitle(string nameText)
        {
            this.name.Text = nameText;
        }
        //--------------Handlers For Event from Parent----------

        private void HandleSelectedAssessment(object sender, EventArgs args)
        {
            this.parent.ChangeFragment(null, null);
        }

        private void HandleInprogressAssessment(object sender, EventArgs args)
        {
            // The fresh instance has no ViewModel; it has to be assigned before that fragment's
            // view is created.
            this.parent.ChangeFragment(NewInstance(), null);
        }

        private void HandleNewAssessment(object sender, EventArgs args)
        {
            this.parent.ChangeFragment(PreferenceFormFragment.NewInstance(), null);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and detached in OnPause, so each pause and resume cycle
            // leaves a single subscription; on first display actionFragment is already created by
            // OnViewCreated.
            this.beginTaskButton.Click += this.HandleBeginTask;
            if (this.actionFragment != null)
            {
                this.actionFragment.OnSelected += this.HandleActionView;
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            if (this.beginTaskButton != null)
            {
                this.beginTaskButton.Click -= this.HandleBeginTask;
            }
            if (this.actionFragment != null)
            {
                this.actionFragment.OnSelected -= this.HandleActionView;
            }
        }

        public override void OnDestroy()
        {
            // The background drawable is released and the view wrappers disposed before their
            // references are cleared; the fragment itself is disposed only after base.OnDestroy
            // has run.
            if (this.notesBackground != null)
            {
                this.notesBackground.Background = null;
            }
            this.notes.NullSafeDispose();
            this.name.NullSafeDispose();
            this.taskTimeRemaining.NullSafeDispose();
            this.taskDuration.NullSafeDispose();
            this.sessionProgress.NullSafeDispose();
            this.startSessionFrame.NullSafeDispose();
            this.timeSession.NullSafeDispose();
            this.choiceScreenFrame.NullSafeDispose();
            this.progressRow.NullSafeDispose();
            this.helpLabel.NullSafeDispose();
            this.actionFragment = null;
            this.helpLabel = null;
            this.choiceScreenFrame = null;
            this.progressRow = null;
            this.sessionProgress = null;
            this.taskDuration = null;
            this.notes = null;
            this.taskTimeRemaining = null;
            this.name = null;
            this.startSessionFrame = null;
            base.OnDestroy();
            this.Dispose();
        }
    }
}
