/*
 * Shows the current student's active targets in an expandable list. On a tablet, it passes a
 * tapped target of a graphable kind to a host-supplied callback. The host supplies two callbacks
 * through SetCallBack: one receives the title text after the list is bound, and the other receives
 * the target to graph. CurrentDate starts at the current time and is moved one day at a time by
 * GetUpdateDate, never past today; UpdateTable pushes it into the adapter.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Domain;
using Android.Graphics;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Enums;
using System.Threading.Tasks;
using Autofac;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Infrastructure.V1;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.TrialSheets
{
    /// <summary>
    /// Child fragment for the trial card fragment.
    /// </summary>
    public class TrialSheetsFragment : BaseFragment
    {
        /// <summary>
        /// This is the inflated root view itself, cast in OnCreateView.
        /// </summary>
        ExpandableListView trialSheetList;
        private TrialSheetExpandableAdapter trialSheetAdapter;
        /// <summary>
        /// callback receives the title text and loadGraph receives the tapped target; both come
        /// from SetCallBack.
        /// </summary>
        private Action<String> callback;
        private Action<Target> loadGraph;


        public TrialSheetsFragment() : base()
        {

        }

        /// <summary>
        /// Initialization constructor
        /// </summary>
        /// <param name="handle">Handle.</param>
        /// <param name="transfer">Transfer.</param>
        public TrialSheetsFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        public DateTime CurrentDate { get; set; }

        public string InitialDate => $"Trial Sheet  ({CurrentDate.ToShortDateString()})";

        public static TrialSheetsFragment NewInstance()
        {
            var frag = new TrialSheetsFragment();
            return frag;
        }



        /// <summary>
        /// Must be called before the view is created for the title to be sent in OnViewCreated, and
        /// before any tablet click, because loadGraph is invoked without a null check.
        /// </summary>
        public void SetCallBack(Action<String> updateTitle, Action<Target> loadGraph)
        {
            callback = updateTitle;
            this.loadGraph = loadGraph;
        }

        /// <summary>
        /// Returns the graph height specific to density.
        /// </summary>
        /// <value>The height of the animation.</value>
        public int AnimationHeight => (int)(700f * QuadeVio.Catalyst.Mobile.Droid.Bootstrap.DeviceSingleton.Instance.DeviceInfo.Density);

        /// <summary>
        /// View load to populate this fragment.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The date is reset every time the view is created, so any day stepped to earlier does
            // not survive view re-creation.
            CurrentDate = DateTime.Now;

            var currStudent = TeachingService.Instance.Student;

            // Without a student, no adapter is created and the title callback is not invoked.
            if (currStudent == null)
            {
                return;
            }

            // Only targets with Active status in the student's case are listed.
            var targets = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Active, currStudent.StudentCaseId).ToList();

            //Bind all local trials to the list adapter.
            this.trialSheetAdapter = new TrialSheetExpandableAdapter(
                this.Activity,
                targets
           );

            // Passing null hides the default expand and collapse arrow on each group.
            trialSheetList.SetGroupIndicator(null);
            trialSheetList.SetAdapter(this.trialSheetAdapter);

            this.callback?.Invoke($"Trial Sheet ({CurrentDate.ToShortDateString()})");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.trial_sheet_fragment, container, attachToRoot: false);
            // The cast relies on the layout's root element being an ExpandableListView.
            trialSheetList = (ExpandableListView)view;
            return view;
        }

        /// <summary>
        /// Depends on the adapter created in OnViewCreated; callers use it after GetUpdateDate to
        /// refresh the rows for the new day.
        /// </summary>
        public void UpdateTable()
        {
            this.trialSheetAdapter.UpdateDate(CurrentDate);
        }

        /// <summary>
        /// An arrow of 0 steps back one day and any other value steps forward one day. The result
        /// is clamped to today; for example, stepping forward from today goes to tomorrow, and the
        /// clamp then sets it to DateTime.Today at midnight. The table itself is not refreshed
        /// here.
        /// </summary>
        public string GetUpdateDate(int arrow)
        {
            if (arrow == 0)
            {
                CurrentDate = CurrentDate.AddDays(-1);
            }
            else
            {
                CurrentDate = CurrentDate.AddDays(1);
            }
            if (CurrentDate.Date > DateTime.Today.Date)
            {
                CurrentDate = DateTime.Today;
            }
            return $"Trial Sheet  ({CurrentDate.ToShortDateString()})";
        }

        /// <summary>
        /// Handler for a trial card being clicked in the list.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        protected void ListChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // The group and child positions together form the key the adapter uses to find the
            // target.
            Tuple<int, int> targetAccessor = new Tuple<int, int>(e.GroupPosition, e.ChildPosition);
            Target target = this.trialSheetAdapter.GetTarget(targetAccessor);

            // On phones, a click on a row does nothing in this handler.
            if (DeviceSingleton.Instance.DeviceInfo.IsTablet)
            {
                // Only these target kinds open a graph; a target of any other kind is ignored.
                if (target.TargetKind == (int)TargetKind.Numeric
                                       || target.TargetKind == (int)TargetKind.Task
                                       || target.TargetKind == (int)TargetKind.Duration
                                       || target.TargetKind == (int)TargetKind.Event
                                       || target.TargetKind == (int)TargetKind.Frequency
                                       || target.TargetKind == (int)TargetKind.Percentage
                                       || target.TargetKind == (int)TargetKind.Interval
                                       || target.TargetKind == (int)TargetKind.BIP
                                       || target.TargetKind == (int)TargetKind.MultipleChoice
                                       || target.TargetKind == (int)TargetKind.TallyOnly
                                       || target.TargetKind == (int)TargetKind.SkillAcquisition)
                {
                    this.loadGraph(target);
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Attached on resume and removed on pause, so clicks are handled only while the
            // fragment is in the foreground.
            trialSheetList.ChildClick += ListChildClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (trialSheetList != null)
            {
                trialSheetList.ChildClick -= ListChildClick;
            }
        }

        public override void OnDestroy()
        {
            // Disposes the list and adapter wrappers and then drops the references before the base
            // cleanup and this fragment's own Dispose.
            trialSheetList.NullSafeDispose();
            trialSheetAdapter.NullSafeDispose();

            trialSheetAdapter = null;
            trialSheetList = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
