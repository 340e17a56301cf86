/*
 * Carries a list of Guid-keyed select items; the list reference is stored as passed.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class SelectionListArgs
    {
        public IList<SelectListItem<Guid>> List { get; private set; }

        public SelectionListArgs(IList<SelectListItem<Guid>> list)
        {
            List = list;
        }
    }
}
