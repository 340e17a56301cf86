/*
 * Shows a read-only summary of a finished assessment, taken from the host AssessmentsActivity's
 * FaCompleted view model. The summary has a quoted title, a message with the session count, and an
 * expandable list of session progress built from the model's sessions and the repository's
 * conditions. OnCreateView inflates the layout and caches the three views. OnViewCreated fills
 * them in, so it depends on OnCreateView having run first. OnDestroy disposes the adapter and
 * views, drops the references, and then disposes the fragment itself.
 */
using System;
using System.Linq;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.FA
{
    public class FaCompletedFragment : Fragment
    {
        private TextView titleLabel;
        private TextView messageLabel;
        private ExpandableListView sessionProgressList;
        private SessionProgressAdapter sessionProgressAdapter;
        private AssessmentsActivity parent;
        private FaCompletedViewModel model;

        /// <summary>
        /// The parameterless constructor is used by NewInstance. The IntPtr constructor lets the
        /// Xamarin runtime wrap a Java fragment that already exists.
        /// </summary>
        public FaCompletedFragment()
        {
        }       

        /// <summary>
        /// Default instantiation of a FaCompletedFragment object
        /// </summary>
        public FaCompletedFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Creates new fragment instance and returns it with assing values
        /// </summary>
        public static FaCompletedFragment NewInstance()
        {
            var fragment = new FaCompletedFragment();
            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The cast throws InvalidCastException if the host activity is not an
            // AssessmentsActivity.
            parent = (AssessmentsActivity)Activity;
            model = parent.FaCompleted;

            // Conditions are loaded once here and handed to the adapter together with the
            // sessions.
            var conditions = AppSingleton.Repository.GetConditions();

            // The name is wrapped in literal quotes, so a model named Intake gives a title of
            // "Intake" Completed, quotes included.
            titleLabel.Text = $"\"{model.Name}\" Completed";
            // Count() enumerates the sessions. Three sessions produce a message starting "3
            // sessions for this assessment have been completed".
            messageLabel.Text =
                $"{model.Sessions.Count()}" +
                " sessions for this assessment have been completed. To review or add additional sessions to" +
                " this assessment, please navigate to the Catalyst Web Portal";
            
            sessionProgressAdapter = new SessionProgressAdapter(parent, model.Sessions, conditions);
            // Passing null removes the default expand/collapse arrow drawn on each group row.
            sessionProgressList.SetGroupIndicator(null);
            sessionProgressList.SetAdapter(sessionProgressAdapter);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fa_completed, container, false);
            titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
            messageLabel = view.FindViewById<TextView>(Resource.Id.messageLabel);
            sessionProgressList = view.FindViewById<ExpandableListView>(Resource.Id.sessionProgressList);
            
            return view;
        }

        public override void OnDestroy()
        {
            // Each cached object is disposed before its field is cleared, so the Java peers are
            // released and not just unreferenced.
            sessionProgressAdapter.NullSafeDispose();
            sessionProgressList.NullSafeDispose();
            titleLabel.NullSafeDispose();
            messageLabel.NullSafeDispose();

            sessionProgressAdapter = null;
            titleLabel = null;
            sessionProgressList = null;
            messageLabel = null;
            base.OnDestroy();
            // Dispose comes after base.OnDestroy and releases this fragment's own managed peer.
            Dispose();
        }
    }
}
