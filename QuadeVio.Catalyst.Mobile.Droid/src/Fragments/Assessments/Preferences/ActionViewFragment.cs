/*
 * Abstract base for preference views that show trial items and report a choice through OnSelected.
 * Subclasses supply the items and selection, refresh from IData in Update, and react to Enable and
 * SessionStarted. HelpMessage is a plain settable string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
	public abstract class ActionViewFragment : ChildComposedFragment
	{
		public abstract event ActionViewEventHandler OnSelected;

		public abstract PreferenceItemViewModel[] TrialItems { get; }
		public string HelpMessage { get; set; }
		public abstract void Update(IData data);
		public abstract void Enable();
		public abstract void SessionStarted();
		public abstract PreferenceItemViewModel SelectedItem { get; set; }

		public ActionViewFragment() { }

		public ActionViewFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			: base(handle, transfer) { }
	}
}
