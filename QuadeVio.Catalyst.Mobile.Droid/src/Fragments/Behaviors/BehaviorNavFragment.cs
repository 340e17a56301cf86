/*
 * Provides a bar of six buttons that choose which kind of behavior data to record: event,
 * duration, frequency, rate, partial interval and momentary. Each click handler logs an analytics
 * action, records the choice in ActiveButton and disables its own button. It then reports the
 * choice through the callback given to SetCallBack, shows the button's active background and
 * resets the app timeout. EnableButtons undoes the disabling and the active backgrounds for all
 * six buttons. Click handlers are attached in OnResume and removed in OnPause.
 */
using System;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using Android.OS;
using Android.Views;
using Fragment = AndroidX.Fragment.App.Fragment;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Behaviors
{
	public class BehaviorNavFragment : BaseFragment
    {
        /// <summary>
        /// Page name sent with every analytics action from this fragment.
        /// </summary>
        const string PageNameAnalytics = "BehaviorNavFragment";
		Button durationButton;
		Button eventButton;
		Button rateButton;
        Button frequencyButton;
        Button intervalButton;
        Button momentaryButton;
		/// <summary>
		/// Receiver of each selection. It must be set through SetCallBack before any button is
		/// tapped, because the handlers invoke it without a null check.
		/// </summary>
		Action<BehaviorFragment> callback;
        /// <summary>
        /// Set to true once OnCreateView has found the buttons, so EnableButtons does nothing while
        /// they are still null.
        /// </summary>
        bool isInitialize;

        public BehaviorNavFragment() { }

        public BehaviorNavFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static BehaviorNavFragment NewInstance()
        {
            var fragment = new BehaviorNavFragment();
           
            return fragment;
        }

        public void SetCallBack(Action<BehaviorFragment> callback)
        {
            this.callback = callback;
        }
			
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,Bundle savedInstanceState)
		{
			var rootView = inflater.Inflate(Resource.Layout.fragment_behavior_nav, container, false);
			// The fragment itself, through BaseFragment, serves as the root view's touch listener.
			rootView.SetOnTouchListener(this);

            frequencyButton = rootView.FindViewById<Button>(Resource.Id.btnFrequencyData);
			rateButton = rootView.FindViewById<Button>(Resource.Id.btnRateData);
			intervalButton = rootView.FindViewById<Button>(Resource.Id.btnPartialIntervalData);
            durationButton = rootView.FindViewById<Button>(Resource.Id.btnDurationData);
            momentaryButton = rootView.FindViewById<Button>(Resource.Id.btnMomentaryData);
			eventButton = rootView.FindViewById<Button>(Resource.Id.btnEvent);
			// The event button starts with its active background but stays enabled, unlike the
			// disabled state a click gives it.
			eventButton.SetBackgroundResource(Resource.Drawable.REventSelectorActive);
            isInitialize = true;

			return rootView;
		}

		/// <summary>
		/// Last chosen data type, set by each click handler. EnableButtons does not clear it.
		/// </summary>
		public BehaviorFragment  ActiveButton {get;set;}

        /// <summary>
        /// Each handler disables its button before invoking the callback, so further taps on the
        /// same choice are ignored until EnableButtons runs. The active background then marks the
        /// current choice.
        /// </summary>
        void DurationClick(object sender, EventArgs e)
        {
            // analyticsService is inherited from BaseFragment.
            analyticsService.TrackAction(PageNameAnalytics, "DurationClick");
            ActiveButton = BehaviorFragment.Duration;
            durationButton.Enabled = false;
            callback(BehaviorFragment.Duration);
            durationButton.SetBackgroundResource(Resource.Drawable.RDurationSelectorActive);
            MainApplication.Instance.ResetTimeout();
        }

        void FrequencyClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "FrequencyClick");
            ActiveButton = BehaviorFragment.Frequency;
			frequencyButton.Enabled = false;
			callback(BehaviorFragment.Frequency);
			frequencyButton.SetBackgroundResource(Resource.Drawable.RFrequencySelectorActive);
            MainApplication.Instance.ResetTimeout();
        }

		void IntervalClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "IntervalClick");
            ActiveButton = BehaviorFragment.PartialInterval;
			intervalButton.Enabled = false;
			callback(BehaviorFragment.PartialInterval);
			intervalButton.SetBackgroundResource(Resource.Drawable.RIntervalSelectorActive);
            MainApplication.Instance.ResetTimeout();
        }

        void MomentaryClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "MomentaryClick");
            ActiveButton = BehaviorFragment.Momentary;
            momentaryButton.Enabled = false;
			callback(BehaviorFragment.Momentary);
			momentaryButton.SetBackgroundResource(Resource.Drawable.RMomentarySelectorActive);
            MainApplication.Instance.ResetTimeout();
        }

		void RateClick(object sender, EventArgs e)
		{	
            analyticsService.TrackAction(PageNameAnalytics, "RateClick");
            ActiveButton = BehaviorFragment.Rate;
            rateButton.Enabled = false;
			callback(BehaviorFragment.Rate);
			rateButton.SetBackgroundResource(Resource.Drawable.RRateSelectorActive);
            MainApplication.Instance.ResetTimeout();
        }

		void EventClick(object sender, EventArgs e)
		{
            analyticsService.TrackAction(PageNameAnalytics, "EventClick");
            ActiveButton = BehaviorFragment.Event;
			eventButton.Enabled = false;
			callback(BehaviorFragment.Event);
			eventButton.SetBackgroundResource(Resource.Drawable.REventSelectorActive);
            MainApplication.Instance.ResetTimeout();
        }

		/// <summary>
		/// Returns all six buttons to enabled with their normal backgrounds. If called before
		/// OnCreateView, isInitialize is false and nothing happens, which avoids touching null
		/// buttons.
		/// </summary>
		public void EnableButtons()
		{
            if (isInitialize)
            {
                eventButton.Enabled = true;
                durationButton.Enabled = true;
                frequencyButton.Enabled = true;
                intervalButton.Enabled = true;
                rateButton.Enabled = true;
                momentaryButton.Enabled = true;

                eventButton.SetBackgroundResource(Resource.Drawable.REventSelector);
                frequencyButton.SetBackgroundResource(Resource.Drawable.RFrequencySelector);
                momentaryButton.SetBackgroundResource(Resource.Drawable.RMomentarySelector);
                rateButton.SetBackgroundResource(Resource.Drawable.RRateSelector);
                intervalButton.SetBackgroundResource(Resource.Drawable.RIntervalSelector);
                durationButton.SetBackgroundResource(Resource.Drawable.RDurationSelector);
            }
		}

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler per button.
            // The buttons must already exist, which holds once OnCreateView has run.
            durationButton.Click += DurationClick;
            eventButton.Click += EventClick;
            frequencyButton.Click += FrequencyClick;
            intervalButton.Click += IntervalClick;
            momentaryButton.Click += MomentaryClick;
            rateButton.Click += RateClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            // These null checks skip buttons that were never found or were already cleared by
            // OnDestroy.
            if(durationButton != null)
                durationButton.Click -= DurationClick;
            
            if(eventButton != null)
                eventButton.Click -= EventClick;
            
            if(frequencyButton != null)
                frequencyButton.Click -= FrequencyClick;
            
            if(intervalButton != null)
                intervalButton.Click -= IntervalClick;
            
            if(momentaryButton != null)
                momentaryButton.Click -= MomentaryClick;
            
            if(rateButton != null)
                rateButton.Click -= RateClick;
        }

        public override void OnDestroy()
        {
            // Disposes each button, then clears the fields so that later null checks treat them as
            // gone.
            durationButton.NullSafeDispose();
            eventButton.NullSafeDispose();
            frequencyButton.NullSafeDispose();
            intervalButton.NullSafeDispose();
            momentaryButton.NullSafeDispose();
            rateButton.NullSafeDispose();

            rateButton = null;
            durationButton = null;
            eventButton = null;
            frequencyButton = null;
            intervalButton = null;
            momentaryButton = null;

            base.OnDestroy();
            Dispose();
        }
	}
}
