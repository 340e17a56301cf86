/*
 * List cell renderer that removes the tap highlight. It makes the parent list's selector and cache
 * color hint white and paints each cell view white, repainting it after each cell property change.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using QuadeVio.Catalyst.Mobile.Droid.Renderers;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using ListView = Android.Widget.ListView;

namespace QuadeVio.Catalyst.Mobile.Droid.Renderers
{
    public class NoHighlightCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Holds only the view most recently produced by GetCellCore, which OnCellPropertyChanged
        /// repaints.
        /// </summary>
        View cell;

        public NoHighlightCellRenderer() { }

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Android.Content.Context context)
        {

            cell = base.GetCellCore(item, convertView, parent, context);

            var listView = parent as ListView;
            if (listView != null)
            {
                // A white selector and cache hint make pressed and scrolling states draw white, so
                // no colored highlight appears.
                listView.SetSelector(Android.Resource.Color.White);
                listView.CacheColorHint = Xamarin.Forms.Color.White.ToAndroid();
            }

            cell.SetBackgroundColor(Color.White);

            return cell;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnCellPropertyChanged(sender, e);
            // Repaints white after the base handling of every property change, so the white
            // background holds.
            cell.SetBackgroundColor(Color.White);
        }
    }
}
