/*
 * Shows a form builder response list inside a dialog. NewInstance keeps the responses JSON in
 * Arguments, and SetCallBack stores the selection and clear-form actions. OnViewCreated calls
 * LoadList, which builds a FormBuilderListFragment from that JSON, hands it both actions and adds
 * it to the list container. The close button is wired in OnResume and unwired in OnPause, and it
 * only dismisses the dialog.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    using System;
    using System.Collections.Generic;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using QuadeVio.Catalyst.Domain;
    using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
    using QuadeVio.Catalyst.Extensions;
    using QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Forms;
    using JavaObject = Java.Lang.Object;

    public class FormBuilderDataDialog : ChildFragmentDialog
    {
        private const string ResponsesKey = "responsesJson";
        private Button closeButton;
        private Fragment activeFragment;
        /// <summary>
        /// Held only to be passed on to the list fragment; nothing in this class invokes these
        /// actions.
        /// </summary>
        private Action<Tuple<IList<FormResponseAnswers>, string>, bool> SelectedResponse;
        private Action ClearForm;

        public FormBuilderDataDialog()
        {
        }

        public FormBuilderDataDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
        public static FormBuilderDataDialog NewInstance(string responsesJson)
        {
            var fragment = new FormBuilderDataDialog { Arguments = new Bundle() };
            fragment.Arguments.PutString(ResponsesKey, responsesJson);
            return fragment;
        }

        /// <summary>
        /// Must be called before OnViewCreated, because LoadList passes the fields' current values
        /// on at that point; a later call doesn't reach the fragment already created.
        /// </summary>
        public void SetCallBack(Action<Tuple<IList<FormResponseAnswers>, string>, bool> selectedResponse, Action clearForm)
        {
            this.SelectedResponse = selectedResponse;
            this.ClearForm = clearForm;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            this.LoadList();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = LayoutInflater.From(this.Activity).Inflate(Resource.Layout.Fragment_Details_FineMotorResponse, null);
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            this.closeButton = view.FindViewById<Button>(Resource.Id.ib_close_dialog);

            return view;
        }

        private void LoadList()
        {
            this.closeButton.Visibility = ViewStates.Visible;

            // Removes any earlier list fragment, so a repeated LoadList does not stack a second
            // one in wrapper_formbuilderlist.
            if (this.activeFragment != null)
            {
                this.DestroyFragment(this.activeFragment);
            }

            // Reads the JSON stored by NewInstance and passes it unchanged to the list fragment.
            this.activeFragment = FormBuilderListFragment.NewInstance(this.Arguments.GetString(ResponsesKey));
            ((FormBuilderListFragment)this.activeFragment).SetCallBack(this.SelectedResponse, this.ClearForm);
            this.LoadChildFragment(this.activeFragment, Resource.Id.wrapper_formbuilderlist, "formBuilderList");
        }
        public override void OnResume()
        {
            base.OnResume();

            this.closeButton.Click += this.CloseClick;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (this.closeButton != null)
            {
                this.closeButton.Click -= this.CloseClick;
            }
        }

        public void BackClick(object sender, EventArgs e)
        {
        }

        public void CloseClick(object sender, EventArgs e)
        {
            this.Dismiss();
        }

        public override void OnDestroy()
        {
            this.closeButton.NullSafeDispose();
            this.closeButton = null;

            base.OnDestroy();
            this.Dispose();
        }

    }
}
