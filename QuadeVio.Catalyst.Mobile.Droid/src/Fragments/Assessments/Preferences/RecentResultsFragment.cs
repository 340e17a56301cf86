/*
 * Lists recent preference results taken from TeachingService.Instance.PreferenceData and lets the
 * user open one. Tapping a row writes that result's session id and measurement back into the same
 * shared PreferenceData. It then swaps in a PreferenceResultFragment that reads those values and
 * runs the close action given to SetCallBack. The item click handler is attached in OnResume and
 * removed in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class RecentResultsFragment : Fragment
    {
        private PreferenceResultListAdapter preferenceAdapter;
        private ListView recentList;
        private IEnumerable<PreferenceItemData> data;
        private AssessmentsActivity parent;
        /// <summary>
        /// Set through SetCallBack, and ResultsClick calls it without a null check, so it must be
        /// set before any row is tapped.
        /// </summary>
        private Action close;

        public RecentResultsFragment() { }

        public RecentResultsFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static RecentResultsFragment NewInstance()
        {
            var fragment = new RecentResultsFragment();

            return fragment;
        }

        public void SetCallBack(Action close)
        {
            this.close = close;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.parent = (AssessmentsActivity)Activity;

            this.data = TeachingService.Instance.PreferenceData.PreferenceItemData;

            this.preferenceAdapter = new PreferenceResultListAdapter(this.parent, this.data);

            this.recentList.Adapter = this.preferenceAdapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.list_layout, container, false);

            // The layout's root is itself the ListView, so this cast fails if that root changes.
            this.recentList = (ListView)view;

            return view;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (this.recentList != null) { this.recentList.ItemClick -= ResultsClick; }
        }

        public override void OnResume()
        {
            base.OnResume();

            this.recentList.ItemClick += ResultsClick;
        }

        public void ResultsClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The tapped position indexes the adapter's Results with ElementAt, where the key is
            // the session id and Item2 of the value is cast to MeasurementType.
            var item = this.preferenceAdapter.Results.ElementAt(e.Position);

            // Both values must be written before the new fragment's view is created, because
            // PreferenceResultFragment reads them in OnViewCreated.
            TeachingService.Instance.PreferenceData.SessionId = item.Key;
            TeachingService.Instance.PreferenceData.Measurement = (Catalyst.Enums.MeasurementType)item.Value.Item2;

            var fragment = PreferenceResultFragment.NewInstance();

            parent.ChangeFragment(fragment);

            // The close action runs after the navigation is requested.
            this.close();
        }

        public override void OnDestroy()
        {
            // The adapter and list are passed to NullSafeDispose and cleared, then the base
            // teardown runs and the fragment disposes itself.
            this.preferenceAdapter.NullSafeDispose();
            this.recentList.NullSafeDispose();

            this.preferenceAdapter = null;
            this.recentList = null;

            base.OnDestroy();
            this.Dispose();
        }
    }
}
