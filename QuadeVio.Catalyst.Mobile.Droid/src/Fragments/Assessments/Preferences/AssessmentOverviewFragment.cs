/*
 * A fragment with empty, overridable start and close handlers for subclasses to fill in. OnDestroy
 * runs the base teardown first and then disposes this fragment's managed wrapper.
 */
using System;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Infrastructure;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
	public class AssessmentOverviewFragment : Fragment
	{

		protected virtual void HandleStart(object sender, EventArgs args)
		{
			
		}

		protected virtual void HandleClose(object sender, EventArgs args)
		{

		}

		public AssessmentOverviewFragment()
		{
		}

		public AssessmentOverviewFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			: base(handle, transfer) { }

		public override void OnDestroy()
		{
			base.OnDestroy();
			Dispose();
		}


	}
}
