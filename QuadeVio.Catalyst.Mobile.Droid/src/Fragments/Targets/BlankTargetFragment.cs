/*
 * Placeholder shown when there is no target or its kind cannot be shown; its only action is a back
 * button that closes the whole teaching session through TeachingService.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
	public class BlankTargetFragment : BaseTargetFragment
	{
		Button backButton;
		public BlankTargetFragment()
		{

		}

		public BlankTargetFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{

		}

		public static BlankTargetFragment NewInstance()
		{
			var fragment = new BlankTargetFragment();
			return fragment;
		}

		/// <summary>
		/// Disposes the button's wrapper and clears the field before the base teardown and the
		/// disposal of this fragment.
		/// </summary>
		public override void OnDestroy()
		{
			backButton.NullSafeDispose();
			backButton = null;
			base.OnDestroy();
			Dispose();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FragmentPleaseSelect, container, false);
			// FindViewById returns null if the layout lacks this id, which is why the resume and
			// pause handlers check the button before wiring it.
			backButton = view.FindViewById<Button>(Resource.Id.PleaseSelectBackButton);
			return view;
		}

		public override void OnPause()
		{
			base.OnPause();

			if (backButton != null)
			{
				backButton.Click -= BackClick;
			}
		}

		public override void OnResume()
		{
			base.OnResume();

			if (backButton != null)
			{
				backButton.Click += BackClick;
			}
		}

		void BackClick(object sender, EventArgs e)
		{
			TeachingService.Instance.CloseSession();
		}
	}
}
