/*
 * Carries the options for a fragment change; unlike most args here, Options has a public setter.
 */
using QuadeVio.Catalyst.Mobile.Droid.Model;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class FragmentChangeArgs
    {
        public FragmentChangeArgs(FragmentOptions options)
        {
            Options = options;
        }

        public FragmentOptions Options { get; set; }
    }
}
