using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    /// <summary>
    /// This dialogue lists past recorded data, which can be undone.
    /// </summary>
    /// <seealso cref="AndroidX.Fragment.App.DialogFragment" />
    public class UndoDialog : DialogFragment
    {
        #region Private Variables
        private Button closeButton;
        private UndoDataAdapter undoDataAdapter;
        private ListView undoList;
        private TextView title;
        #endregion Private Variables
        
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="UndoDialog"/> class.
        /// </summary>
        public UndoDialog()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoDialog"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        public UndoDialog(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// News the instance.
        /// </summary>
        /// <returns></returns>
        public static UndoDialog NewInstance()
        {
            UndoDialog frag = new UndoDialog { };
            return frag;
        }
        #endregion Constructor

        #region Method

        /// <summary>
        /// Called when [view created].
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            title.Text = "Undo Past Data";
            undoDataAdapter = new UndoDataAdapter(this.Activity);
            
            undoList.Adapter = undoDataAdapter;
        }

        /// <summary>
        /// Called when [create view].
        /// </summary>
        /// <param name="inflater">The inflater.</param>
        /// <param name="container">The container.</param>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Get the view
            View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.UndoDialog, null);

            // Remove title
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            // Remove Frame
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            

            // Find UI controls...
            closeButton = view.FindViewById<Button>(Resource.Id.btnClose);
            undoList = view.FindViewById<ListView>(Resource.Id.UndoList);
            title = view.FindViewById<TextView>(Resource.Id.undoListTitle);

            return view;
        }

        /// <summary>
        /// Called when [pause].
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            if (closeButton != null)
            {
                closeButton.Click -= CloseClick;
            }
        }

        /// <summary>
        /// Called when [resume].
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            closeButton.Click += CloseClick;
        }

        /// <summary>
        /// Called when [destroy].
        /// </summary>
        public override void OnDestroy()
        {
            undoDataAdapter.NullSafeDispose();
            closeButton.NullSafeDispose();
            undoList.NullSafeDispose();
            title.NullSafeDispose();

            undoDataAdapter = null;
            closeButton = null;
            undoList = null;

            base.OnDestroy();
            Dispose();
        }

        /// <summary>
        /// Close the button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CloseClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        #endregion Method
    }
}
