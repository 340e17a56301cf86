/*
 * Declares the handler signature for events passing a sender with StimulusSelectedEventArgs.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public delegate void StimulusSelectedEventHandler(object sender, StimulusSelectedEventArgs e);
}
