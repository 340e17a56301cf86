/*
 * Shows the current student's frequency-type behaviors in a list and lets a spinner switch that
 * list between two adapter modes. OnCreateView inflates the layout, caches the list and spinner,
 * and slides the view in. OnViewCreated loads the behaviors from the repository and builds the
 * first adapter with increment set to true. ToggleMenu, attached in OnResume and detached in
 * OnPause, replaces the list adapter whenever the spinner selection changes.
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
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors
{
    public class BehaviorFrequencyFragment : BaseFragment
    {        
        private BehaviorFrequencyAdapter behaviorFrequencyAdapter;
        private Spinner frequencySpinner;
        /// <summary>
        /// Loaded once in OnViewCreated and reused by every LoadList call, so switching modes does
        /// not query the repository again.
        /// </summary>
        private IList<Behavior> behaviors;
        private ListView frequencyList;
        private ArrayAdapter toggleAdapter;

        public BehaviorFrequencyFragment()
        {
        }

        public BehaviorFrequencyFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            
        }

        public static BehaviorFrequencyFragment NewInstance()
        {
            BehaviorFrequencyFragment fragment = new BehaviorFrequencyFragment();
            return fragment;
        }

        /// <summary>
        /// Pixel start offset for the slide-in: 700 times screen density, e.g. 1050 at density 1.5.
        /// </summary>
        public int AnimationHeight
        {
            get { return (int) (700*DeviceSingleton.Instance.DeviceInfo.Density); }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var student = TeachingService.Instance.Student;

            // Keeps only behaviors whose DataType equals the Frequency member of DatumType cast to
            // int.
            behaviors =
                AppSingleton.Repository.GetBehaviors(student.StudentCaseId).Where(x => x.DataType == (int)DatumType.Frequency).ToList();
            LoadList(true);

            toggleAdapter =
                ArrayAdapter.CreateFromResource(Activity, Resource.Array.ToggleArray,
                                                Android.Resource.Layout.SimpleSpinnerItem);
            toggleAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
            frequencySpinner.Adapter = toggleAdapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View mainView = inflater.Inflate(Resource.Layout.frequency_2, container, false);
            mainView.SetOnTouchListener(this);

            frequencyList = mainView.FindViewById<ListView>(Resource.Id.behavior_frequency_list);
            frequencySpinner = mainView.FindViewById<Spinner>(Resource.Id.behavior_frequency_toggle_spin_view);

            // Slides up from AnimationHeight to rest over 500 ms, with FillAfter keeping the final
            // position.
            var anim = new TranslateAnimation(0, 0, AnimationHeight, 0);
            anim.Duration = 500;
            anim.FillAfter = true;
            mainView.StartAnimation(anim);

            return mainView;
        }

        /// <summary>
        /// Builds a fresh adapter over the same behaviors list each time and assigns it to the
        /// list, replacing the previous adapter.
        /// </summary>
        private void LoadList(bool increment)
        {
            behaviorFrequencyAdapter = new BehaviorFrequencyAdapter(Activity, frequencyList, behaviors, increment);
            frequencyList.Adapter = behaviorFrequencyAdapter;
        }

        /// <summary>
        /// Position 0 loads the list with increment true and position 1 with increment false; any
        /// other position leaves the list unchanged.
        /// </summary>
        private void ToggleMenu(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            int selection = e.Position;

            switch (selection)
            {
                case 0:
                    LoadList(true);
                    break;
                case 1:
                    LoadList(false);
                    break;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            frequencySpinner.ItemSelected += ToggleMenu;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (frequencySpinner != null) frequencySpinner.ItemSelected -= ToggleMenu;
        }

        #region Lifecycle Methods

        /// <summary>
        /// Disposes the adapters, list and spinner through NullSafeDispose and nulls them, so
        /// OnPause's null check skips the cleared spinner; then runs base.OnDestroy and the
        /// fragment's own Dispose.
        /// </summary>
        public override void OnDestroy()
        {
            behaviorFrequencyAdapter.NullSafeDispose();
            frequencyList.NullSafeDispose();
            frequencySpinner.NullSafeDispose();
            toggleAdapter.NullSafeDispose();

            toggleAdapter = null;
            behaviorFrequencyAdapter = null;
            frequencyList = null;
            frequencySpinner = null;

            base.OnDestroy();
            this.Dispose();
        }

        #endregion
    }
}
