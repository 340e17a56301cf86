/*
 * Lists the sub-targets of a grouped target through GroupedFrequencyAdapter, with a spinner that
 * switches the adapter between incrementing and decrementing. OnViewCreated picks the sub-targets
 * from all of the student's targets by matching ids in the parent's SubTargetsArray, and it loads
 * the same TargetDataFragment child as the single-frequency screen. The spinner and bottom-menu
 * handlers are attached in OnResume and removed in OnPause. The bottom-menu handler reruns the
 * sub-target query and gives the adapter the new list.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using Context = QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetGroupedFrequencyFragment : BaseTargetFragment
    {
        GroupedFrequencyAdapter groupFrequencyAdapter;
        /// <summary>
        /// Holds a deferred Where query; ToList takes a snapshot of it each time the adapter needs
        /// a list.
        /// </summary>
        IEnumerable<Target> subTargets;
        ListView subTargetsList;
        Spinner frequencySpinner;
        ArrayAdapter toggleAdapter;
        Student student;

        public TargetGroupedFrequencyFragment() { }
        public TargetGroupedFrequencyFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.cz_targetgroupedfrequency, container, false);
            Initialize(view);
            subTargetsList = view.FindViewById<ListView>(Resource.Id.subTargetsList);
            frequencySpinner = view.FindViewById<Spinner>(Resource.Id.frequencySpinner);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            student = TeachingService.Instance.Student;
            var user = TeachingService.Instance.User;

            var fragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), false, false);
            LoadChildFragment(fragment, Resource.Id.container_three, "dataframe");

            // Keeps only the student's targets whose ids appear in the parent's SubTargetsArray;
            // ids with no matching target are simply absent from the list.
            subTargets = AppSingleton.Repository.GetTargetsByStudent(student.StudentCaseId).Where(x => target.SubTargetsArray.Contains(x.TargetId));
            // The adapter also gets the list view and the current user, which is read from the
            // service here but not kept in a field.
            groupFrequencyAdapter = new GroupedFrequencyAdapter(Activity, student, user, subTargets.ToList(), subTargetsList);
            subTargetsList.Adapter = groupFrequencyAdapter;

            toggleAdapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.incdec, Resource.Layout.cz_targets_spinner_item);
            toggleAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            frequencySpinner.Adapter = toggleAdapter;
            // Starts on position 0, which ToggleMenu maps to incrementing; the ItemSelected
            // handler is not attached until OnResume.
            frequencySpinner.SetSelection(0);
        }

        public static TargetGroupedFrequencyFragment NewInstance()
        {
            var fragment = new TargetGroupedFrequencyFragment {  };
            return fragment;
        }

        public override void OnResume()
        {
            base.OnResume();
            TeachingService.Instance.BottomMenuEvent += BottomMenuButtonPressed;
            frequencySpinner.ItemSelected += ToggleMenu;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (frequencySpinner != null)
            {
                frequencySpinner.ItemSelected -= ToggleMenu;
            }
            TeachingService.Instance.BottomMenuEvent -= BottomMenuButtonPressed;
        }

        void ToggleMenu(object sender, AdapterView.ItemSelectedEventArgs args)
        {
            // Position 0 sets Increment to true and any other position sets it to false;
            // NotifyDataSetChanged makes the list redraw its rows in the new mode.
            groupFrequencyAdapter.Increment = args.Position == 0;
            groupFrequencyAdapter.NotifyDataSetChanged();
        }

        void BottomMenuButtonPressed(object sender, EventArgs e)
        {
            // Reruns the sub-target query so the list reflects current repository data, then
            // replaces the adapter's list as a whole.
            subTargets = AppSingleton.Repository.GetTargetsByStudent(student.StudentCaseId).Where(x => target.SubTargetsArray.Contains(x.TargetId));
            groupFrequencyAdapter.SubTargets = subTargets.ToList();
            groupFrequencyAdapter.NotifyDataSetChanged();
        }

        public override void OnDestroy()
        {
            // Adapters and views are disposed and nulled before the base teardown and the
            // fragment's own Dispose.
            toggleAdapter.NullSafeDispose();
            groupFrequencyAdapter.NullSafeDispose();
            frequencySpinner.NullSafeDispose();
            subTargetsList.NullSafeDispose();
            groupFrequencyAdapter = null;
            frequencySpinner = null;
            subTargetsList = null;
            toggleAdapter = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
