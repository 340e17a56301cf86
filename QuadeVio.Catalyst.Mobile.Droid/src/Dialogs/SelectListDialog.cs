/*
 * Shows a list of strings in a dialog and reports which ones the user picked. NewInstance packs
 * the values, the preselected values and the multi-select flag into the fragment's Arguments
 * bundle, and every later read goes back to that bundle. OnCreateView inflates the layout and
 * finds the views, OnViewCreated builds the adapter from List, and OnResume hooks up taps on the
 * list and the button. A tap toggles an item and, in single-select mode, closes at once; closing
 * sends the Display text of every selected item through Selected and then dismisses.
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
    public class SelectListDialog : DialogFragment
	{
        /// <summary>
        /// Bundle keys shared by NewInstance and every reader of Arguments; changing one side alone
        /// makes the reads come back null or false.
        /// </summary>
        private const string VALUES = "values";
        private const string SELECTED_VALUES = "selectedValues";
        private const string IS_MULTI_SELECT = "isMultiSelect";

        #region Fields

        private ListView list;
        private Button setButton;
        private SelectListAdapter adapter;
        private TextView titleLabel;

        #endregion Fields

        #region Constructors

        public SelectListDialog()
        {
        }

        public SelectListDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The inputs go into Arguments rather than fields because Android restores a fragment's
        /// arguments bundle when it recreates the fragment.
        /// </summary>
        public static SelectListDialog NewInstance(string[] values, string[] selectedValues, bool isMultiSelect)
        {
            var selectListDialog = new SelectListDialog
            {
                Arguments = new Bundle()
            };
            selectListDialog.Arguments.PutStringArray(VALUES, values);
            selectListDialog.Arguments.PutStringArray(SELECTED_VALUES, selectedValues);
            selectListDialog.Arguments.PutBoolean(IS_MULTI_SELECT, isMultiSelect);

            return selectListDialog;
        }

        public EventHandler<SelectListArgs> Selected { get; set; }

        /// <summary>
        /// Rebuilt from Arguments on each read, so every call yields new item objects; the adapter
        /// keeps the set made in OnViewCreated. Preselection applies only in multi-select mode:
        /// with values {A,B,C}, selectedValues {B} and multi-select on, only B starts selected,
        /// while with multi-select off all three start unselected.
        /// </summary>
        private IList<SelectListItem<Guid>> List
        {
            get
            {
                var listItems = new List<SelectListItem<Guid>>();
                var values = Arguments.GetStringArray(VALUES);
                var selectedValues = Arguments.GetStringArray(SELECTED_VALUES);

                if (values != null && values.Length > 0)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        var selected = false;

                        if (IsMultiSelect && selectedValues != null && selectedValues.Length > 0)
                        {
                            // Exact, case-sensitive string match; if values holds duplicates, each
                            // copy gets its own item and each is marked.
                            selected = Array.Exists(selectedValues, element => element == values[i]);
                        }

                        listItems.Add(new SelectListItem<Guid>(new Guid(), values[i], selected));
                    }
                }

                return listItems;
            }
        }

        #endregion Properties

        #region Method Override

        public void UpdateTitle(string title)
        {
            titleLabel.Text = title;
        }

        private bool IsMultiSelect => Arguments.GetBoolean(IS_MULTI_SELECT);

        /// <summary>
        /// Flips the tapped item and redraws its row by passing the existing row view back to
        /// GetView. In single-select mode the first tap both selects and closes, so exactly that
        /// one item is reported.
        /// </summary>
        private void ListClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            adapter.ListSelections[e.Position].Selected = !adapter.ListSelections[e.Position].Selected;
            adapter.GetView(e.Position, e.View, (ViewGroup)e.Parent);
            if (!IsMultiSelect)
                CloseClick(sender, e);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Default title; UpdateTitle can replace it, but only after OnCreateView has assigned
            // titleLabel.
            titleLabel.Text = "Select";

            //Selection List
            adapter = new SelectListAdapter(Activity, List, IsMultiSelect);

            list.Adapter = adapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.multiselect_component, container, false);
            // The no-title feature is requested here because window features must be requested
            // before the dialog's content is set.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

            //Resource Declaration
            setButton = view.FindViewById<Button>(Resource.Id.clearButton);
            //Display Text
            setButton.TransformationMethod = null;
            titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);

            //List
            list = view.FindViewById<ListView>(Resource.Id.list);

            return view;
        }

        /// <summary>
        /// Collects Display texts in list order, so items A, B, C with A and C toggled on give [A,
        /// C]; the null-conditional covers a dialog with no subscriber.
        /// </summary>
        private void CloseClick(object sender, EventArgs e)
        {
            var selected = adapter.ListSelections.Where(x => x.Selected).Select(x => x.Display).ToList();
            var args = new SelectListArgs(selected);
            Selected?.Invoke(this, args);
            Dismiss();
        }

        /// <summary>
        /// Handlers are attached in OnResume and detached here, so a pause and resume cycle does
        /// not leave two subscriptions that would toggle an item twice per tap.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            if (list != null)
                list.ItemClick -= ListClick;

            if (setButton != null)
                setButton.Click -= CloseClick;
        }

        public override void OnResume()
        {
            base.OnResume();
            list.ItemClick += ListClick;
            setButton.Click += CloseClick;
        }

        #endregion Method Override

        #region Memory Management

        /// <summary>
        /// Releases the adapter and views, then drops the references before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            adapter.NullSafeDispose();
            setButton.NullSafeDispose();
            list.NullSafeDispose();

            list = null;
            adapter = null;
            setButton = null;

            base.OnDestroy();
            base.Dispose();
        }

        #endregion Memory Management
    }
}
