/*
 * Shows a form for recording one behavior event for the current student and queues it as a command
 * when it is saved. OnCreateView inflates the layout, caches its widgets and slides the view up
 * into place. OnViewCreated then reads the student and user from TeachingService, fills the date
 * and time buttons, and builds the spinner and expandable-list adapters. OnResume attaches the
 * click and selection handlers and OnPause detaches them. The picker buttons open dialog fragments
 * whose result handlers write the chosen values into fields, and SaveClick combines those fields
 * with the list selections into a RecordBehaviorEvent before calling the close callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors
{
    public class BehaviorEventFragment : BaseFragment
    {
        /// <summary>
        /// Page name passed with each action name to analyticsService.TrackAction by the handlers
        /// below.
        /// </summary>
        private const string PageNameAnalytics = "BehaviorEventFragment";
        #region Member Variables

        protected BehaviorExpandableListAdapter behaviorAdapter;
        protected ExpandableListView behaviorExpandableListView;
        /// <summary>
        /// Holds the device clock only until OnViewCreated replaces it with the student's current
        /// time; SaveClick takes only the year, month and day from it.
        /// </summary>
        private DateTime selectedDate = DateTime.Now;
        /// <summary>
        /// Written only by SaveClick, which rebuilds it from selectedDate and selectedTime on every
        /// save.
        /// </summary>
        private DateTime selectedDateTime = DateTime.Now;
        /// <summary>
        /// SaveClick takes only the hour and minute from this, so its date part never reaches the
        /// saved event.
        /// </summary>
        private DateTime selectedTime = DateTime.Now;
        private Spinner severitySpinner;
        private Spinner responseSpinner;
        private Spinner groupSizeSpinner;
        private ArrayAdapter severityAdapter;
        private ArrayAdapter responseAdapter;
        private ArrayAdapter groupSizeAdapter;
        protected IList<Behavior> behaviors;
        protected Button dateChooser;

        protected DatePickerDialog dateDialog;
        protected Button durationChooser;
        protected IntervalPickerDialog intervalDialog;
        protected Button save;
        protected Button timeChooser;
        protected TimePickerDialog timeDialog;
        protected Student student;
        protected User user;
        /// <summary>
        /// Seconds from the interval picker, or null when no interval was chosen or the picker was
        /// cancelled; passed unchanged to RecordBehaviorEvent.
        /// </summary>
        protected int? selectedDuration;
        /// <summary>
        /// Each of these three holds the selected spinner position, or null for position 0; see
        /// SeveritySelected for the mapping.
        /// </summary>
        protected int? selectedGroupSize;
        protected int? selectedResponse;
        protected int? selectedSeverity;
        /// <summary>
        /// SaveClick invokes this unconditionally at its end, so SetCallBack must be called before
        /// the user can save.
        /// </summary>
        protected Action close;
        #endregion

        #region Constructors

        public BehaviorEventFragment()
        {
        }

        public BehaviorEventFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        #endregion

        public static BehaviorEventFragment NewInstance()
        {
            BehaviorEventFragment fragment = new BehaviorEventFragment();
            return fragment;
        }

        public void SetCallBack(Action close)
        {
            this.close = close;
        }

        #region Event Handlers

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Student and user are read once here and reused by SaveClick, so the event is
            // recorded for whichever student was current when the view was created.
            student = TeachingService.Instance.Student;
            user = TeachingService.Instance.User;

            // Date and time both start from the student's timezone rather than the device clock,
            // so an unchanged form saves the moment the view was created, truncated to the minute.
            selectedDate = student.NowInStudentsTimezone;
            selectedTime = selectedDate;
            dateChooser.Text = student.NowInStudentsTimezone.ToShortDateString();
            timeChooser.Text = student.NowInStudentsTimezone.ToShortTimeString();

            // The three spinners share one setup: an adapter built from a string-array resource, a
            // one-line drop-down layout, then assignment to the spinner.
            severityAdapter =
                ArrayAdapter.CreateFromResource(Activity, Resource.Array.PainLevelArray,
                                                Android.Resource.Layout.SimpleSpinnerItem);
            severityAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
            severitySpinner.Adapter = severityAdapter;

            responseAdapter =
                ArrayAdapter.CreateFromResource(Activity, Resource.Array.AssistanceArray,
                                                Android.Resource.Layout.SimpleSpinnerItem);
            responseAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
            responseSpinner.Adapter = responseAdapter;

            groupSizeAdapter =
                ArrayAdapter.CreateFromResource(Activity, Resource.Array.GroupSizeArray,
                                                Android.Resource.Layout.SimpleSpinnerItem);
            groupSizeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
            groupSizeSpinner.Adapter = groupSizeAdapter;

            behaviorAdapter = new BehaviorExpandableListAdapter(Activity, behaviorExpandableListView);
            // Passing null removes the default expand and collapse indicator from each group
            // header.
            behaviorExpandableListView.SetGroupIndicator(null);
            // workaround for ExpandableListView only being able to deploy a single view item per group
            behaviorExpandableListView.DescendantFocusability = DescendantFocusability.AfterDescendants;
            behaviorExpandableListView.SetAdapter(behaviorAdapter);
        }

        /// <summary>
        /// Start offset of the slide-in animation in pixels: 700 scaled by screen density, e.g.
        /// density 2.0 gives 1400, so the view begins that far below its final place.
        /// </summary>
        public int AnimationHeight
        {
            get { return (int) (700*DeviceSingleton.Instance.DeviceInfo.Density); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View mainView = inflater.Inflate(Resource.Layout.add_event_2, container, false);
            // The fragment itself is the touch listener for the whole inflated layout.
            mainView.SetOnTouchListener(this);

            save = mainView.FindViewById<Button>(Resource.Id.save_button);
            dateChooser = mainView.FindViewById<Button>(Resource.Id.event_choose_date_button);
            timeChooser = mainView.FindViewById<Button>(Resource.Id.event_choose_time_button);
            durationChooser = mainView.FindViewById<Button>(Resource.Id.event_choose_duration_button);
            // Clearing the transformation method shows each button's text exactly as set, instead
            // of transformed (for example upper-cased) by the theme.
            save.TransformationMethod = null;
            dateChooser.TransformationMethod = null;
            timeChooser.TransformationMethod = null;
            durationChooser.TransformationMethod = null;

            behaviorExpandableListView = mainView.FindViewById<ExpandableListView>(Resource.Id.behaviourListView);
            severitySpinner = mainView.FindViewById<Spinner>(Resource.Id.severity_spin_view);
            responseSpinner = mainView.FindViewById<Spinner>(Resource.Id.response_spin_view);
            groupSizeSpinner = mainView.FindViewById<Spinner>(Resource.Id.group_size_spin_view);

            // Slides the view vertically from AnimationHeight to 0 over 400 ms; FillAfter keeps it
            // at the end position once the animation finishes.
            var anim = new TranslateAnimation(0, 0, AnimationHeight, 0);
            anim.Duration = 400;
            anim.FillAfter = true;
            mainView.StartAnimation(anim);

            return mainView;
        }

        /// <summary>
        /// Mirrors OnResume so no handler stays attached while paused; the null checks cover fields
        /// already cleared in OnDestroy.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (save != null) save.Click -= SaveClick;

            if (behaviorExpandableListView != null)
                behaviorExpandableListView.ChildClick -= ListChildClick;

            if (timeChooser != null)
                timeChooser.Click -= TimeChooserClick;

            if (dateChooser != null)
                dateChooser.Click -= DateChooserClick;

            if (durationChooser != null)
                durationChooser.Click -= DurationChooserClick;

            if (severitySpinner != null)
                severitySpinner.ItemSelected -= SeveritySelected;

            if (responseSpinner != null)
                responseSpinner.ItemSelected -= ResponseSelected;

            if (groupSizeSpinner != null)
                groupSizeSpinner.ItemSelected -= GroupSizeSelected;
        }

        /// <summary>
        /// Each += here has a matching -= in OnPause; a handler added here without that removal
        /// would fire one extra time after every resume.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            severitySpinner.ItemSelected += SeveritySelected;
            responseSpinner.ItemSelected += ResponseSelected;
            groupSizeSpinner.ItemSelected += GroupSizeSelected;
            save.Click += SaveClick;
            behaviorExpandableListView.ChildClick += ListChildClick;
            timeChooser.Click += TimeChooserClick;
            dateChooser.Click += DateChooserClick;
            durationChooser.Click += DurationChooserClick;
        }

        /// <summary>
        /// Clicks in the group at position 4 are ignored; in any other group the clicked child's
        /// Tag must hold a boxed bool, or the cast throws.
        /// </summary>
        protected void ListChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            if (e.GroupPosition != 4)
            {
                var view = e.ClickedView;
                var childPosition = e.ChildPosition;
                var groupPosition = e.GroupPosition;

                var switchOn = (bool) view.Tag;

                // The adapter state is updated first, so the GetChildView call below redraws the
                // clicked row from the new state, reusing the clicked view as the convertView.
                behaviorAdapter.UpdateState(groupPosition, childPosition);

                behaviorExpandableListView.ExpandableListAdapter.GetChildView(groupPosition, childPosition,
                                                                              switchOn, view, behaviorExpandableListView);
            }
        }

        /// <summary>
        /// Each click creates a new picker and subscribes to it; IntervalSelected unsubscribes once
        /// that picker reports a result.
        /// </summary>
        protected void DurationChooserClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "DurationChooserClick");

            intervalDialog = IntervalPickerDialog.NewInstance(0, 0);
            intervalDialog.IntervalSelected += IntervalSelected;

            ((TeachingActivity) Activity).LoadFragment(intervalDialog, false, 0, true, "duration");
        }

        protected void DateChooserClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "DateChooserClick");

            dateDialog = DatePickerDialog.NewInstance();
            dateDialog.DateSelected += DateSelected;

            ((TeachingActivity) Activity).LoadFragment(dateDialog, false, 0, true, "date");
        }

        /// <summary>
        /// The three picker handlers share one pattern: store the value, show it on the matching
        /// button, then detach from the dialog opened by the chooser click. It is virtual, so
        /// subclasses may replace it.
        /// </summary>
        protected virtual void TimeSelected(object sender, TimeSelectedArgs args)
        {
            analyticsService.TrackAction(PageNameAnalytics, "TimeSelected");

            // Only the Hour and Minute of this value are used when saving.
            selectedTime = args.Date;
            timeChooser.Text = args.Date.ToShortTimeString();

            if (timeDialog != null)
                timeDialog.TimeSelected -= TimeSelected;
        }

        protected virtual void DateSelected(object sender, DateSelectedArgs args)
        {
            analyticsService.TrackAction(PageNameAnalytics, "DateSelected");

            selectedDate = args.Date;
            dateChooser.Text = args.Date.ToShortDateString();

            if (dateDialog != null)
                dateDialog.DateSelected -= DateSelected;
        }

        protected virtual void IntervalSelected(object sender, IntervalArgs args)
        {
            analyticsService.TrackAction(PageNameAnalytics, "IntervalSelected");

            // A cancelled selection clears any earlier duration. Otherwise TotalSeconds is kept
            // even when the picker supplies no label, and in that case the button shows the prompt
            // text.
            if (!args.CancelIntervalSelection)
            {
                selectedDuration = args.TotalSeconds;

                if (string.IsNullOrEmpty(args.SelectedInterval))
                {
                    durationChooser.Text = "Select Interval";
                }
                else
                {
                    durationChooser.Text = args.SelectedInterval;
                }
            }
            else
            {
                durationChooser.Text = "Interval";
                selectedDuration = null;
            }

            if (intervalDialog != null)
                intervalDialog.IntervalSelected -= IntervalSelected;
        }

        protected void TimeChooserClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "TimeChooserClick");

            timeDialog = TimePickerDialog.NewInstance();
            timeDialog.TimeSelected += TimeSelected;

            ((TeachingActivity) Activity).LoadFragment(timeDialog, false, 0, true, "time");
        }

        /// <summary>
        /// Builds the command from the current field values and the adapter's selections, adds it
        /// to the command log for the user and organization, then closes. With nothing selected,
        /// the command is logged with no behavior ids added.
        /// </summary>
        protected void SaveClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "SaveClick");

            string notes = behaviorAdapter.GetNotes();

            int year = selectedDate.Year;
            int month = selectedDate.Month;
            int day = selectedDate.Day;

            int hour = selectedTime.Hour;
            int minute = selectedTime.Minute;

            // Date comes from selectedDate and time from selectedTime, with seconds zeroed: a
            // chosen day plus a picked time of 14:37:52 gives that day at 14:37:00.
            selectedDateTime = new DateTime(year, month, day, hour, minute, 0);

            // Severity, response, group size and duration go in as null when unset, and the
            // student's timezone offset is passed along with the local time.
            var recordBehavior = new RecordBehaviorEvent(student.StudentCaseId, selectedDateTime, selectedDuration, selectedSeverity, selectedResponse, selectedGroupSize, notes, user.PortalUserId, student.TimeZoneOffset);

            // Only items whose Selected flag is set are added, each category through its own Add
            // method; the four loops follow the same pattern.
            foreach (Behavior behavior in behaviorAdapter.BehaviorModel.Behaviors.Where(x => x.Selected))
            {
                recordBehavior.AddBehavior(behavior.Id);
            }

            foreach (Antecedent antecedent in behaviorAdapter.BehaviorModel.Antecedents.Where(x => x.Selected))
            {
                recordBehavior.AddAntecedent(antecedent.Id);
            }

            foreach (Consequence consequence in behaviorAdapter.BehaviorModel.Consequences.Where(x => x.Selected))
            {

                recordBehavior.AddConsequence(consequence.Id);
            }

            foreach (Location location in behaviorAdapter.BehaviorModel.Locations.Where(x => x.Selected))
            {
                recordBehavior.AddLocation(location.Id);
            }

            // The command is queued in the log rather than sent here; close runs right after, so a
            // missing callback throws only after the event is already logged.
            CommandLogService.Instance.AddToCommandLog(recordBehavior, user.PortalUserId, user.OrganizationId);
            close();
        }

        /// <summary>
        /// Position 0 maps to null, and any other position is stored as the index itself, e.g. the
        /// third item (position 2) stores 2; GroupSizeSelected and ResponseSelected follow the same
        /// rule.
        /// </summary>
        private void SeveritySelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "SeveritySelected");

            if (e.Position != 0)
            {
                selectedSeverity = e.Position;
            }
            else
            {
                selectedSeverity = null;
            }
        }

        private void GroupSizeSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "GroupSizeSelected");

            if (e.Position != 0)
            {
                selectedGroupSize = e.Position;
            }
            else
            {
                selectedGroupSize = null;
            }
        }

        private void ResponseSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "ResponseSelected");

            if (e.Position != 0)
            {
                selectedResponse = e.Position;
            }
            else
            {
                selectedResponse = null;
            }
        }

        #endregion

        #region Lifecycle Methods

        /// <summary>
        /// Disposes the widgets and adapters through NullSafeDispose, then nulls the fields so
        /// OnPause's null checks skip them; the fragment disposes itself last, after
        /// base.OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            timeChooser.NullSafeDispose();
            save.NullSafeDispose();
            behaviorAdapter.NullSafeDispose();
            durationChooser.NullSafeDispose();
            behaviorExpandableListView.NullSafeDispose();
            severitySpinner.NullSafeDispose();
            responseSpinner.NullSafeDispose();
            groupSizeSpinner.NullSafeDispose();
            severityAdapter.NullSafeDispose();
            responseAdapter.NullSafeDispose();
            groupSizeAdapter.NullSafeDispose();

            responseAdapter = null;
            severityAdapter = null;
            groupSizeSpinner = null;
            severitySpinner = null;
            groupSizeAdapter = null;
            behaviorExpandableListView = null;
            timeChooser = null;
            save = null;
            behaviorAdapter = null;
            durationChooser = null;

            base.OnDestroy();
            this.Dispose();
        }

        #endregion
    }
}
