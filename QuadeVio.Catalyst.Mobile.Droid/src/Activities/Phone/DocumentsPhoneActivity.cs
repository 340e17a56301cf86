/*
 * Phone variant of the documents screen: it supplies the phone background and layout, then lets
 * the base class Initialize find the controls and load the document list. Choosing a file replaces
 * the list with the document view. Back rebuilds the list and moves it to the parent folder.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Shared;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities.Phone
{
    [Activity(Label = "DocumentsPhoneActivity", Theme = "@style/LegacyTheme", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class DocumentsPhoneActivity : DocumentsActivity
    {
        protected override Drawable GetResource()
        {
            return MainApplication.Instance.GetDrawable(Resource.Drawable.background_documents, 411, 400);
        }

        public DocumentsPhoneActivity()
        {
        }

        public DocumentsPhoneActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            view = this.LayoutInflater.Inflate(Resource.Layout.documents_phone, null);
            this.SetContentView(view);
            Initialize();
            backButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Called by the list fragment when an item is chosen. A folder keeps the list in place. A
        /// file destroys the list, opens the document, and sets documentList to null so BackClick
        /// knows to rebuild it.
        /// </summary>
        protected override void LoadFile(Document document)
        {
            backButton.Visibility = ViewStates.Visible;
            if (documentList != null && !document.IsFolder)
            {
                DestroyFragment(documentList);
                ChangeFragment(document);
                documentList = null;
            }
        }

        /// <summary>
        /// Removes any open document view, creates a fresh list through LoadDocumentList, and steps
        /// up one folder. When no parent folder is left, the back button is hidden but still keeps
        /// its space in the layout.
        /// </summary>
        protected override void BackClick(object sender, System.EventArgs e)
        {
            if (activeFragment != null)
                DestroyFragment(activeFragment);

            LoadDocumentList();
            if (documentList != null)
            {
                documentList.LoadParentFolder();
                if (!documentList.ParentFolderAvailable)
                    backButton.Visibility = ViewStates.Invisible;
            }
            activeFragment = null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Dispose();
        }
    }
}
