/*
 * Hosts a StimulusFragment that shows one conditional discrimination trial and passes its
 * selection up to the parent. SetTrial must be called before the view is created, because
 * OnViewCreated hands Trial to the new stimulus fragment. Later trials go through Update, which
 * refreshes that fragment in place. Its selection event is re-raised as this fragment's
 * OnSelected, and the selection properties read straight from it.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
	public class TargetConditionalFragment : ChildComposedFragment
	{
		/// <summary>
		/// Assigned only by SetTrial, which rejects null.
		/// </summary>
		public ConditionalDiscriminationTrial Trial { get; private set; }
		
		//ui
		private View view;
		//events
		public event StimulusSelectedEventHandler OnSelected = delegate { };

		//private
		private StimulusFragment StimulusFragment;
		
		public TargetConditionalFragment()
		{
			
		}

		public TargetConditionalFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
			
		}

		public static TargetConditionalFragment NewInstance()
		{
			TargetConditionalFragment fragment = new TargetConditionalFragment();
			return fragment;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			
			// A new stimulus fragment is made each time the view is created, starting from Trial.
			StimulusFragment = Fragments.Targets.StimulusFragment.NewInstance();
			StimulusFragment.SetTrial(Trial);
			LoadChildFragment(StimulusFragment, Resource.Id.stimulusScroll, "stimulusFrame");
		}

		public void SetTrial(ConditionalDiscriminationTrial trial)
		{
            if (trial == null)
            {
                throw new ArgumentNullException("Trial is null");
            }
			Trial = trial;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.fragment_conditional_discrimination_activities, container, false);

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
            // StimulusFragment already exists here, because OnViewCreated runs before OnResume.
            StimulusFragment.OnSelected += ScrollerOnSelected;
          
		}

		public override void OnPause()
		{
			base.OnPause();
			
			if (StimulusFragment != null)
			{
                StimulusFragment.OnSelected -= ScrollerOnSelected;
                
            }
			
		}

		private void ScrollerOnSelected(object sender, StimulusSelectedEventArgs args)
		{
			// The event is re-raised with this fragment as sender; its empty default handler means
			// it can be raised with no subscribers.
			OnSelected(this, args);
		}

		/// <summary>
		/// Reads the stimulus fragment's own trial rather than Trial, which only SetTrial assigns.
		/// </summary>
		public ConditionalDiscriminationTrial TrialItems => StimulusFragment.Trial;

		public ConditionalDiscriminationStimulus SelectedStimulus => StimulusFragment.SelectedStimulus;
		public int SelectedStimulusPosition => StimulusFragment.SelectedStimulusPosition;
		
		public ConditionalDiscriminationStimulus SampleStimulus => StimulusFragment.SampleStimulus;
		public int SampleStimulusPosition => StimulusFragment.SampleStimulusPosition;


		/// <summary>
		/// Only the stimulus fragment is refreshed; Trial keeps the trial first passed to SetTrial.
		/// </summary>
		public void Update(ConditionalDiscriminationTrial trial)
		{
			StimulusFragment.Refresh(trial);
        }

		public override void OnDestroy()
		{
			view.NullSafeDispose();
            view = null;
			base.OnDestroy();
			Dispose();
		}
	}
}
