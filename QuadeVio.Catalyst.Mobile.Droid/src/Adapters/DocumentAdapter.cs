/*
 * Backs a list of documents with its own copy of the items it is given. Clear and AddAll change
 * that copy without notifying the list view, so a caller replacing the contents must call
 * NotifyDataSetChanged afterwards for the rows to update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    /// <summary>The documents and folders of one folder of the student's documents.</summary>
    public class DocumentAdapter : BaseAdapter<Document>
    {
        Activity activity;
        readonly List<Document> documents = new List<Document>();

        public DocumentAdapter() { }

        public DocumentAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public DocumentAdapter(Activity activity, IEnumerable<Document> documents)
        {
            this.activity = activity;
            // The items are copied, so later changes to the caller's collection do not change what
            // is shown.
            this.documents.AddRange(documents);
        }

        public override Document this[int position] => documents[position];

        public override int Count => documents.Count;

        public override long GetItemId(int position) => position;

        public void Clear() => documents.Clear();

        public void AddAll(ICollection<Document> items) => documents.AddRange(items);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.generic_list_item, parent, false);
            var document = documents[position];
            view.FindViewById<TextView>(Resource.Id.item_titleTextView).Text = document.Name;
            // Folders show the word Folder in the place where a document shows its description.
            view.FindViewById<TextView>(Resource.Id.item_messageTextView).Text = document.IsFolder ? "Folder" : document.Description;
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                activity = null;
            }
            base.Dispose(disposing);
        }
    }
}
