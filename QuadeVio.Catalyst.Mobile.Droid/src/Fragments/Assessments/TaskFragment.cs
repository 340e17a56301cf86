/*
 * Abstract base for assessment task fragments. Subclasses raise OnStarted, receive event times
 * through Notify, report whether work is in progress, and cancel pending requests, while OnDestroy
 * disposes the fragment after the base teardown.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments
{
	public abstract class TaskFragment<TFragment> : ChildComposedFragment
	{
		public abstract event EventHandler OnStarted;
		public abstract void Notify(DateTime eventTime);
		public abstract bool InProcess();
		public abstract void CancelRequest();

		public TaskFragment() { }

		public TaskFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			: base(handle, transfer) { }

		public override void OnDestroy()
		{
			base.OnDestroy();
			Dispose();
		}
	}
}
