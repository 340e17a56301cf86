/*
 * Shows momentum levels from a name-to-flag dictionary as checkbox rows, with the flag choosing
 * the checked or unchecked image. The adapter only displays the flags; it keeps the dictionary as
 * given, so changes made to it by its owner appear the next time the list binds.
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
    public class MomentumLevelListAdapter : BaseAdapter
    {
        Activity context;
        /// <summary>
        /// Private, so after construction the level set can only change through the dictionary
        /// object passed in.
        /// </summary>
        Dictionary<string, bool> Levels { get; set; }

        public override int Count => Levels.Count(); 

        public MomentumLevelListAdapter()
        {
        }

        public MomentumLevelListAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public MomentumLevelListAdapter(Activity context, Dictionary<string, bool> levels)
        {
            this.context = context;
            Levels = levels;
        }

        /// <summary>
        /// Returns the position as a Java object rather than the level entry.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Levels = null;
                context = null;
            }

            base.Dispose(disposing);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.checkbox_view, parent, false);

            // ElementAt follows the dictionary's enumeration order, stepping over position entries
            // to reach the row.
            KeyValuePair<string, bool> data = Levels.ElementAt(position);
            TextView label = view.FindViewById<TextView>(Resource.Id.label);
            label.Text = data.Key;

            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.checkbox);

            int imageId = data.Value ? Resource.Drawable.button_checked : Resource.Drawable.button_unchecked;

            imageView.SetBackgroundResource(imageId);

            return view;
        }
    }
}
