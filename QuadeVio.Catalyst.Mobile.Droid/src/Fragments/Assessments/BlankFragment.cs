/*
 * A fragment with no view or behavior of its own; the IntPtr constructor lets the runtime wrap an
 * existing Java instance.
 */
using System;
using AndroidX.Fragment.App;
using Android.OS;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments
{
	public class BlankFragment : Fragment
	{
		public BlankFragment()
		{
			
		}

		public BlankFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			: base(handle, transfer) { }

		public static BlankFragment NewInstance()
		{
			var fragment = new BlankFragment();
			return fragment;
		}
	}
}
