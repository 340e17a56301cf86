/*
 * Carries the chosen strings; FormsFragment joins them with commas into button text, and an empty
 * list restores the default text.
 */
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class SelectListArgs
    {
        public List<string> List{ get; private set; }

        public SelectListArgs(List<string> list)
        {
            List = list;
        }
    }
}
