/*
 * Contract for an assessment view that wraps an Android View, exposes its trial items and the
 * selected item, raises OnSelected, and receives Update, Enable and SessionStarted calls from its
 * owner.
 */
using Android.Views;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Model.Assessments
{
    public interface IActionView
    {
        event ActionViewEventHandler OnSelected;
        string HelpMessage { get; set; }
        PreferenceItemViewModel[] TrialItems { get; }
        PreferenceItemViewModel SelectedItem { get; }
        void Update(IData data);
        void Enable();
        void SessionStarted();
        View View { get; }
    }
}
