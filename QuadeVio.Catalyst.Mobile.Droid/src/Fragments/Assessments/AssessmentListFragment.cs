/*
 * Shows assessments in an expandable list grouped by kind, and raises AssessmentsEvent with the
 * assessment the user taps when selection is allowed. OnCreateView finds the list view and
 * OnViewCreated attaches a new adapter to it. The child-click handler is added in OnResume and
 * removed in OnPause. A tap is mapped back to an assessment by filtering the adapter's assessments
 * to the tapped group's kind and taking the child index.
 */
using System;
using System.Linq;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments
{
	public class AssessmentListFragment : Fragment
	{
		AssessmentListAdapter assessmentListAdapter;
		ExpandableListView list;

		public EventHandler<AssessmentsEventArgs> AssessmentsEvent { get; set; }
		public Boolean AllowsSelection { get; set; }

		/// <summary>
		/// Inverse of AllowsSelection: setting it to true makes AssessmentListClick ignore taps.
		/// </summary>
		public bool LockAssessmentList
		{
			get => !AllowsSelection;
			set => AllowsSelection = !value;
		}

		public AssessmentListFragment() { }

		public AssessmentListFragment(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer) { }

		public static AssessmentListFragment NewInstance()
		{
			var fragment = new AssessmentListFragment();
			return fragment;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			assessmentListAdapter = new AssessmentListAdapter(Activity);
			// Passing null removes the default expand and collapse arrow from group rows.
			list.SetGroupIndicator(null);
			list.SetAdapter(assessmentListAdapter);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.AssessmentList, container, false);
			list = view.FindViewById<ExpandableListView>(Resource.Id.standardAssessmentList);
			return view;
		}

		public override void OnPause()
		{
			base.OnPause();
			if (list != null)
				list.ChildClick -= AssessmentListClick;
		}

		public override void OnResume()
		{
			base.OnResume();
			list.ChildClick += AssessmentListClick;
		}

		void AssessmentListClick(object sender, ExpandableListView.ChildClickEventArgs e)
		{
			if (!AllowsSelection) return;

			// Example: group 1, child 2 keeps the items whose Kind equals AssessmentKind[1] and
			// takes the third of them, so this order must match the row order the adapter shows.
			// ElementAt throws if the index is past the filtered count.
			var assessment = assessmentListAdapter.AssessmentList.Where(x => x.Kind == assessmentListAdapter.AssessmentKind[e.GroupPosition])
				.ElementAt(e.ChildPosition);

			var refreshArgs = new AssessmentsEventArgs(assessment);
			var handler = AssessmentsEvent;
			handler?.Invoke(this, refreshArgs);

			// The timeout is reset only for taps that were accepted, after the early return above.
			MainApplication.Instance.ResetTimeout();
		}

		public override void OnDestroy()
		{
			// Adapter and list are disposed and nulled before the base teardown runs.
			assessmentListAdapter.NullSafeDispose();
			list.NullSafeDispose();

			assessmentListAdapter = null;
			list = null;

			base.OnDestroy();
			Dispose();
		}
	}
}
