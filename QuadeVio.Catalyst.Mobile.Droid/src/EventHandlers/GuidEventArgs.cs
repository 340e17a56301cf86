/*
 * Carries a single selected Guid, fixed at construction.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class GuidEventArgs
    {
        public Guid SelectedId { get; private set; }

        public GuidEventArgs(Guid selectedId)
        {
            SelectedId = selectedId;
        }
    }
}
