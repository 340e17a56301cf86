/*
 * Lets the user pick a number from a list and reports it to the caller when the set button is
 * pressed. NewInstance packs the minimum, maximum and multiplier into Arguments, and OnViewCreated
 * reads them back to build a QuantityAdapter for the list. Tapping a row stores the adapter's
 * value as text and shows it in the label. The set button then raises Selected with that text
 * before dismissing. Click handlers are attached only between OnResume and OnPause.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using Object = Java.Lang.Object;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class NumericSelectorDialog : DialogFragment
    {
        int maxCount;
        int minCount;
        int multiplier;
        TextView numberLabel;
        ListView numberList;
        string numberSelected;
        QuantityAdapter quantityAdapter;
        Button setButton;

        /// <summary>
        /// Raised once, when the set button is pressed; subscribers receive the last tapped value
        /// wrapped in PickerArgs.
        /// </summary>
        public EventHandler<PickerArgs> Selected { get; set; }

		public NumericSelectorDialog() {}

		public NumericSelectorDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {}

		public static NumericSelectorDialog NewInstance (int mincount, int maxcount, int multiply)
        {
            var dialog = new NumericSelectorDialog {
                Arguments = new Bundle ()
            };

            // These keys must match the ones read in OnViewCreated; a missing key would be read as
            // 0 by GetInt.
            dialog.Arguments.PutInt ("max_count", maxcount);
			dialog.Arguments.PutInt ("multiplier", multiply);
            dialog.Arguments.PutInt ("min_count", mincount);

            return dialog;
        }

        public override void OnViewCreated (View view, Bundle savedInstanceState)
        {
            base.OnViewCreated (view, savedInstanceState);

            maxCount = Arguments.GetInt ("max_count");
            minCount = Arguments.GetInt ("min_count");
			multiplier = Arguments.GetInt ("multiplier");
            // The adapter receives the three values unchanged, so the range it lists comes
            // entirely from its own calculation.
            quantityAdapter = new QuantityAdapter (Activity, minCount, maxCount, multiplier);

            numberList.Adapter = quantityAdapter;
		}

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = LayoutInflater.From (Activity).Inflate (Resource.Layout.dialog_numericpicker, null);

            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));

            setButton = view.FindViewById<Button> (Resource.Id.closeBtn);
			// Clearing the transformation method shows the button text as written, without any
			// case transformation the theme applies.
			setButton.TransformationMethod = null;
            numberList = view.FindViewById<ListView> (Resource.Id.numberList);
            numberLabel = view.FindViewById<TextView> (Resource.Id.numberLabel);

            return view;
        }

        void SelectorClick (object sender, AdapterView.ItemClickEventArgs e)
        {
            // The value is read from the adapter at the tapped position and kept as a string. A
            // later tap overwrites it, so only the last choice is reported.
            numberSelected = quantityAdapter [e.Position].ToString ();
			numberLabel.Text = numberSelected;
        }

        void CloseClick (object sender, EventArgs e)
        {
            // Selected is raised before Dismiss. If no row was tapped, numberSelected is still
            // null and that null reaches PickerArgs.
            UpdateLabels ();

            Dismiss ();
        }

        void UpdateLabels ()
        {
            var args = new PickerArgs (numberSelected);

            // With no subscriber, the null-conditional skips the call and the choice is discarded.
            Selected?.Invoke (this, args);
        }

        public override void OnPause ()
        {
            base.OnPause ();

            // Both handlers are removed here to match OnResume, so a resumed dialog does not
            // receive doubled events.
            if (numberList != null)
            {
                numberList.ItemClick -= SelectorClick;
            }

            if (setButton != null)
            {
                setButton.Click -= CloseClick;
            }
        }

        public override void OnResume ()
        {
            base.OnResume ();

            numberList.ItemClick += SelectorClick;
            setButton.Click += CloseClick;
        }

        public override void OnDestroy ()
        {
            setButton.NullSafeDispose ();
            numberList.NullSafeDispose ();
            numberLabel.NullSafeDispose ();
            // The adapter is disposed along with the views, and the fragment then disposes itself
            // after base.OnDestroy.
            quantityAdapter.NullSafeDispose ();

            setButton = null;
            numberList = null;
            numberLabel = null;

            base.OnDestroy ();

            Dispose ();
        }
    }
}
