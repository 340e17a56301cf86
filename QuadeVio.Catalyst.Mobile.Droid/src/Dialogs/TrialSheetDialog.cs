using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.TrialSheets;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    /// <summary>
    /// TrialSheet a pop-up dialogue that lists trial sheets and shows a graph
    /// per target
    /// </summary>
    /// <seealso cref="QuadeVio.Catalyst.Mobile.Droid.Dialogs.ChildFragmentDialog" />
    public class TrialSheetDialog : ChildFragmentDialog
    {
        #region Private Variables
        private Button closeButton;
        private Button backButton;
        private Button leftButton;
        private Button rightButton;
        private TextView titleLabel;
        private TrialSheetsFragment trialSheetFragment;
        private TargetGraphFragment graphFragment;
        public static TrialSheetDialog NewInstance()
        {
            TrialSheetDialog frag = new TrialSheetDialog {  };
            return frag;
        }
        #endregion Private Variables

        #region Constructor
        public TrialSheetDialog()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialSheetDialog"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        public TrialSheetDialog(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Called when [view created].
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            LoadList();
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
            var view = LayoutInflater.From(Activity).Inflate(Resource.Layout.TrialSheetDialog, null);

            // Remove title
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            // Remove Frame
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            view.Background = MainApplication.Instance.GetDrawable(Resource.Drawable.TrialSheetsBase, 700, 600);

            // Find UI controls...
            closeButton = view.FindViewById<Button>(Resource.Id.btnClose);
            rightButton = view.FindViewById<Button>(Resource.Id.rightArrow);
            leftButton = view.FindViewById<Button>(Resource.Id.leftArrow);
            titleLabel = view.FindViewById<TextView>(Resource.Id.trialSheetTitle);

            return view;
        }
        #endregion Constructor

        #region Method
        /// <summary>
        /// Loads the list.
        /// </summary>
        private void LoadList()
        {
            // Was there previous Graph Fragment?
            if (graphFragment != null)
            {
                DestroyFragment(graphFragment);
            }

            trialSheetFragment = TrialSheetsFragment.NewInstance();
            trialSheetFragment.SetCallBack(UpdateTitle, LoadGraph);
            LoadChildFragment(trialSheetFragment, Resource.Id.trialSheetFrameContainer, "trialsheetframe");

            ShowListControls();
        }

        /// <summary>
        /// Loads the graph.
        /// </summary>
        /// <param name="target">The target.</param>
        private void LoadGraph(Target target)
        {
            // Was there previous List fragment?
            if (trialSheetFragment != null)
            {
                DestroyFragment(trialSheetFragment);
            }

            graphFragment = TargetGraphFragment.NewInstance();
            graphFragment.SelectedTarget = target;
            LoadChildFragment(graphFragment, Resource.Id.trialSheetFrameContainer, "trialsheetframe");
            ShowGraphControls();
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

            if (rightButton != null)
            {
                rightButton.Click -= RightClick;
            }

            if (leftButton != null)
            {
                leftButton.Click -= LeftClick;
            }
        }

        /// <summary>
        /// Called when [resume].
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            closeButton.Click += CloseClick;
            rightButton.Click += RightClick;
            leftButton.Click += LeftClick;
        }

        /// <summary>
        /// Click event for close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CloseClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        /// <summary>
        /// Right the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RightClick(object sender, EventArgs e)
        {
            var title = trialSheetFragment.GetUpdateDate(1);
            UpdateTitle(title);
            trialSheetFragment.UpdateTable();
        }

        /// <summary>
        /// Lefts the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public void LeftClick(object sender, EventArgs e)
        {
            var title = trialSheetFragment.GetUpdateDate(0);
            UpdateTitle(title);
            trialSheetFragment.UpdateTable();
        }

        /// <summary>
        /// Shows the list controls.
        /// </summary>
        private void ShowListControls()
        {
            rightButton.Visibility = ViewStates.Visible;
            leftButton.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Shows the graph controls.
        /// </summary>
        private void ShowGraphControls()
        {
            rightButton.Visibility = ViewStates.Gone;
            leftButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        ///  Updates the title.
        /// </summary>
        /// <param name="title">The title.</param>
        private void UpdateTitle(string title)
        {
            titleLabel.Text = title;
        }

        public override void OnDestroy()
        {
            if (View != null)
            {
                View.Background = null;
            }
            backButton.NullSafeDispose();
            closeButton.NullSafeDispose();
            leftButton.NullSafeDispose();
            rightButton.NullSafeDispose();
            titleLabel.NullSafeDispose();

            backButton = null;
            closeButton = null;
            leftButton = null;
            rightButton = null;
            titleLabel = null;

            base.OnDestroy();
            Dispose();
        }
        #endregion Method
    }
}
