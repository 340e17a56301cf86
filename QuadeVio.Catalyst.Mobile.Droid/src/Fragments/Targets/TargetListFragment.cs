/*
 * Shows the learner's interval schedules and targets in one expandable list, and turns taps on its
 * rows into calls on the shared teaching service. The view slides down into place when it is
 * created. The view model and adapter are built once the view exists. Click handlers and service
 * event handlers are attached in OnResume and removed in OnPause, so the long-lived service only
 * calls in while the screen is active. Target updates and undos from the service replace the
 * matching entry and redraw only that row.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Events;
using Java.Lang;
using Math = System.Math;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using Android.Views.Animations;
using static Android.Views.ViewGroup;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetListFragment : BaseFragment
    {
        private TargetListAdapter targetListAdapter;
        private ExpandableListView targetListView;
        private TargetListViewModel targetListViewModel;

        public TargetListFragment()
        {
        }

        public TargetListFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Mobile.Droid.Resource.Layout.fragment_targetlist, container, false);

            targetListView = view.FindViewById<ExpandableListView>(Mobile.Droid.Resource.Id.targetsExpandable);
            var device = DeviceSingleton.Instance.DeviceInfo;
            // The starting offset is minus the screen height, so the list begins fully above the
            // screen and slides down into place. On a 1200-pixel-high screen it runs from -1200 to
            // 0 over 400 ms, and FillAfter keeps it at the end position.
            int topPos = 0;
            topPos -= device.HeightPixels;
            var translate = new TranslateAnimation(0, 0, topPos, 0);
            translate.Duration = 400;
            translate.FillAfter = true;
            view.StartAnimation(translate);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The view model and adapter are created here rather than in OnCreateView, so they
            // exist before OnResume attaches the click and service handlers that use them.
            targetListViewModel = new Catalyst.ViewModels.TargetListViewModel();
            targetListAdapter = new TargetListAdapter(Activity, targetListViewModel);
            // A null group indicator removes the expand arrow, and the transparent selector hides
            // the pressed highlight on rows.
            targetListView.SetGroupIndicator(null);
            targetListView.ChoiceMode = ChoiceMode.Single;
            targetListView.SetSelector(Android.Resource.Color.Transparent);
            targetListView.SetAdapter(targetListAdapter);
        }

        public static TargetListFragment NewInstance()
        {
            var fragment = new TargetListFragment();

            return fragment;
        }

        void BackClick(object sender, EventArgs e)
        {
            TeachingService.Instance.CloseSession();
        }

        private void UpdateTarget(object sender, TargetArgs e)
        {
            // The service may report a target this list doesn't hold. FirstOrDefault then yields
            // null, IndexOf gives -1, and the event is ignored.
            var index = targetListViewModel.TargetList.IndexOf(targetListViewModel.TargetList.Where(x => x.TargetId == e.Target.TargetId).FirstOrDefault());
            if (index == -1)
            {
                return;
            }
            targetListAdapter.TargetListModel.TargetList[index] = e.Target;
            // The position is a group/child pair. A null result means the target has no row in the
            // adapter, so nothing is redrawn.
            var position = targetListAdapter.GetTargetPosition(e.Target.TargetId);
            if (position != null)
            {
                bool isLastChild = targetListAdapter.GetLastChild(position);
                View view = targetListAdapter.GetView(position);
                // Passing the row's current view as the recycled view makes GetChildView rebind
                // that one row in place from the replaced entry, instead of reloading the whole
                // list.
                targetListView.ExpandableListAdapter.GetChildView(position.Item1, position.Item2, isLastChild, view, targetListView);
            }
        }

        private void TargetChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // Group 0 holds the interval schedules, so the child position indexes
            // IntervalSchedules directly. Every other group is resolved to a target by the
            // adapter.
            if (e.GroupPosition == 0)
            {
                var schedule = targetListViewModel.IntervalSchedules[e.ChildPosition];
                TeachingService.Instance.DisplayIntervalSchedule(schedule);
            }
            else
            {
                var targetPosition = new Tuple<int, int>(e.GroupPosition, e.ChildPosition);
                var target = targetListAdapter.GetTarget(targetPosition);
                TeachingService.Instance.ManuallyDisplayTarget(target);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            if (targetListView != null)
            {
                // The null check covers a pause after OnDestroy has cleared the list view.
                targetListView.ChildClick -= TargetChildClick;
            }

            // Both events share UpdateTarget, since an undo also delivers the target's new state
            // to redraw.
            TeachingService.Instance.UpdateTargetEvent -= UpdateTarget;
            TeachingService.Instance.UndoTargetEvent -= UpdateTarget;
        }

        public override void OnResume()
        {
            base.OnResume();
            targetListView.ChildClick += TargetChildClick;
            TeachingService.Instance.UpdateTargetEvent += UpdateTarget;
            TeachingService.Instance.UndoTargetEvent += UpdateTarget;
        }

        public override void OnDestroy()
        {
            // Views and adapter are disposed and cleared before the base call, so no handler keeps
            // them alive once the fragment is gone.
            targetListAdapter.NullSafeDispose();
            targetListView.NullSafeDispose();
            targetListView = null;
            targetListAdapter = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
