/*
 * Enumerates the fragment kinds that can be shown; Book is listed first, so
 * default(FragmentOptions) is Book, not Default.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public enum FragmentOptions
    {
        Book,
        List,
        Default,
        Session,
        Document,
        Assessment,
        Notes,
        Behavior,
        TrialSheet,
        Video,
        Target, 
        TargetMultipleMomentum,
        IntervalSchedule,
        TargetInterval,
        Teaching
    }
}
