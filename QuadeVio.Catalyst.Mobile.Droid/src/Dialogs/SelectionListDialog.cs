/*
 * Shows a list of SelectListItem objects in a dialog and hands back the selected items themselves.
 * NewInstance serializes the items to JSON and stores that string, together with the multi-select
 * flag, in Arguments; OnViewCreated deserializes it into selectList and builds the adapter over
 * that list. Each tap toggles an item and refreshes the selected field from the adapter, and
 * closing raises Selected with that list when there are items, then dismisses. In single-select
 * mode the tap itself closes the dialog, and the set button is shown only for multi-select or an
 * empty list.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class SelectionListDialog : DialogFragment
    {
        private const string VALUES = "values";
        private const string IS_MULTI_SELECT = "isMultiSelect";

        #region Fields

        private ListView list;
        private Button setButton;
        private SelectListAdapter adapter;
        private TextView titleLabel;

        private IList<SelectListItem<Guid>> selected;
        private List<SelectListItem<Guid>> selectList;

        #endregion Fields

        #region Constructors

        public SelectionListDialog()
        {
        }

        public SelectionListDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #endregion Constructors

        #region Properties

        public static SelectionListDialog NewInstance(IList<SelectListItem<Guid>> item, bool isMultiSelect)
        {
            // A Bundle holds only simple types, so the list travels as a JSON string; the dialog
            // then works on deserialized copies, not on the caller's objects.
            var json = JsonConvert.SerializeObject(item);

            var selectionListDialog = new SelectionListDialog
            {
                Arguments = new Bundle()
            };
            selectionListDialog.Arguments.PutString(VALUES, json);
            selectionListDialog.Arguments.PutBoolean(IS_MULTI_SELECT, isMultiSelect);

            return selectionListDialog;
        }

        public EventHandler<SelectionListArgs> Selected { get; set; }

        #endregion Properties

        #region Method Override

        public void UpdateTitle(string title)
        {
            titleLabel.Text = title;
        }

        private bool IsMultiSelect => Arguments.GetBoolean(IS_MULTI_SELECT);

        private void ListClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            adapter.ListSelections[e.Position].Selected = !adapter.ListSelections[e.Position].Selected;
            adapter.GetView(e.Position, e.View, (ViewGroup)e.Parent);
            // Recomputed after every toggle so it mirrors the adapter; CloseClick reports this
            // snapshot rather than reading the adapter again.
            selected = adapter.ListSelections.Where(x => x.Selected).ToList();
            if (!IsMultiSelect)
                CloseClick(sender, e);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            titleLabel.Text = "Select";

            // The deserialized list is kept in selectList so CloseClick can test it for emptiness
            // later.
            selectList = JsonConvert.DeserializeObject<List<SelectListItem<Guid>>>(Arguments.GetString(VALUES));
            adapter = new SelectListAdapter(Activity, selectList, IsMultiSelect);

            //Button Visibility
            list.Adapter = adapter;
            // With an empty list there is nothing to tap, so the button is the only way out; in
            // single-select mode with items, the tap closes and the button is hidden.
            setButton.Visibility = ((IsMultiSelect || !selectList.Any()) ? ViewStates.Visible : ViewStates.Gone);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.multiselect_component, container, false);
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

        private void CloseClick(object sender, EventArgs e)
        {
            // An empty list closes without raising Selected.
            if (selectList.Any())
            {
                var args = new SelectionListArgs(selected);
                Selected(this, args);
            }
            Dismiss();
        }

        /// <summary>
        /// Detaching here pairs with attaching in OnResume, so repeated resumes keep a single
        /// handler on each control.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (setButton != null)
                setButton.Click -= CloseClick;

            if (list != null)
                list.ItemClick -= ListClick;
        }

        public override void OnResume()
        {
            base.OnResume();
            setButton.Click += CloseClick;
            list.ItemClick += ListClick;
        }

        #endregion Method Override

        #region Memory Management

        /// <summary>
        /// Disposes the views and adapter and clears the fields before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            list.NullSafeDispose();
            setButton.NullSafeDispose();
            titleLabel.NullSafeDispose();
            adapter.NullSafeDispose();

            setButton = null;
            list = null;
            titleLabel = null;
            adapter = null;

            base.OnDestroy();
            base.Dispose();
        }

        #endregion Memory Management
    }
}
