/*
 * Shows each program name from a name-to-flag dictionary as a checkbox row, with the flag choosing
 * the checked or unchecked image. SelectAll and SelectNone rewrite every flag in place and then
 * call NotifyDataSetChanged so the list rebinds. The dictionary is the caller's own object, so
 * these changes are seen by whoever else holds it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class LessonOverviewAdapter : BaseAdapter
    {
        Activity context;

        public Dictionary<string, bool> ProgramList { get; set; }
        
        public override int Count => ProgramList.Count;

        public LessonOverviewAdapter()
        {
        }

        public LessonOverviewAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public LessonOverviewAdapter(Activity context, Dictionary<string, bool> ProgramList)
        {
            this.context = context;
            this.ProgramList = ProgramList;
        }

        /// <summary>
        /// Returns the position itself, converted to a Java object, instead of the row's entry.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public void SelectAll()
        {
            // Keys are copied to a list first so values can be assigned during the loop without
            // enumerating the dictionary being changed.
            foreach (string key in ProgramList.Keys.ToList())
            {
                ProgramList[key] = true;
            }

            NotifyDataSetChanged();
        }

        public void SelectNone()
        {
            foreach (string key in ProgramList.Keys.ToList())
            {
                ProgramList[key] = false;
            }

            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.checkbox_view, parent, false);

            // Row order is the dictionary's enumeration order; ElementAt walks the entries to
            // reach position, so binding row n steps over n entries.
            KeyValuePair<string, bool> data = ProgramList.ElementAt(position);
            view.FindViewById<TextView>(Resource.Id.label).Text = data.Key;

            var imageView = view.FindViewById<ImageView>(Resource.Id.checkbox);

            int imageId = data.Value ? Resource.Drawable.button_checked : Resource.Drawable.button_unchecked;
            imageView.SetBackgroundResource(imageId);
            
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ProgramList = null;
                context = null;
            }

            base.Dispose(disposing);
        }
    }
}
