/*
 * A single choice button hosted inside a MultiChoiceScrollerFragment, labelled with the "name"
 * argument set in NewInstance. Taps are wired in OnResume and removed in OnPause. A tap while the
 * parent scroller is not enabled shows a warning instead. Otherwise it calls the callback given to
 * SetCallBack and shows the button as selected.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
	public class MultiChoiceCardButton : Fragment
	{
		public static MultiChoiceCardButton NewInstance(string name)
		{
			// The name is kept in Arguments so it is still there when the system recreates the
			// fragment from its saved arguments.
			var fragment = new MultiChoiceCardButton { Arguments = new Bundle() };
			fragment.Arguments.PutString("name", name);
			return fragment;
		}

		Action<object, EventArgs> callback;
		View view;

		public bool Selected { get; set; }

		public void SetCallBack(Action<object, EventArgs> callback)
		{
			this.callback = callback;
		}

		string Name => Arguments.GetString("name");

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.RadioButtonItem, container, false);
			view.SetBackgroundResource(Resource.Drawable.BlueButtonSelector);
			((Button) view).Text = Name;
			((Button) view).TransformationMethod = null;

			return view;
		}

		/// <summary>
		/// view is null until OnCreateView runs, so this does nothing before then.
		/// </summary>
		public void ResetBackground()
		{
			view?.SetBackgroundResource(Resource.Drawable.BlueButtonSelector);
		}

		public override void OnResume()
		{
			base.OnResume();
			view.Click += HandleSelection;
		}

		public override void OnPause()
		{
			base.OnPause();
			if (view != null)
				view.Click -= HandleSelection;
		}

		void HandleSelection(object sender, EventArgs e)
		{
			// The parent must be a MultiChoiceScrollerFragment, or this cast throws.
			var status = ((MultiChoiceScrollerFragment) ParentFragment).Enabled;
			if (!status)
			{
				Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(Activity)
					.SetMessage("You must click the items presented button before selecting a choice")
					.SetTitle("Warning")
					.SetPositiveButton("Ok", (send, args) => { /* No Operation! */ });
				alert.Create();
				alert.Show();
				return;
			}
			// SetCallBack must have been called before an enabled tap, because callback is invoked
			// without a null check.
			callback(sender, e);
			Selected = true;
			// Selected was just set to true, so this always picks the selected drawable;
			// ResetBackground is how the button returns to the unselected look.
			var backgroundResource = Selected ? Resource.Drawable.BlueButtonSelected : Resource.Drawable.BlueButtonSelector;
			view.SetBackgroundResource(backgroundResource);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			Dispose();
		}
	}
}
