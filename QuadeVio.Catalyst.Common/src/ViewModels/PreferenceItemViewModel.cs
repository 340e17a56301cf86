/*
 * Data for one assessment item, with a Selected flag that starts false; the debugger shows it as
 * Name:Selected.
 */
using System;
using System.Diagnostics;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// View model for an individual item on a PA, MS, TA, etc. view
    /// </summary>
    [DebuggerDisplay("{Name}:{Selected}")]
    public class PreferenceItemViewModel
    {
        public Guid PreferenceItemId { get; set; }

        public Guid PreferenceId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The choice strategies compare items by reference, so the instance passed back as a
        /// selection must be the one that was presented.
        /// </summary>
        public bool Selected { get; set; }

        public PreferenceItemViewModel()
        {
            Selected = false;
        }
    }
}
