/*
 * Base for one accuracy choice button. A subclass supplies the label text, a Position and the
 * click handler. This class inflates the shared layout, shows the label and makes the whole
 * inflated view the click target.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Utilities;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
	public abstract class AccuracyButtonFragment : BaseFragment
	{
		const string PageNameAnalytics = "AccuracyButtonFragment";

		protected ImageView checkBox;
		protected TextView accuracyLabel;
		protected abstract string Label { get; }
		protected abstract int Position { get; }
		protected View view;

		/// <summary>
		/// Attached to the root view in OnResume and removed in OnPause, so it fires only while the
		/// fragment is resumed.
		/// </summary>
		protected abstract void AccuracyClick(object sender, EventArgs args);

		public AccuracyButtonFragment()
		{

		}

		public AccuracyButtonFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{

		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// Relies on OnCreateView having already found accuracyLabel; the text comes from the
			// subclass's Label.
			accuracyLabel.Text = Label;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.FragmentCorrectErrorPrompt, container, false);

			checkBox = view.FindViewById<ImageView>(Resource.Id.accuracy_selection);
			accuracyLabel = view.FindViewById<TextView>(Resource.Id.accuracy_label);

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			view.Click += AccuracyClick;
		}

		public override void OnPause()
		{
			base.OnPause();

			// The view may already be gone at this point, so the removal is guarded.
			if (view != null)
			{
				view.Click -= AccuracyClick;
			}
		}

		public override void OnDestroy()
		{
			view.NullSafeDispose();
			checkBox.NullSafeDispose();
			checkBox = null;
			view = null;
			base.OnDestroy();
			Dispose();
		}
	}
}
