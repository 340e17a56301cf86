/*
 * Carries the preference item a user acted on and the interaction status; when omitted, the status
 * is the enum's default value.
 */
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class ActionViewEventArgs
    {
        public PreferenceItemViewModel SelectedItem { get; private set; }
        public InteractionStatus Status  { get; private set; }

        public ActionViewEventArgs(PreferenceItemViewModel item, InteractionStatus status = default)
        {
            SelectedItem = item;
            Status = status;
        }
    }
}
