/*
 * Shows a comma-separated list of strings as tappable rows and reports the chosen text and its
 * position. NewInstance stores the string under spinner_key in Arguments, and OnViewCreated splits
 * it and builds a SpinnerAdapter over the pieces. Each tap updates selected, index and
 * spinnerLabel; the set button raises SpinnerSelected with the last tap's text and position, then
 * dismisses. It reuses the timer_component layout, treating that layout's number list and number
 * label as the spinner list and label.
 */
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class SpinnerDialog : DialogFragment
    {
		#region Fields

		private string selected;              
		/// <summary>
		/// Stays at InvalidPosition (-1) until a row is tapped, so closing without a tap reports -1
		/// along with a null text.
		/// </summary>
		private int index = AdapterView.InvalidPosition;              
        private SpinnerAdapter spinnerAdapter;   
        private TextView spinnerLabel;
        private TextView titleLabel;
        private ListView spinnerList;                
        private View quantityView;
        private Button setButton;

        #endregion Fields

        #region Constructors

        public SpinnerDialog()
        {
        }

        public SpinnerDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #endregion Constructors       

        /// <summary>
        /// Falls back to an empty string when spinner_key is missing, so the Split in OnViewCreated
        /// never receives null.
        /// </summary>
        private string SpinnerText => Arguments.GetString("spinner_key", "");

        public EventHandler<SpinnerArgs> SpinnerSelected { get; set; }

        #region Method Override         

        public static SpinnerDialog NewInstance(string spinner)
        {
            var spinnerDialog = new SpinnerDialog
            {
                Arguments = new Bundle()
            };
            spinnerDialog.Arguments.PutString("spinner_key", spinner);
            return spinnerDialog;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            //Dialog Text
            titleLabel.Text = "Select";
            //List
            var spinner = SpinnerText.Split(',').ToList();
            // Splitting "Red,Green,Blue" gives three rows in that order; spaces next to the commas
            // stay part of the text.
            spinnerAdapter = new SpinnerAdapter(base.Activity, spinner);
            spinnerList.Adapter = spinnerAdapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = LayoutInflater.From(Activity).Inflate(Resource.Layout.timer_component, null);
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            //Resource Declaration
            setButton = view.FindViewById<Button>(Resource.Id.setButton);

            //Display Text
            setButton.TransformationMethod = null;

            //Number List
            spinnerList = view.FindViewById<ListView>(Resource.Id.numberList);

            titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
            spinnerLabel = view.FindViewById<TextView>(Resource.Id.numberLabel);

            return view;
        }

        /// <summary>
        /// The position is kept alongside the text because two rows with the same string give the
        /// same text but different positions.
        /// </summary>
        private void SpinnerClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            selected = spinnerAdapter[e.Position].ToString();
			index = e.Position;
            spinnerLabel.Text = selected;
        }

        private void CloseClick(object sender, EventArgs e)
        {
            UpdateLabels();
            Dismiss();
        }

        /// <summary>
        /// Reports the latest tap only; earlier taps are overwritten, and the event is skipped when
        /// no one subscribes.
        /// </summary>
        private void UpdateLabels()
        {
            var args = new SpinnerArgs(selected, index);
            SpinnerSelected?.Invoke(this, args);
        }

        /// <summary>
        /// Detaching here pairs with attaching in OnResume, so resuming again does not stack a
        /// second handler.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            if (spinnerList != null)
                spinnerList.ItemClick -= SpinnerClick;

            if (setButton != null)
                setButton.Click -= CloseClick;
        }

        public override void OnResume()
        {
            base.OnResume();

            spinnerList.ItemClick += SpinnerClick;
            setButton.Click += CloseClick;
        }

        #endregion Method Override

        #region Memory Management

        /// <summary>
        /// Disposes the adapter and views and clears their fields before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            spinnerAdapter.NullSafeDispose();
            setButton.NullSafeDispose();
            spinnerList.NullSafeDispose();
            spinnerLabel.NullSafeDispose();
            quantityView.NullSafeDispose();

            spinnerAdapter = null;
            spinnerLabel = null;
            setButton = null;
            spinnerList = null;
            quantityView = null;

            base.OnDestroy();
            base.Dispose();
        }

        #endregion Memory Management
    }
}
