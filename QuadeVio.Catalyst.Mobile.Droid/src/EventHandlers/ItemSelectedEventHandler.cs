/*
 * Handler signature for item-selection events that reuses Android's
 * AdapterView.ItemClickEventArgs.
 */
using Android.Widget;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public delegate void ItemSelectedEventHandler(object sender, AdapterView.ItemClickEventArgs e);
}
