/*
 * Hosts a MultiChoiceScrollerFragment as a child and exposes it through the ActionViewFragment
 * contract. OnViewCreated sets the help text and loads the scroller into the scrollerContainer
 * view. Items, Update, Enable and SessionStarted all forward to that scroller, and OnSelected
 * re-raises the scroller's selection with this fragment as sender. These forwarding members need
 * the scroller, so they work only after OnViewCreated.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
	public class MultiChoiceFragment : ActionViewFragment
	{
		public override event ActionViewEventHandler OnSelected;

		MultiChoiceScrollerFragment scroller;
		TextView helpLabel;

		public MultiChoiceFragment() { }

		public MultiChoiceFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			: base(handle, transfer) { }

		public static MultiChoiceFragment NewInstance()
		{
			var fragment = new MultiChoiceFragment();
			return fragment;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// helpLabel was found in OnCreateView, which runs before this method.
			helpLabel.Text = "* Catalyst automatically counterbalances stimulus locations.  To maintain the integrity of that counterbalance, place in the order above.";
			scroller = MultiChoiceScrollerFragment.NewInstance();
			LoadChildFragment(scroller, Resource.Id.scrollerContainer, "scroller");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.MultiChoice, container, false);
			helpLabel = view.FindViewById<TextView>(Resource.Id.helpLabel);
			return view;
		}

		public override PreferenceItemViewModel[] TrialItems => scroller.Items;

		public override PreferenceItemViewModel SelectedItem
		{
			// Returns the first item flagged Selected, or null when none is flagged or the
			// scroller has no items.
			get => TrialItems?.FirstOrDefault(x => x.Selected);
			// Selection is read-only from outside, so any assignment throws.
			set => throw new InvalidOperationException("Cannot assign to PreferenceItemViewModel");
		}

		public override void Update(IData data)
        {
			// The refresh is posted to the UI thread so that callers need not be on it; Activity
			// must be attached at that point.
			Activity.RunOnUiThread(() => { scroller.Refresh(data); });
		}

        public override void Enable()
        {
	        scroller.Enable();
        }

        public override void SessionStarted()
        {
	        scroller.Animate();
        }

        void ScrollerOnSelected(object sender, ActionViewEventArgs args)
		{
			// OnSelected is raised without a null check, so a subscriber must be attached before
			// the scroller reports a choice.
			OnSelected(this, args);
		}

		public override void OnResume()
		{
			base.OnResume();
			// Subscribing here and removing the handler in OnPause keeps scroller selections from
			// arriving while the fragment is not resumed.
			scroller.OnSelected += ScrollerOnSelected;
		}

		public override void OnPause()
		{
			base.OnPause();
			if (scroller != null)
				scroller.OnSelected -= ScrollerOnSelected;
		}

		public override void OnDestroy()
		{
			helpLabel.NullSafeDispose();
			helpLabel = null;
			base.OnDestroy();
			Dispose();
		}
	}

}
