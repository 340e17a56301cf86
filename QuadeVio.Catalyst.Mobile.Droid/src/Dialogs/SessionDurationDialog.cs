/*
 * Lets the user pick a session duration from a fixed list and reports it when the set button is
 * pressed. OnViewCreated fills the list from an adapter built over two integer pairs, and OnResume
 * hooks up item taps and the button. A tap stores the chosen entry's text in numberSelected and
 * shows it in numberLabel, and the button raises Selected with that text and dismisses. The dialog
 * takes no arguments, so NewInstance only constructs it.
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

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class SessionDurationDialog : DialogFragment
    {
        #region Fields                                          
               
        private TextView numberLabel;               
        private ListView numberList;                
        private string numberSelected;              
        /// <summary>
        /// Built in OnViewCreated and indexed by tap position in SelectorClick.
        /// </summary>
        private SessionDurationAdapter sessionDurationAdapter;   
        private Button setButton;

        #endregion Fields       

        #region Constructors

        public SessionDurationDialog()
        {
        }

        public SessionDurationDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #endregion Constructors

        public EventHandler<PickerArgs> Selected { get; set; }

        public static SessionDurationDialog NewInstance()
        {
            var dialog = new SessionDurationDialog();
            return dialog;
        }

        #region Method Override

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The entries are fixed here rather than passed through Arguments, so every instance
            // offers the same two choices.
            sessionDurationAdapter = new SessionDurationAdapter(Activity, new[] { new System.Tuple<int, int>(1, 30), new System.Tuple<int, int>(5, 60) });
            numberList.Adapter = sessionDurationAdapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null parent, so no container's layout parameters are applied to the
            // root view.
            var view = LayoutInflater.From(Activity).Inflate(Resource.Layout.timer_component, null);
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            //Resource Declaration
            setButton = view.FindViewById<Button>(Resource.Id.setButton);

            //Display Text
            setButton.TransformationMethod = null;

            //Number List
            numberList = view.FindViewById<ListView>(Resource.Id.numberList);

            numberLabel = view.FindViewById<TextView>(Resource.Id.numberLabel);

            return view;
        }

        /// <summary>
        /// The label shows exactly the text that Selected will later carry: the tapped entry turned
        /// into a string with ToString.
        /// </summary>
        private void SelectorClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            numberSelected = sessionDurationAdapter[e.Position].ToString();
            numberLabel.Text = numberSelected;
        }

        private void CloseClick(object sender, EventArgs e)
        {
            UpdateLabels();
            Dismiss();
        }

        /// <summary>
        /// If the button is pressed before any tap, numberSelected is still null and PickerArgs
        /// receives null; with no subscriber the event is simply skipped.
        /// </summary>
        private void UpdateLabels()
        {

            var args = new PickerArgs(numberSelected);
            Selected?.Invoke(this, args);
        }

        /// <summary>
        /// Detaching here pairs with attaching in OnResume, so a pause and resume cycle keeps one
        /// handler per control.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            if (numberList != null)
                numberList.ItemClick -= SelectorClick;

            if (setButton != null)
                setButton.Click -= CloseClick;
        }

        public override void OnResume()
        {
            base.OnResume();

            numberList.ItemClick += SelectorClick;
            setButton.Click += CloseClick;
        }

        #endregion Method Override

        #region Memory Management

        /// <summary>
        /// Disposes the views and adapter, then clears the fields before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            setButton.NullSafeDispose();
            numberList.NullSafeDispose();
            numberLabel.NullSafeDispose();
            sessionDurationAdapter.NullSafeDispose();

            setButton = null;
            sessionDurationAdapter = null;
            numberList = null;
            numberLabel = null;

            base.OnDestroy();
            base.Dispose();
        }

        #endregion Memory Management
    }
}
