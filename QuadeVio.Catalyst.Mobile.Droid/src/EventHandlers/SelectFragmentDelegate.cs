/*
 * Callback that takes a MenuOption and optional strings, each defaulting to empty, so callers may
 * pass only the menu option.
 */
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public delegate void SelectFragmentDelegate(MenuOption menuOption, string username = "",
        string note = "", string localtime = "", string trialId = "", string title = "", string detail = "");
}
